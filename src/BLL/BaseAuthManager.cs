/*
 * Holds the shared username-and-password logic for any user type carrying ILoginData, leaving
 * lookup, saving and notifications to subclasses through abstract methods. The constructor reads
 * an optional hashing object, an optional cross password and two optional regexes, used to
 * validate passwords and to generate new ones. Usernames are trimmed and lower-cased and passwords
 * trimmed and validated before hashing, so stored values and lookups share one form. A password
 * reset writes a hashed pending password that Login accepts alongside the current one and promotes
 * on first use. Failures are thrown as exceptions supplied by the configured
 * IAuthExceptionManager.
 */
using SYSATIX.AUTH.Core.Exceptions;
using SYSATIX.AUTH.Core.Infrastructure;
using SYSATIX.AUTH.Core.OM;
using BestPractices.Utility;
using DAL.Infrastructure;
using Fare;
using System;
using System.Text.RegularExpressions;

namespace SYSATIX.AUTH.Core.BLL
{
    public abstract class BaseAuthManager<T> : IBaseAuthManager<T> where T : IWithLoginData
    {
        #region Private members

        /// <summary>
        /// When non-empty, this password passes validation unchecked and, hashed the same way as
        /// input, logs in as any existing user.
        /// </summary>
        private string _crossPwd;
        private IHashingObject _hashingObject;

        /// <summary>
        /// Regex that passwords must match; when empty, any non-empty password passes and resets
        /// fall back to CodeGenerator.
        /// </summary>
        public string _passwordValidationRegex;
        public string _confirmationCodeGeneratorRegex;

        public IAuthExceptionManager _iAuthExceptionManager;

        #endregion

        #region Constructors
        /// <summary>
        /// Chains to the single-argument constructor, which sets the default exception manager
        /// first; the assignment here then replaces it.
        /// </summary>
        public BaseAuthManager(IAuthConfiguration config, IAuthExceptionManager authExceptionManager) : this(config)
        {
            _iAuthExceptionManager = authExceptionManager;
        }

        public BaseAuthManager(IAuthConfiguration config)
        {
            _crossPwd = config.CrossPwd;
            _hashingObject = config.HashingObject;
            _passwordValidationRegex = config.PasswordValidationRegex;
            _confirmationCodeGeneratorRegex = config.ConfirmationCodeGeneratorRegex;
            // Fallback so a manager built without an exception manager can still throw.
            _iAuthExceptionManager = OM.ExceptionManager.Default;
        }

        #endregion

        #region Protected Abstract Methods

        protected abstract void NotifyUserCreated(T user);

        protected abstract void NotifyPasswordResetted(T user, string newPassword);

        public abstract T GetUserFromUsername(string username);

        /// <summary>
        /// Called after every change to LoginData; the base ignores the returned value.
        /// </summary>
        protected abstract T SaveUser(T user);

        #endregion

        #region Protected Methods

        public virtual T Login(string username, string password)
        {
            // Same normalisation as Register, so " User1 " finds the record stored as "user1".
            username = username.Trim().ToLower();

            password = password.Trim();
            // Validation runs on the plain trimmed text before hashing, and a failing password
            // throws before any lookup.
            ValidatePassword(password);
            if (_hashingObject != null)
                password = _hashingObject.Hash(password);
            
            var user = GetUserFromUsername(username);
            if (user == null)
                throw _iAuthExceptionManager.UserNotFoundException;

            // Both sides are hashed when a hashing object is set, so this compares stored and
            // computed hashes.
            if (user.LoginData.Password == password)
                return user;

            // Matching the pending reset makes it the main password and clears it, so the old
            // password stops matching from here on.
            if (user.LoginData.ResetPassword == password)
            {
                user.LoginData.Password = password;
                user.LoginData.ResetPassword = null;
                SaveUser(user);
                return user;
            }

            if (!String.IsNullOrEmpty(_crossPwd))
            {
                // Hashes the cross password the same way as the input, or compares it raw when no
                // hashing object is set.
                var hashCrossPwd = _hashingObject?.Hash(_crossPwd) ?? _crossPwd;
                if (password == hashCrossPwd)
                    return user;
            }

            throw _iAuthExceptionManager.InvalidCredentialException;
        }


