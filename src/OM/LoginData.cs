/*
 * Concrete credential and login-data classes. BaseCredential adds a device ID to the username and
 * password, and LoginData adds role, pending reset password, confirmation code and time, and
 * preferred culture. When a hashing object is configured, Password and ResetPassword hold hashes
 * written by BaseAuthManager.
 */
using SYSATIX.AUTH.Core.Infrastructure;
using DAL.Infrastructure;
using System;

namespace SYSATIX.AUTH.Core.OM
{
    public class BaseCredential : IBaseCredential
    {
        public string Username { get; set; }

        public string Password { get; set; }

        public string DeviceID { get; set; }
    }

    public class LoginData : BaseCredential, ILoginData
    {
        public LoginData()
        {
            
        }

        #region Properties
        
        public string Role { get; set; }

        public string ResetPassword { get; set; }

        public string ConfirmationCode { get; set; }

        public DateTime? ConfirmedOn { get; set; }

        public string PreferredCulture { get; set; }

        #endregion
    }
}
