/*
 * Extends the base flow with account confirmation: registration attaches a generated code that
 * subclasses deliver, Login refuses users whose ConfirmedOn is unset, and ConfirmLogin sets it
 * when the supplied code matches the stored one. Codes come from the configured generator regex
 * when present, otherwise from CodeGenerator by the chosen mode. They are regenerated until
 * InUseConfirmationCode reports the code free. Subclasses supply that lookup and the two
 * notifications.
 */
using SYSATIX.AUTH.Core.Infrastructure;
using SYSATIX.AUTH.Core.OM;
using System;
using BestPractices.Utility;

namespace SYSATIX.AUTH.Core.BLL
{
    public abstract class ConfirmationMandatoryAuthManager<T> : BaseAuthManager<T> where T : IWithLoginData
    {
        public CodeGenerationMode _codeGenerationMode;

        /// <summary>
        /// Passes the exception manager to the base, so its exceptions replace the default ones.
        /// </summary>
        public ConfirmationMandatoryAuthManager(
            IAuthConfiguration config,
            IAuthExceptionManager authExceptionManager, 
            CodeGenerationMode codeGenerationMode
            ) : base(config, authExceptionManager)
        {
            _codeGenerationMode = codeGenerationMode;
        }

        #region Protected Abstract Method

        protected abstract bool InUseConfirmationCode(string code);

        protected abstract void NotifyUserConfirmed(T user);

        protected abstract void NotifyUserConfirmationCode(T user, string confirmationCode);
        #endregion

        #region Protected Methods

        public virtual T ConfirmLogin(string userName, string confirmationCode)
        {
            var user = GetUserFromUsername(userName.Trim().ToLower());

            if (user == null)
                throw _iAuthExceptionManager.UserNotFoundException;

            var logindata = user.LoginData;
            // Rejects users without LoginData, blank codes and any ordinal (case-sensitive,
            // culture-free) mismatch with the stored code.
            if (logindata == null
                || String.IsNullOrWhiteSpace(confirmationCode)
                || String.CompareOrdinal(logindata.ConfirmationCode, confirmationCode) != 0)
            {
                throw _iAuthExceptionManager.InvalidConfirmationCodeException;
            }
                

            // Local time, unlike the UTC times used for refresh tokens; a repeated successful call
            // overwrites it.
            logindata.ConfirmedOn = DateTime.Now;

            SaveUser(user);
            NotifyUserConfirmed(user);

            return user;
        }

        public override T Register(string username, string password, string role, string preferredCulture)
        {
            // The base already saves the user and sends the created notification, so the user is
            // saved twice and the code is sent after creation.
            var user = base.Register(username, password, role, preferredCulture);
            
            var confirmationCode = GenerateCode();
            // Repeats with no attempt limit until the subclass reports the code unused.
            while (InUseConfirmationCode(confirmationCode))
                confirmationCode = GenerateCode();

            user.LoginData.ConfirmationCode = confirmationCode;
            SaveUser(user);

            NotifyUserConfirmationCode(user, confirmationCode);

            return user;
        }

        public override T Login(string username, string password)
        {
            // The base throws for unknown users and wrong passwords, so any matched user reaches
            // this check, including one who used the cross password or a reset password.
            var user = base.Login(username, password);

            if (user != null)
                if (!user.LoginData.ConfirmedOn.HasValue)
                    throw _iAuthExceptionManager.UserNotConfirmedException;
           
            return user;
        }

        /// <summary>
        /// Issues a fresh code replacing the old one, whether or not the user is already confirmed.
        /// </summary>
        public virtual T ResetConfirmationCode(string userName)
        {
            var user = GetUserFromUsername(userName.Trim().ToLower());
            if (user == null)
                throw _iAuthExceptionManager.UserNotFoundException;

            var newConfirmationCode = GenerateCode();
            while (InUseConfirmationCode(newConfirmationCode))
                newConfirmationCode = GenerateCode();

            user.LoginData.ConfirmationCode = newConfirmationCode;
            SaveUser(user);
            NotifyUserConfirmationCode(user, newConfirmationCode);
            return user;
        }

        #endregion

        #region Private methods

        private String GenerateCode()
        {
            // The regex takes precedence over the mode; AuthConfiguration.Default sets one for
            // exactly six digits.
            if (!String.IsNullOrEmpty(_confirmationCodeGeneratorRegex))
            {
                return XegerGenerator(_confirmationCodeGeneratorRegex);
            }
            else
            {
                // Stays empty if the mode is none of the three enum values.
                string confirmationCode = "";

                if (_codeGenerationMode == CodeGenerationMode.OnlyDigit)
                    confirmationCode = CodeGenerator.Generate(6, 6, false, false, true);
                if (_codeGenerationMode == CodeGenerationMode.DigitAndChar)
                    confirmationCode = CodeGenerator.Generate(6, true, false);
                if (_codeGenerationMode == CodeGenerationMode.DigitAndSpecialChar)
                    confirmationCode = CodeGenerator.Generate(6, true, true);

                return confirmationCode;
            }
        }

        #endregion
    }
}
