/*
 * Exercises PlainManager and ConfirmingManager, the managers that store through the caller's own
 * lookup and save. It covers the registration rules, the three ways a login is accepted, password
 * resets with and without a validation regex, freeing a username, and the confirmation-code flow.
 * Unlike the repository-backed managers, a failed login here throws instead of returning null.
 */
using System;
using System.Text.RegularExpressions;
using SYSATIX.AUTH.Core.BLL.Hashing;
using SYSATIX.AUTH.Core.Exceptions;
using SYSATIX.AUTH.Core.OM;
using Xunit;

namespace AuthCore.Tests
{
    /// <summary>
    /// BaseAuthManager&lt;T&gt; and ConfirmationMandatoryAuthManager&lt;T&gt;, storing through the caller's SaveUser and GetUserFromUsername.
    /// </summary>
    public class PlainManagerTests
    {
        private const string Password = "Secret#2026";

        [Fact]
        public void Register_StoresTrimmedLowercaseUsernameAndHashedPassword_AndRefusesUsedNameOrBadPassword()
        {
            var manager = new PlainManager(AuthConfiguration.Default);

            // Surrounding spaces and capitals are dropped, so the lookup below uses the trimmed
            // lowercase form.
            manager.Register("  Bob@Mail.COM ", Password, "admin", "en-US");

            var stored = manager.GetUserFromUsername("bob@mail.com");
            // With the default configuration, the stored password equals the hash from an unsalted
            // Sha1Hashing.
            Assert.Equal(new Sha1Hashing().Hash(Password), stored.LoginData.Password);
            Assert.Equal("admin", stored.LoginData.Role);
            Assert.Equal("en-US", stored.LoginData.PreferredCulture);
            Assert.Equal(1, manager.Hooks.Created);
            // Names are compared after normalizing, so a different case counts as already taken.
            Assert.Throws<UsernameInUseException>(() => manager.Register("BOB@mail.com", Password, "admin", "en-US"));
            // Both a weak password and a blank one fail the default validation regex.
            Assert.Throws<PasswordValidationException>(() => manager.Register("ann", "secret", "admin", "en-US"));
            Assert.Throws<PasswordValidationException>(() => manager.Register("ann", " ", "admin", "en-US"));
        }

        [Fact]
        public void Login_AcceptsThePasswordTheCrossPasswordOrAResetPassword_AndRefusesOthers()
        {
            var config = AuthConfiguration.Default;
            config.CrossPwd = "Master#2026";
            var manager = new PlainManager(config);
            var user = manager.Register("bob", Password, "admin", "en-US");

            // Assert.Same holds because the in-memory store returns the very instance it saved.
            Assert.Same(user, manager.Login(" BOB ", Password));
            Assert.Same(user, manager.Login(new BaseCredential() { Username = "bob", Password = Password }));
            // The configured cross password is accepted in place of the user's own password.
            Assert.Same(user, manager.Login("bob", "Master#2026"));
            Assert.Throws<InvalidCredentialException>(() => manager.Login("bob", "Wrong#2026"));
            Assert.Throws<InvalidCredentialException>(() => manager.Login("ann", Password));

            // The reset password is handed to the hook. The first login with it moves its hash
            // into Password and clears ResetPassword, as the next three asserts show.
            manager.ResetPassword("bob", "Other#2026");
            Assert.Equal("Other#2026", manager.Hooks.NewPassword);
            Assert.Same(user, manager.Login("bob", "Other#2026"));
            Assert.Equal(manager.HashPassword("Other#2026"), user.LoginData.Password);
            Assert.Null(user.LoginData.ResetPassword);
        }

