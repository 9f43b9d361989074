/*
 * Supplies the exceptions the auth managers throw, letting callers choose types and messages;
 * managers throw whatever instance each property returns.
 */
using SYSATIX.AUTH.Core.Exceptions;
using System;

namespace SYSATIX.AUTH.Core.Infrastructure
{
    public interface IAuthExceptionManager
    {
        #region Exceptions

        Exception UserNotFoundException { get; }

        Exception UserNotConfirmedException { get; }

        Exception UsernameInUseException { get; }

        Exception InvalidConfirmationCodeException { get; }

        Exception PasswordValidationException { get; }

        Exception InvalidCredentialException { get; }
        #endregion
    }
}
