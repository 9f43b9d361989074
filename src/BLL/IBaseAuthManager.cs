/*
 * Public contract for an auth manager over a user type with login data, implemented by
 * BaseAuthManager; it covers registration, login by credential object or by pair, password resets,
 * hashing and invalidation.
 */
using System;
using SYSATIX.AUTH.Core.Infrastructure;

namespace SYSATIX.AUTH.Core.BLL
{
    public interface IBaseAuthManager<T> where T : IWithLoginData
    {
        T CreateDefaultLoginDataContainer();
        string GetNewPasswordFromRegex();
        string HashPassword(string password);
        void InvalidateIWithLoginData(T entity, DateTime? invalidateDateTime = null);
        T Login(IBaseCredential credential);
        T Login(string username, string password);
        T Register(string username, string password, string role, string preferredCulture);
        void ResetPassword(string username);
        void ResetPassword(string username, string newPassword);
        bool UsernameInUse(string username);
    }
}