        [Fact]
        public void ResetPassword_SendsANewPasswordThatLogsIn_FromTheRegexOrGeneratedWithoutOne()
        {
            var manager = new PlainManager(AuthConfiguration.Default);
            manager.Register("bob", Password, "admin", "en-US");

            // Without a password argument a new one is generated, and it matches the default
            // regex, the same check a registered password has to pass.
            manager.ResetPassword(" BOB");
            Assert.Matches(AuthConfiguration.Default.PasswordValidationRegex, manager.Hooks.NewPassword);
            Assert.NotNull(manager.Login("bob", manager.Hooks.NewPassword));
            Assert.Matches(AuthConfiguration.Default.PasswordValidationRegex, manager.GetNewPasswordFromRegex());
            Assert.Throws<InvalidCredentialException>(() => manager.ResetPassword("ann"));

            var config = AuthConfiguration.Default;
            // With no regex, registration accepts any password, a reset falls back to six letters
            // or digits, and GetNewPasswordFromRegex throws.
            config.PasswordValidationRegex = null;
            manager = new PlainManager(config);
            manager.Register("bob", "plain", "admin", "en-US");
            manager.ResetPassword("bob");
            Assert.Matches("^[0-9A-Za-z]{6}$", manager.Hooks.NewPassword);
            Assert.NotNull(manager.Login("bob", manager.Hooks.NewPassword));
            Assert.Throws<PasswordValidationRegexNullException>(() => manager.GetNewPasswordFromRegex());
        }

        [Fact]
        public void InvalidateIWithLoginData_FreesTheUsername()
        {
            var manager = new PlainManager(AuthConfiguration.Default);
            var user = manager.Register("bob", Password, "admin", "en-US");

            // The username is renamed with an "_invalidateon_" suffix, so the plain name is free
            // for a new registration that makes a different user.
            manager.InvalidateIWithLoginData(user, new DateTime(2026, 1, 2));

            Assert.StartsWith("bob_invalidateon_", user.LoginData.Username);
            Assert.False(manager.UsernameInUse("bob"));
            Assert.NotSame(user, manager.Register("bob", Password, "admin", "en-US"));
        }

        [Fact]
        public void Confirmation_SendsACodeFromTheRegex_AndLoginWaitsForThatCode()
        {
            // With a generator regex set, the code is expected to match that regex.
            var manager = new ConfirmingManager(AuthConfiguration.Default, CodeGenerationMode.DigitAndChar);
            manager.Register("bob", Password, "admin", "en-US");
            var code = manager.Hooks.ConfirmationCode;

            Assert.Matches(AuthConfiguration.Default.ConfirmationCodeGeneratorRegex, code);
            Assert.Throws<UserNotConfirmedException>(() => manager.Login("bob", Password));
            Assert.Throws<InvalidConfirmationCodeException>(() => manager.ConfirmLogin("bob", code + "0"));
            Assert.Throws<InvalidConfirmationCodeException>(() => manager.ConfirmLogin("bob", " "));
            // An unknown username throws InvalidCredentialException, while a wrong or blank code
            // throws InvalidConfirmationCodeException.
            Assert.Throws<InvalidCredentialException>(() => manager.ConfirmLogin("ann", code));

            // The username is normalized here too, and the confirmed hook fires once.
            manager.ConfirmLogin("BOB", code);
            Assert.Equal(1, manager.Hooks.Confirmed);
            Assert.NotNull(manager.Login("bob", Password));
        }

        [Fact]
        public void ResetConfirmationCode_SendsANewCodeOfTheGenerationModeWithoutARegex()
        {
            var config = AuthConfiguration.Default;
            // Without a generator regex, the OnlyDigit mode decides the code: six digits.
            config.ConfirmationCodeGeneratorRegex = null;
            var manager = new ConfirmingManager(config, CodeGenerationMode.OnlyDigit);
            var user = manager.Register("bob", Password, "admin", "en-US");
            var code = manager.Hooks.ConfirmationCode;
            Assert.Matches("^[0-9]{6}$", code);

            // The new code replaces the one stored on the user and is also passed to the hook.
            manager.ResetConfirmationCode("BOB");
            Assert.NotEqual(code, manager.Hooks.ConfirmationCode);
            Assert.Matches("^[0-9]{6}$", manager.Hooks.ConfirmationCode);
            Assert.Equal(manager.Hooks.ConfirmationCode, user.LoginData.ConfirmationCode);
        }
    }
}
