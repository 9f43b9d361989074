/*
 * Manages accounts stored in a repository: registration, login, confirmation codes, password
 * resets and updates, and invalidation, all for entities of type T whose credentials live in
 * LoginData. Configuration values are read once in the constructor and kept in fields. Passwords
 * are trimmed, validated by CheckPassword, and hashed when a hashing object is set before they are
 * compared or stored. Codes and generated passwords come from Xeger when a regex is configured,
 * and from CodeGenerator otherwise. Subclasses implement the four Notify hooks, which run after
 * the relevant Save.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Principal;
using System.Text.RegularExpressions;
using BestPractices.Infrastructure;
using BestPractices.Utility;
using SYSATIX.AUTH.Core.Exceptions;
using SYSATIX.AUTH.Core.Infrastructure;
using SYSATIX.AUTH.Core.OM;
using DAL.Infrastructure;
using Fare;

namespace SYSATIX.AUTH.Core.BLL
{
    /// <summary>
    /// T is the type used in every repository query; Z is the subtype that results are cast to
    /// before they reach the Notify hooks, so a stored T that is not a Z fails at that cast.
    /// </summary>
    public abstract class BaseAuthManager<T, Z, Y> where T : class, IWithLoginData<Y>, IWithPreferredCulture, new()
    where Y : class, ILoginData where Z : T
    {
        protected IRepository _repository;
        private string _crossPwd;
        private IHashingObject _hashingObject;
        public AccountConfirmationMode _confirmationMode;
        public CodeGenerationMode _codeGenerationMode;
        public string _passwordValidationRegex;
        public string _confirmationCodeGeneratorRegex;
        public IAuthExceptionManager _iAuthExceptionManager;

        /// <summary>
        /// Leaves every field at its default, so no hashing object or cross password is set and
        /// passwords are stored as trimmed plain text.
        /// </summary>
        public BaseAuthManager()
        {
        }

        /// <summary>
        /// Runs the two-argument constructor first, then replaces the default exception manager it
        /// assigned.
        /// </summary>
        public BaseAuthManager(IRepository repository, IAuthConfiguration config, IAuthExceptionManager authExceptionManager):
            this(repository, config)
        {
            _iAuthExceptionManager = authExceptionManager;
        }

        public BaseAuthManager(IRepository repository, IAuthConfiguration config)
        {
            _repository = repository;
            _crossPwd = config.CrossPwd;
            _hashingObject = config.HashingObject;
            _confirmationMode = config.AccountConfirmationMode;
            _codeGenerationMode = config.CodeGenerationMode;
            _passwordValidationRegex = config.PasswordValidationRegex;
            _confirmationCodeGeneratorRegex = config.ConfirmationCodeGeneratorRegex;
            _iAuthExceptionManager = ExceptionManager.Default;
        }

        protected abstract void NotifyUserCreated(Z user);

        protected abstract void NotifyUserConfirmed(Z user);

        protected abstract void NotifyUserConfirmationCode(Z user, string confirmationCode);

        protected abstract void NotifyPasswordResetted(Z user, string newPassword);

        /// <summary>
        /// Returns the matching user, or null when nothing matches; throws through the exception
        /// manager for an unconfirmed account when confirmation is mandatory.
        /// </summary>
        public virtual T Login(string username, string password)
        {
            // Register stores usernames trimmed and lower-cased, so the same normalization is
            // needed for the equality query to match.
            username = username.Trim().ToLower();
            password = password.Trim();
            // Validation runs on the plain text before hashing, so a password rejected by the
            // regex throws instead of returning null.
            CheckPassword(password);

            if (_hashingObject != null)
            {
                password = _hashingObject.Hash(password);
            }
            var users = from z in _repository.Where<T>()
                        where z.LoginData.Username == username && z.LoginData.Password == password
                        select (Z)z;

            // When the hashed input equals the hashed cross password, the query is replaced by one
            // that matches on username alone.
            if (!string.IsNullOrEmpty(_crossPwd))
            {
                var hashedCrossPassword = _hashingObject?.Hash(_crossPwd) ?? _crossPwd;
                if (password == hashedCrossPassword)
                {
                    users = from z in _repository.Where<T>()
                            where z.LoginData.Username == username
                            select (Z)z;
                }
            }

            // SingleOrDefault throws if more than one row matches.
            var user = users.SingleOrDefault();
            if (user == null)
            {
                // Falls back to a pending reset password; on a hit it becomes the real password
                // and the reset field is cleared, so later logins go through the normal query.
                var userResettedPwd = (from z in _repository.Where<T>()
                                       where z.LoginData.Username == username && z.LoginData.ResetPassword == password
                                       select (Z)z).SingleOrDefault();
                if (userResettedPwd != null)
                {
                    user = userResettedPwd;
                    user.LoginData.Password = user.LoginData.ResetPassword;
                    user.LoginData.ResetPassword = null;
                    _repository.Save<T>(user);
                }
            }

            if (user != null && _confirmationMode == AccountConfirmationMode.ConfirmationMandatory)
            {
                if (!user.LoginData.ConfirmedOn.HasValue)
                {
                    throw _iAuthExceptionManager.UserNotConfirmedException;
                }
            }

            return user;
        }

        /// <summary>
        /// Creates a Z through its parameterless constructor, which must fill LoginData and a Role
        /// because Register sets only username, password and culture.
        /// </summary>
        public virtual T CreateDefaultLoginDataContainer()
        {
            var container = (Z)Activator.CreateInstance(typeof(Z));

            if (container.LoginData == null)
            {
                throw new Exception("Generic type Z must have a constructor that initialize LoginData");
            }

            if (string.IsNullOrEmpty(container.LoginData.Role))
            {
                throw new Exception("Generic type Z must set LoginData.Role");
            }

            // A new Guid becomes the identifier that GetById, ConfirmLogin and the reset methods
            // look up.
            container.Identifier = Guid.NewGuid();
            return container;
        }

        public virtual T Register(string username, string password, string preferredCulture)
        {
            username = username.Trim().ToLower();
            // The name is checked before any container is built, so a taken username throws
            // without creating anything.
            if (UsernameInUse(username))
            {
                throw _iAuthExceptionManager.UsernameInUseException;
            }

            var container = CreateDefaultLoginDataContainer();

            password = password.Trim();
            CheckPassword(password);
            if (_hashingObject != null)
            {
                password = _hashingObject.Hash(password);
            }
            container.LoginData.Username = username;
            container.LoginData.Password = password;
            container.PreferredCulture = preferredCulture;

            if (_confirmationMode == AccountConfirmationMode.ConfirmationMandatory)
            {
                string confCode;
                // Codes are regenerated until no stored user holds the same one, which keeps
                // confirmation codes distinct at the time of the check.
                do
                    confCode = GenerateCode();
                while (_repository.Where<T>().Any(z => z.LoginData.ConfirmationCode == confCode));

                container.LoginData.ConfirmationCode = confCode;
            }

            // Saved before notifying so the hook sees a stored user; mandatory confirmation sends
            // the code, otherwise NotifyUserCreated runs.
            _repository.Save<T>(container);

            if (_confirmationMode == AccountConfirmationMode.ConfirmationMandatory)
            {
                NotifyUserConfirmationCode((Z)container, container.LoginData.ConfirmationCode);
            }
            else
            {
                NotifyUserCreated((Z)container);
            }

            return container;
        }

        /// <summary>
        /// Returns the user unchanged unless confirmation is mandatory; otherwise the old code is
        /// replaced by a new distinct one, saved and sent.
        /// </summary>
        public virtual T ResetConfirmationCode(Guid userIdentifier)
        {
            T user = _repository.GetById<T>(userIdentifier);

            if (_confirmationMode != AccountConfirmationMode.ConfirmationMandatory)
            {
                return user;
            }

            string confCode;
            do
                confCode = GenerateCode();
            while (_repository.Where<T>().Any(z => z.LoginData.ConfirmationCode == confCode));

            user.LoginData.ConfirmationCode = confCode;

            _repository.Save<T>(user);

            NotifyUserConfirmationCode((Z)user, user.LoginData.ConfirmationCode);

            return user;
        }

        public virtual T Login(IBaseCredential credential)
        {
            return Login(credential.Username, credential.Password);
        }

        public virtual bool UsernameInUse(string username)
        {
            return GetByUsername(username) != null;
        }

        /// <summary>
        /// Applies the same trim and lower-casing as Register; if duplicates exist, SingleOrDefault
        /// throws.
        /// </summary>
        public T GetByUsername(string username)
        {
            var usernameTrim = username.Trim().ToLower();
            return _repository.Where<T>(z => z.LoginData.Username == usernameTrim).SingleOrDefault();
        }

        public T GetByID(Guid identifier)
        {
            return _repository.Where<T>(z => z.Identifier == identifier).SingleOrDefault();
        }

        /// <summary>
        /// Throws when the user is missing. A password generated from the validation regex should
        /// match that regex, and CodeGenerator is used when none is set.
        /// </summary>
        public virtual void ResetPassword(string username)
        {
            var user = GetByUsername(username);
            if (user == null)
            {
                throw _iAuthExceptionManager.UserNotFoundException;
            }
            string password;
            if (!string.IsNullOrEmpty(_passwordValidationRegex))
            {
                password = XegerGenerator(_passwordValidationRegex);
            }
            else
            {
                password = CodeGenerator.Generate(6, true, false);
            }
            ResetPassword(user.Identifier, password);
        }

        /// <summary>
        /// The hash goes into ResetPassword and the current password stays valid until Login
        /// promotes the reset value; the hook receives the untrimmed plain text.
        /// </summary>
        public virtual void ResetPassword(Guid entityIdentifier, String newPassword)
        {
            T user = _repository.GetById<T>(entityIdentifier);
            String hashedPwd = newPassword.Trim();
            if (_hashingObject != null)
                hashedPwd = _hashingObject.Hash(hashedPwd);
            user.LoginData.ResetPassword = hashedPwd;
            _repository.Save<T>(user);
            NotifyPasswordResetted((Z)user, newPassword);
        }

        /// <summary>
        /// Unlike the other methods, this calls the hashing object without first checking it for
        /// null.
        /// </summary>
        public string HashPassword(string password)
        {
            return _hashingObject.Hash(password);
        }

        public virtual void UpdatePassword(Guid entityIdentifier, string password)
        {
            updatePassword(entityIdentifier, password);
        }

        /// <summary>
        /// Any of a missing user, a blank code or an ordinal mismatch raises the same exception, so
        /// codes are case-sensitive. The code is not cleared, so calling again with it updates
        /// ConfirmedOn and notifies again.
        /// </summary>
        public virtual T ConfirmLogin(Guid entityIdentifier, string confirmationCode)
        {
            var user = _repository.GetById<T>(entityIdentifier);

            var container = user?.LoginData;

            if (container == null || string.IsNullOrWhiteSpace(confirmationCode)
                || !String.Equals(container.ConfirmationCode, confirmationCode, StringComparison.Ordinal))
            {
                throw _iAuthExceptionManager.InvalidConfirmationCodeException;
            }

            container.ConfirmedOn = DateTime.Now;

            _repository.Save<T>(user);

            NotifyUserConfirmed((Z)user);

            return user;
        }

        /// <summary>
        /// Renames the account instead of deleting it, which frees the username for UsernameInUse
        /// and Register. The timestamp defaults to UTC now. For example, "ann" becomes
        /// "ann_invalidateon_" followed by the short date, an underscore and the short time in the
        /// current culture.
        /// </summary>
        public virtual void InvalidateIWithLoginData(Guid entityIdentifier, DateTime? invalidateDateTime = null)
        {
            var actualDateTime = DateTime.UtcNow;
            if (invalidateDateTime != null)
            {
                actualDateTime = invalidateDateTime.Value;
            }

            var user = _repository.GetById<T>(entityIdentifier);

            user.LoginData.Username =
                $"{user.LoginData.Username}_invalidateon_{actualDateTime.ToShortDateString()}_{actualDateTime.ToShortTimeString()}";

            _repository.Save<T>(user);
        }

        /// <summary>
        /// Unlike ResetPassword, this throws a dedicated exception when no validation regex is
        /// configured.
        /// </summary>
        public string GetNewPasswordFromRegex()
        {
            if(string.IsNullOrEmpty(_passwordValidationRegex))
            {
                throw new PasswordValidationRegexNullException("Password Validation Regex Null Exception");
            }
            return XegerGenerator(_passwordValidationRegex);
        }

        private string GenerateCode()
        {
            // A configured regex takes precedence over the code generation mode.
            if (!string.IsNullOrEmpty(_confirmationCodeGeneratorRegex))
            {
                return XegerGenerator(_confirmationCodeGeneratorRegex);
            }
            else
            {
                string code = "";
                if (_codeGenerationMode == CodeGenerationMode.OnlyDigit)
                {
                    code = CodeGenerator.Generate(6, 6, false, false, true);
                }
                if (_codeGenerationMode == CodeGenerationMode.DigitAndChar)
                {
                    code = CodeGenerator.Generate(6, true, false);
                }
                if (_codeGenerationMode == CodeGenerationMode.DigitAndSpecialChar)
                {
                    code = CodeGenerator.Generate(6, true, true);
                }
                return code;
            }
        }

        /// <summary>
        /// Validates, hashes and stores the password, and clears any pending reset password so that
        /// an older reset value can no longer be promoted at login.
        /// </summary>
        private T updatePassword(Guid entityIdentifier, string password)
        {
            T user = _repository.GetById<T>(entityIdentifier);
            String pwd = password.Trim();
            CheckPassword(pwd);
            if (_hashingObject != null)
                pwd = _hashingObject.Hash(pwd);
            user.LoginData.Password = pwd;
            user.LoginData.ResetPassword = null;

            _repository.Save<T>(user);
            return user;
        }

        private string XegerGenerator(string regex)
        {
            // Xeger produces a random string that matches the given pattern.
            return new Xeger(regex).Generate();
        }

        private void CheckPassword(string password)
        {
            // The exact cross password in plain text skips both the emptiness check and the regex
            // check.
            if (!string.IsNullOrEmpty(_crossPwd) && password == _crossPwd)
            {
                return;
            }
            if (string.IsNullOrEmpty(password))
            {
                throw _iAuthExceptionManager.PasswordValidationException;
            }

            // Regex.IsMatch succeeds on a match anywhere in the password unless the pattern is
            // anchored.
            if (!string.IsNullOrEmpty(_passwordValidationRegex) && !Regex.IsMatch(password, _passwordValidationRegex))
            {
                throw _iAuthExceptionManager.PasswordValidationException;
            }
        }
    }
}
