/*
 * Settable implementation of IAuthConfiguration with a ready-made default.
 */
using SYSATIX.AUTH.Core.Infrastructure;

namespace SYSATIX.AUTH.Core.OM
{
    public class AuthConfiguration : IAuthConfiguration
    {
        #region Static Region

        /// <summary>
        /// Builds a new instance on every read, so changes to one copy do not reach others;
        /// CrossPwd stays null, leaving the cross password off.
        /// </summary>
        public static AuthConfiguration Default
        {
            get
            {
                return new AuthConfiguration()
                {
                    HashingObject = new BLL.Hashing.Sha1Hashing(),
                    AccountConfirmationMode = AccountConfirmationMode.AlwaysConfirmed,
                    CodeGenerationMode = CodeGenerationMode.OnlyDigit,
                    PasswordValidationRegex = @"^(?=.*?[A-Z])(?=.*?[a-z])(?=.*?[0-9])(?=.*?[#?!@$%^&*-]).{8,}$",
                    ConfirmationCodeGeneratorRegex = @"^[0-9]{6,6}$"
                };
            }
        }
        

        #endregion
        
        #region Properties

        public string CrossPwd { get; set; }
        public IHashingObject HashingObject { get; set; }
        public AccountConfirmationMode AccountConfirmationMode { get; set; }
        public CodeGenerationMode CodeGenerationMode { get; set; }
        public string PasswordValidationRegex { get; set; }
        public string ConfirmationCodeGeneratorRegex { get; set; }

        #endregion
    }
}
