/*
 * Adds the access token string to the refresh-token fields, in one object.
 */
using System;

namespace SYSATIX.AUTH.Core.Infrastructure
{
    public interface IAuthResponse : IRefreshTokenResponse
    {
        String Token { get; set; }
    }
}
