using System;

namespace SYSATIX.AUTH.Core.Infrastructure
{
    /// <summary>
    /// Holds plain-text input when used for login.
    /// </summary>
    public interface IBaseCredential
    {
        String Username { get; set; }
        String Password { get; set; }
    }

    /// <summary>
    /// Interfaccia fornita dalla libreria
    /// 
    /// Interfaccia in comune alle subclass di questa:
    ///  - LoginData
    ///  - LoginDataRefreshToken
    /// </summary>
    public interface ILoginData : IBaseCredential
    {
        String Role { get; set; }
        /// <summary>
        /// Hashed when hashing is configured; null means no reset is pending.
        /// </summary>
        String ResetPassword { get; set; }
        /// <summary>
        /// Compared ordinally and case-sensitively at confirmation.
        /// </summary>
        String ConfirmationCode { get; set; }
        DateTime? ConfirmedOn { get; set; }
        string PreferredCulture { get; set; }
    }

    /// <summary>
    /// Interfaccia aggiunta con l'utilizzo dei Refresh Token
    /// Viene aggiunta la proprietà "DeviceID"
    /// </summary>
    public interface ILoginDataRefreshtoken : ILoginData
    {
        String DeviceID { get; set; }
    }
}
