/*
 * Exercises the repository-backed managers: WalletManager over BaseWalletAuthManager and
 * SimpleManager over the two-type BaseAuthManager, often sharing one InMemoryRepository. Each test
 * builds its configuration through Config, which sets the confirmation mode, a cross password and
 * a salted, keyed Sha512HashingWithSalt. Unlike PlainManager, a wrong password here makes Login
 * return null. Reset, update, confirmation and invalidation address users by Identifier.
 * SimpleManager's two-argument Register accepts passwords the default regex would refuse.
 */
using System;
using DAL.Infrastructure;
using SYSATIX.AUTH.Core.BLL.Hashing;
using SYSATIX.AUTH.Core.Exceptions;
using SYSATIX.AUTH.Core.OM;
using Xunit;

namespace AuthCore.Tests
{
    /// <summary>
    /// BaseAuthManager&lt;T,Z,Y&gt; (through the wallet manager) and BaseAuthManager&lt;T,Z&gt;, storing in an IRepository.
    /// </summary>
    public class RepositoryManagerTests
    {
        private const string Password = "Secret#2026";

        private static AuthConfiguration Config(AccountConfirmationMode mode)
        {
            // Starts from AuthConfiguration.Default, so the password regex and the code regex keep
            // their defaults unless a test clears them.
            var config = AuthConfiguration.Default;
            config.AccountConfirmationMode = mode;
            config.CrossPwd = "Master#2026";
            config.HashingObject = new Sha512HashingWithSalt("salt", "key");
            return config;
        }

        [Fact]
        public void Register_StoresTrimmedLowercaseUsernameAndHashedPassword_AndRefusesUsedNameOrBadPassword()
        {
            var repository = new InMemoryRepository();
            var manager = new WalletManager(repository, Config(AccountConfirmationMode.AlwaysConfirmed));

            var user = manager.Register(" Bob@Mail.COM", Password, "en-US");

            // The registered user is stored in the repository under its Identifier, and the
            // repository keeps that instance, hence Assert.Same.
            Assert.Same(user, repository.GetById<WalletUser>(user.Identifier));
            Assert.Equal("bob@mail.com", user.LoginData.Username);
            Assert.Equal(new Sha512HashingWithSalt("salt", "key").Hash(Password), user.LoginData.Password);
            // The culture goes on the entity, which implements IWithPreferredCulture, not into the
            // login data as with PlainManager.
            Assert.Equal("en-US", user.PreferredCulture);
            Assert.Equal(1, manager.Hooks.Created);
            // The trailing space is trimmed before the in-use check.
            Assert.Throws<UsernameInUseException>(() => manager.Register("bob@mail.com ", Password, "en-US"));
            Assert.Throws<PasswordValidationException>(() => manager.Register("ann", "secret", "en-US"));
            Assert.Throws<PasswordValidationException>(() => manager.Register("ann", "", "en-US"));

            var simple = new SimpleManager(repository, Config(AccountConfirmationMode.AlwaysConfirmed));
            // The two-argument Register takes no culture and, as this test expects, accepts a
            // password the default regex would reject.
            var plain = simple.Register(" Ann ", "any");
            Assert.Same(plain, repository.GetById<PlainUser>(plain.Identifier));
            Assert.Equal("ann", plain.LoginData.Username);
            Assert.Equal(simple.HashPassword("any"), plain.LoginData.Password);
            Assert.Equal(1, simple.Hooks.Created);
            // The name is taken among the PlainUser entities in the shared repository, compared
            // case-insensitively.
            Assert.Throws<UsernameInUseException>(() => simple.Register("ANN", "any"));
        }

        [Fact]
        public void Login_AcceptsThePasswordTheCrossPasswordOrAResetPassword_AndGivesNullForOthers()
        {
            var repository = new InMemoryRepository();
            var manager = new WalletManager(repository, Config(AccountConfirmationMode.AlwaysConfirmed));
            var simple = new SimpleManager(repository, Config(AccountConfirmationMode.AlwaysConfirmed));
            var user = manager.Register("bob", Password, "en-US");
            var plain = simple.Register("ann", Password);

            Assert.Same(user, manager.Login(" BOB", Password));
            Assert.Same(user, manager.Login(new BaseCredential() { Username = "bob", Password = Password }));
            Assert.Same(user, manager.Login("bob", "Master#2026"));
            // A wrong password gives null here instead of an exception; a credential object with a
            // capitalized name is normalized the same way.
            Assert.Null(manager.Login("bob", "Wrong#2026"));
            Assert.Same(plain, simple.Login(new BaseCredential() { Username = "ANN", Password = Password }));
            Assert.Same(plain, simple.Login("ann", "Master#2026"));
            Assert.Null(simple.Login("ann", "Wrong#2026"));

            // Resets are addressed by Identifier. After the login with the new password, the old
            // password no longer works.
            manager.ResetPassword(user.Identifier, "Other#2026");
            simple.ResetPassword(plain.Identifier, "Other#2026");
            Assert.Equal("Other#2026", manager.Hooks.NewPassword);
            Assert.Same(user, manager.Login("bob", "Other#2026"));
            Assert.Same(plain, simple.Login("ann", "Other#2026"));
            Assert.Null(manager.Login("bob", Password));
            Assert.Null(simple.Login("ann", Password));

            var unhashed = Config(AccountConfirmationMode.AlwaysConfirmed);
            // Even with no hasher configured, the cross password still logs both users in.
            unhashed.HashingObject = null;
            Assert.Same(user, new WalletManager(repository, unhashed).Login("bob", "Master#2026"));
            Assert.Same(plain, new SimpleManager(repository, unhashed).Login("ann", "Master#2026"));
        }

