/*
 * Refresh token string plus a nullable expiry time for responses.
 */
using System;

namespace SYSATIX.AUTH.Core.Infrastructure
{
    public interface IRefreshTokenResponse
    {
        string RefreshToken { get; set; }
        DateTime? RefreshTokenExpiryTime { get; set; }
    }
}