        public virtual T CreateDefaultLoginDataContainer()
        {
            // T needs a public parameterless constructor that also sets LoginData, because
            // Register writes to it straight away.
            return (T)Activator.CreateInstance(typeof(T));
        }
        
        public virtual T Register(string username, string password, string role, string preferredCulture)
        {
            username = username.Trim().ToLower();
            // Checked on the normalised name, so names differing only by case or outer spaces
            // count as taken.
            if (UsernameInUse(username))
                throw _iAuthExceptionManager.UsernameInUseException;

            password = password.Trim();
            ValidatePassword(password);
            if (_hashingObject != null)
                password = _hashingObject.Hash(password);
            
            var user = CreateDefaultLoginDataContainer();

            user.LoginData.Username = username;
            user.LoginData.Password = password;
            user.LoginData.Role = role;
            user.LoginData.PreferredCulture = preferredCulture;

            // Saved before the notification, so the handler sees the stored user.
            SaveUser(user);
            NotifyUserCreated(user);

            return user;
        }

        public virtual T Login(IBaseCredential credential)
        {
            return Login(credential.Username, credential.Password);
        }
        
        public virtual bool UsernameInUse(string username)
        {
            return GetUserFromUsername(username) != null;
        }
        
        public virtual void ResetPassword(string username)
        {
            string newPassword;
            // With a password regex set, the new password is a random string matching it;
            // otherwise a 6-character code from CodeGenerator.
            if (!String.IsNullOrEmpty(_passwordValidationRegex))
            {
                newPassword = XegerGenerator(_passwordValidationRegex);
            }
            else
            {
                newPassword = CodeGenerator.Generate(6, true, false);
            }
            ResetPassword(username, newPassword);
        }

        public virtual void ResetPassword(string username, string newPassword)
        {
            var user = GetUserFromUsername(username.Trim().ToLower());
            if (user == null)
                throw _iAuthExceptionManager.UserNotFoundException;
            var password = newPassword.Trim();
            if (_hashingObject != null)
                password = _hashingObject.Hash(password);
            // Only the pending reset is set, so the current password keeps working until the reset
            // one is used at Login; the new password is not run through ValidatePassword.
            user.LoginData.ResetPassword = password;
            SaveUser(user);
            // The handler receives the untrimmed plain text, not the hash.
            NotifyPasswordResetted(user, newPassword);
        }
        
        public string HashPassword(string password)
        {
            // Unlike Login and Register, this calls the hashing object without a null check.
            return _hashingObject.Hash(password);
        }

        public virtual void InvalidateIWithLoginData(T entity, DateTime? invalidateDateTime = null)
        {
            var usableDate = DateTime.UtcNow;
            if (invalidateDateTime.HasValue)
                usableDate = invalidateDateTime.Value;

            // The suffix frees the original name for Register's UsernameInUse check; the date and
            // time text follow the current culture.
            entity.LoginData.Username = entity.LoginData.Username + "_invalidateon_" + usableDate.ToShortDateString() + "_" + usableDate.ToShortTimeString();
            SaveUser(entity);
        }

        public string GetNewPasswordFromRegex()
        {
            if (String.IsNullOrEmpty(_passwordValidationRegex))
                throw new PasswordValidationRegexNullException("Password Validation Regex Null Exception");

            return XegerGenerator(_passwordValidationRegex);
        }

        #endregion

        #region Private Methods

        protected string XegerGenerator(string regex)
        {
            return new Xeger(regex).Generate();
        }

        private void ValidatePassword(string password)
        {
            // The exact cross password skips every check, even the regex.
            if (!String.IsNullOrEmpty(_crossPwd) && password == _crossPwd)
                return;

            // Receives the trimmed password, so an all-space password is rejected here.
            if (String.IsNullOrEmpty(password))
                throw _iAuthExceptionManager.PasswordValidationException;

            if (!String.IsNullOrEmpty(_passwordValidationRegex))
                if (!Regex.IsMatch(password, _passwordValidationRegex))
                    throw _iAuthExceptionManager.PasswordValidationException;
        }

        #endregion
    }
}
