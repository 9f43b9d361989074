/*
 * Default IAuthExceptionManager, building each exception with a fixed English message.
 */
using SYSATIX.AUTH.Core.Infrastructure;
using SYSATIX.AUTH.Core.Exceptions;
using System;

namespace SYSATIX.AUTH.Core.OM
{
    public class ExceptionManager : IAuthExceptionManager
    {
        #region Exceptions

        /// <summary>
        /// Expression-bodied getters create a new exception on every read, so each throw gets its
        /// own instance and stack trace.
        /// </summary>
        public Exception InvalidConfirmationCodeException => new InvalidConfirmationCodeException("Invalid confirmation code");

        public Exception PasswordValidationException => new PasswordValidationException("Password validation exception");

        public Exception UsernameInUseException => new UsernameInUseException("Username in use");

        public Exception UserNotConfirmedException => new UserNotConfirmedException("User Not Confirmed Exception");

        /// <summary>
        /// Returns InvalidCredentialException with the same message as a wrong password, so an
        /// unknown user looks the same to callers.
        /// </summary>
        public Exception UserNotFoundException => new InvalidCredentialException("Invalid Credential Exception");

        public Exception InvalidCredentialException => new InvalidCredentialException("Invalid Credential Exception");

        #endregion

        #region Static region

        /// <summary>
        /// A new instance per read; the class holds no state.
        /// </summary>
        public static ExceptionManager Default
        {
            get
            {
                return new ExceptionManager();
            }
        }

        #endregion
    }
}
