/*
 * Exception types for auth failures, each a plain Exception subclass with an empty and a message
 * constructor. ExceptionManager creates most of them with fixed messages, while BaseAuthManager
 * throws PasswordValidationRegexNullException directly.
 */
using System;

namespace SYSATIX.AUTH.Core.Exceptions
{
    public class AddressInUseException : Exception
    {
        public AddressInUseException() : base() { }
        public AddressInUseException(string message) : base(message) { }
    }

    public class UsernameInUseException : Exception
    {
        public UsernameInUseException() : base() { }
        public UsernameInUseException(string message) : base(message) { }
    }

    public class UserNotConfirmedException : Exception
    {
        public UserNotConfirmedException() : base() { }
        public UserNotConfirmedException(string message) : base(message) { }
    }

    public class InvalidConfirmationCodeException : Exception
    {
        public InvalidConfirmationCodeException() : base() { }
        public InvalidConfirmationCodeException(string message) : base(message) { }
    }

    public class PasswordValidationException : Exception
    {
        public PasswordValidationException() : base() { }
        public PasswordValidationException(string message) : base(message) { }
    }

    /// <summary>
    /// ExceptionManager also returns this for an unknown user, so callers cannot tell that from a
    /// wrong password.
    /// </summary>
    public class InvalidCredentialException : Exception
    {
        public InvalidCredentialException() : base() { }
        public InvalidCredentialException(string message) : base(message) { }
    }

    /// <summary>
    /// Thrown by GetNewPasswordFromRegex when no password regex is configured.
    /// </summary>
    public class PasswordValidationRegexNullException : Exception
    {
        public PasswordValidationRegexNullException() : base() { }
        public PasswordValidationRegexNullException(string message) : base(message) { }
    }

    public class IsntAValidSignedMessageForUserAddressException : Exception
    {
        public IsntAValidSignedMessageForUserAddressException() : base() { }
        public IsntAValidSignedMessageForUserAddressException(string message) : base(message) { }
    }
}
