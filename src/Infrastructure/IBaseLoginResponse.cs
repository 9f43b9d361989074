/*
 * Username, role and identifier, all as strings, for a login response.
 */
using System;

namespace SYSATIX.AUTH.Core.Infrastructure
{
    public interface IBaseLoginResponse
    {
        string Username { get; set; }
        String Role { get; set; }
        String Identifier { get; set; }
    }
}
