using BestPractices.Utility;
using SYSATIX.AUTH.Core.Exceptions;
using SYSATIX.AUTH.Core.Infrastructure;
using SYSATIX.AUTH.Core.OM;
using DAL.Infrastructure;
using System;
using System.Linq;

namespace SYSATIX.AUTH.Core.BLL
{
    /// <summary>
    /// Variant without culture or exception manager: it builds most exceptions directly and
    /// validates no passwords.
    /// </summary>
    public abstract class BaseAuthManager<T, Z>
        where T : class, IWithLoginData, new()
        where Z : T
    {
        protected IRepository _repository;

        private string _crossPwd;
        private IHashingObject _hashingObject;
        public AccountConfirmationMode _confirmationMode;

        protected abstract void NotifyUserCreated(Z user);

        protected abstract void NotifyUserConfirmed(Z user);

        protected abstract void NotifyUserConfirmationCode(Z user, string confirmationCode);

        protected abstract void NotifyPasswordResetted(Z user, string newPassword);

        public BaseAuthManager(IRepository repository, IAuthConfiguration config)
        {
            _repository = repository;
            _crossPwd = config.CrossPwd;
            _hashingObject = config.HashingObject;
            _confirmationMode = config.AccountConfirmationMode;
        }

        #region nuove impl

        /// <summary>
        /// Unlike the three-parameter manager, the password is not checked against any rule before
        /// hashing.
        /// </summary>
        public virtual T Login(string username, string password)
        {
            username = username.Trim().ToLower();
            password = password.Trim();
            if (_hashingObject != null)
            {
                password = _hashingObject.Hash(password);
            }
            var usr = _repository
                .Where<T>(z => z.LoginData.Username == username && z.LoginData.Password == password)
                .OfType<Z>();
            // A password equal to CrossPwd (both hashed the same way) matches on the username
            // alone.
            if (!string.IsNullOrEmpty(_crossPwd))
            {
                var crossPwd = _hashingObject?.Hash(_crossPwd) ?? _crossPwd;
                if (password == crossPwd)
                {
                    usr = _repository
                        .Where<T>(z => z.LoginData.Username == username)
                        .OfType<Z>();
                }
            }
            var user = usr.SingleOrDefault();

            if (user == null)
            {
                // A pending reset password works once. It becomes the password and is cleared.
                user = _repository
                    .Where<T>(z => z.LoginData.Username == username && z.LoginData.ResetPassword == password)
                    .OfType<Z>()
                    .SingleOrDefault();
                if (user != null)
                {
                    user.LoginData.Password = user.LoginData.ResetPassword;
                    user.LoginData.ResetPassword = null;
                    _repository.Save<T>(user);
                }
            }

            // The confirmation check runs after a reset password has been promoted and saved.
            if (user != null && _confirmationMode == AccountConfirmationMode.ConfirmationMandatory)
            {
                if (!user.LoginData.ConfirmedOn.HasValue)
                {
                    throw new UserNotConfirmedException();
                }
            }
            return user;
        }

        public virtual T CreateDefaultLoginDataContainer()
        {
            var container = (Z)Activator.CreateInstance(typeof(Z));
            if (container.LoginData == null)
            {
                throw new Exception("Generic type Z must have a constructor that initialize LoginData");
            }
            if (String.IsNullOrEmpty(container.LoginData.Role))
            {

                throw new Exception("Generic type Z must set LoginData.Role");
            }
            container.Identifier = Guid.NewGuid();
            return container;
        }

        public virtual T Register(string username, string password)
        {
            username = username.Trim().ToLower();
            if (UsernameInUse(username))
            {
                throw new UsernameInUseException("Username in use");
            }
            password = password.Trim();
            // Hashing happens before the container is created. No password validation is done.
            if (_hashingObject != null)
            {
                password = _hashingObject.Hash(password);
            }
            var newuser = CreateDefaultLoginDataContainer();
            newuser.LoginData.Username = username;
            newuser.LoginData.Password = password;

            if (_confirmationMode == AccountConfirmationMode.ConfirmationMandatory)
            {
                var confCode = CodeGenerator.Generate(6);
                // Codes are redrawn until no stored user holds the same one.
                while (_repository.Where<T>(z => z.LoginData.ConfirmationCode == confCode).Any())
                {
                    confCode = CodeGenerator.Generate(6);
                }
                newuser.LoginData.ConfirmationCode = confCode;
            }

            _repository.Save(newuser);

            if (_confirmationMode == AccountConfirmationMode.ConfirmationMandatory)
            {
                NotifyUserConfirmationCode((Z)newuser, newuser.LoginData.ConfirmationCode);
            } else
            {
                NotifyUserCreated((Z)newuser);
            }
            return newuser;
        }

        /// <summary>
        /// Unlike the three-parameter manager, a new code is issued and sent whatever the
        /// confirmation mode.
        /// </summary>
        public virtual T ResetConfirmationCode(Guid userIdentifier)
        {
            var user = _repository.GetById<T>(userIdentifier);
            var confCode = CodeGenerator.Generate(6);
            while (_repository.Where<T>(z => z.LoginData.ConfirmationCode == confCode).Any())
            {
                confCode = CodeGenerator.Generate(6);
            }
            user.LoginData.ConfirmationCode = confCode;
            _repository.Save(user);
            NotifyUserConfirmationCode((Z)user, user.LoginData.ConfirmationCode);
            return user;

        }

        public virtual T Login(IBaseCredential credential)
        {
            return Login(credential.Username, credential.Password);
        }

        public virtual bool UsernameInUse(string username)
        {
            return getByUsername(username) != null;
        }
        private T getByUsername(string username)
        {
            var usernameTrim = username.Trim().ToLower();
            return _repository.Where<T>(z => z.LoginData.Username == usernameTrim).SingleOrDefault();
        }
        public virtual void ResetPassword(string username)
        {
            var usr = getByUsername(username);
            if (usr == null)
            {
                throw ExceptionManager.Default.UserNotFoundException;
            }
            // Always a CodeGenerator code of length 6, since this class has no password regex.
            var pw = CodeGenerator.Generate(6);
            ResetPassword(usr.Identifier, pw);
        }
        public virtual void ResetPassword(Guid entityIdentifier, string newPassword)
        {
            var usr = _repository.GetById<T>(entityIdentifier);
            var hashedPassword = newPassword.Trim();
            if (_hashingObject != null)
            {
                hashedPassword = _hashingObject.Hash(hashedPassword);
            }
            // The current password stays valid until Login promotes this reset value. The hook
            // gets the plain text.
            usr.LoginData.ResetPassword = hashedPassword;
            _repository.Save(usr);
            NotifyPasswordResetted((Z)usr, newPassword);
        }

        public string HashPassword(string password)
        {
            return _hashingObject.Hash(password);
        }
        public virtual void UpdatePassword(Guid entityIdentifier, string password)
        {
            updatePassword(entityIdentifier, password);
        }
        /// <summary>
        /// Returns nothing. An unknown user, a blank code or a mismatched code all throw a plain
        /// Exception.
        /// </summary>
        public virtual void ConfirmLogin(Guid entityIdentifier, string confirmationCode)
        {
            var usr = _repository.GetById<T>(entityIdentifier);
            var loginData = usr?.LoginData;
            if (loginData == null || String.IsNullOrWhiteSpace(confirmationCode) || !String.Equals(loginData.ConfirmationCode, confirmationCode, StringComparison.Ordinal))
            {
                throw new Exception("Invalid confirmation code");
            }

            loginData.ConfirmedOn = DateTime.Now;
            _repository.Save(usr);

            NotifyUserConfirmed((Z)usr);
        }
        private T updatePassword(Guid entityIdentifier, string password)
        {
            var usr = _repository.GetById<T>(entityIdentifier);
            password = password.Trim();
            if (_hashingObject != null)
            {
                password = _hashingObject.Hash(password);
            }
            usr.LoginData.Password = password;
            // Clearing the pending reset stops an older reset password from logging in after the
            // update.
            usr.LoginData.ResetPassword = null;
            _repository.Save(usr);
            return usr;
        }

        #endregion
    }
}