        [Fact]
        public void Confirmation_LoginWaitsForTheSentCode_AndAResetCodeReplacesIt()
        {
            var repository = new InMemoryRepository();
            var config = Config(AccountConfirmationMode.ConfirmationMandatory);
            // With no code regex the two managers still differ: the wallet manager sends six
            // digits, and SimpleManager sends six letters or digits.
            config.ConfirmationCodeGeneratorRegex = null;
            var manager = new WalletManager(repository, config);
            var user = manager.Register("bob", Password, "en-US");

            var code = manager.Hooks.ConfirmationCode;
            Assert.Matches("^[0-9]{6}$", code);
            // Under mandatory confirmation, the created hook has not fired at registration.
            Assert.Equal(0, manager.Hooks.Created);
            Assert.Throws<UserNotConfirmedException>(() => manager.Login("bob", Password));
            Assert.Throws<InvalidConfirmationCodeException>(() => manager.ConfirmLogin(user.Identifier, "x" + code));
            Assert.Throws<InvalidConfirmationCodeException>(() => manager.ConfirmLogin(user.Identifier, ""));
            // An unknown Identifier throws the same exception as a wrong code, not
            // InvalidCredentialException.
            Assert.Throws<InvalidConfirmationCodeException>(() => manager.ConfirmLogin(Guid.NewGuid(), code));

            manager.ResetConfirmationCode(user.Identifier);
            Assert.NotEqual(code, manager.Hooks.ConfirmationCode);
            // The reset replaced the stored code, so the first code now fails.
            Assert.Throws<InvalidConfirmationCodeException>(() => manager.ConfirmLogin(user.Identifier, code));
            manager.ConfirmLogin(user.Identifier, manager.Hooks.ConfirmationCode);
            Assert.Equal(1, manager.Hooks.Confirmed);
            Assert.Same(user, manager.Login("bob", Password));

            var simple = new SimpleManager(repository, config);
            var plain = simple.Register("ann", Password);
            code = simple.Hooks.ConfirmationCode;
            Assert.Matches("^[0-9A-Za-z]{6}$", code);
            Assert.Throws<UserNotConfirmedException>(() => simple.Login("ann", Password));
            // Only asserts that some exception is thrown for a blank code.
            Assert.ThrowsAny<Exception>(() => simple.ConfirmLogin(plain.Identifier, " "));
            simple.ResetConfirmationCode(plain.Identifier);
            Assert.NotEqual(code, simple.Hooks.ConfirmationCode);
            simple.ConfirmLogin(plain.Identifier, simple.Hooks.ConfirmationCode);
            Assert.Same(plain, simple.Login("ann", Password));
        }

        [Fact]
        public void ResetAndUpdatePassword_ChangeThePasswordThatLogsIn()
        {
            var repository = new InMemoryRepository();
            var manager = new WalletManager(repository, Config(AccountConfirmationMode.AlwaysConfirmed));
            var user = manager.Register("bob", Password, "en-US");

            // A reset by username generates a password from the default regex, which Config leaves
            // set.
            manager.ResetPassword("BOB");
            Assert.Matches(AuthConfiguration.Default.PasswordValidationRegex, manager.Hooks.NewPassword);
            Assert.Same(user, manager.Login("bob", manager.Hooks.NewPassword));
            // UpdatePassword by Identifier replaces the password, and the earlier reset password
            // stops working. It also applies the validation regex, as the weak password below
            // shows.
            manager.UpdatePassword(user.Identifier, "Newer#2026");
            Assert.Null(manager.Login("bob", manager.Hooks.NewPassword));
            Assert.Same(user, manager.Login("bob", "Newer#2026"));
            Assert.Throws<PasswordValidationException>(() => manager.UpdatePassword(user.Identifier, "weak"));
            // An unknown username throws on reset, even though a login with an unknown name only
            // gives null.
            Assert.Throws<InvalidCredentialException>(() => manager.ResetPassword("nobody"));

            var config = Config(AccountConfirmationMode.AlwaysConfirmed);
            // Without a regex, a reset falls back to six letters or digits, and
            // GetNewPasswordFromRegex throws.
            config.PasswordValidationRegex = null;
            manager = new WalletManager(repository, config);
            manager.ResetPassword("bob");
            Assert.Matches("^[0-9A-Za-z]{6}$", manager.Hooks.NewPassword);
            Assert.Throws<PasswordValidationRegexNullException>(() => manager.GetNewPasswordFromRegex());

            var simple = new SimpleManager(repository, config);
            var plain = simple.Register("ann", "any");
            simple.ResetPassword("ann");
            Assert.Same(plain, simple.Login("ann", simple.Hooks.NewPassword));
            // The update replaces the generated reset password, which then no longer logs in.
            simple.UpdatePassword(plain.Identifier, "other");
            Assert.Null(simple.Login("ann", simple.Hooks.NewPassword));
            Assert.Same(plain, simple.Login("ann", "other"));
            Assert.Throws<InvalidCredentialException>(() => simple.ResetPassword("nobody"));
        }

        [Fact]
        public void InvalidateIWithLoginData_FreesTheUsername()
        {
            var manager = new WalletManager(new InMemoryRepository(), Config(AccountConfirmationMode.AlwaysConfirmed));
            var user = manager.Register("bob", Password, "en-US");

            // Invalidated by Identifier: the username is renamed, so GetByUsername finds nothing
            // under the old name and a new registration gets a new Identifier.
            manager.InvalidateIWithLoginData(user.Identifier);

            Assert.StartsWith("bob_invalidateon_", user.LoginData.Username);
            Assert.Null(manager.GetByUsername("bob"));
            Assert.NotEqual(user.Identifier, manager.Register("bob", Password, "en-US").Identifier);
        }
    }
}
