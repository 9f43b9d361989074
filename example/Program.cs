/*
 * Runs the auth library end to end against an in-memory repository. It registers an email user
 * under mandatory confirmation and shows that login is refused until the code given to the
 * confirmation hook is passed back. It then logs in, issues a one-day refresh token from the same
 * repository, and registers a wallet address to check a message signed with a newly generated key.
 * UserManager only prints what its hooks receive and keeps the last confirmation code in a field
 * that Main reads. The steps must run in this order, because each uses the user or code the
 * previous one produced.
 */
using System;
using BestPractices.Infrastructure;
using DAL.Infrastructure;
using Nethereum.Signer;
using SYSATIX.AUTH.Core.BLL;
using SYSATIX.AUTH.Core.BLL.Hashing;
using SYSATIX.AUTH.Core.Exceptions;
using SYSATIX.AUTH.Core.Infrastructure;
using SYSATIX.AUTH.Core.OM;

namespace Example
{
    /// <summary>
    /// The caller's user entity: its constructor sets the login data and its role.
    /// </summary>
    public class User : BaseEntity, IWithLoginData<LoginWalletData>, IWithPreferredCulture
    {
        public User()
        {
            // Every new User starts with its own login data in the "user" role, so LoginData is
            // not null on a newly constructed entity.
            LoginData = new LoginWalletData() { Role = "user" };
        }

        public LoginWalletData LoginData { get; set; }

        public string PreferredCulture { get; set; }
    }

    /// <summary>
    /// The caller's manager: its hooks print what they receive, as a mailer would send it.
    /// </summary>
    public class UserManager : BaseWalletAuthManager<User, User, LoginWalletData>
    {
        /// <summary>
        /// Written by NotifyUserConfirmationCode and read by Main when it confirms; it keeps only
        /// the latest code, so a later code overwrites an earlier one.
        /// </summary>
        public string LastConfirmationCode;

        public UserManager(IRepository repository, IAuthConfiguration config) : base(repository, config)
        {
        }

        protected override void NotifyUserCreated(User user)
        {
            Console.WriteLine($"  hook: user {user.Identifier} created");
        }

        protected override void NotifyUserConfirmed(User user)
        {
            Console.WriteLine($"  hook: {user.LoginData.Username} confirmed");
        }

        protected override void NotifyUserConfirmationCode(User user, string confirmationCode)
        {
            LastConfirmationCode = confirmationCode;
            Console.WriteLine($"  hook: confirmation code {confirmationCode} for {user.LoginData.Username}");
        }

        protected override void NotifyPasswordResetted(User user, string newPassword)
        {
            Console.WriteLine($"  hook: new password {newPassword} for {user.LoginData.Username}");
        }
    }

    public static class Program
    {
        public static void Main()
        {
            var repository = new InMemoryRepository();
            var config = AuthConfiguration.Default;
            // Mandatory confirmation is what makes the first login below throw
            // UserNotConfirmedException.
            config.AccountConfirmationMode = AccountConfirmationMode.ConfirmationMandatory;
            config.HashingObject = new Sha512HashingWithSalt("example-salt", "example-key");
            var manager = new UserManager(repository, config);

            Console.WriteLine("Register alice@example.com");
            // The repository tests expect the leading space and the capitals to be dropped from
            // the stored name, which is why the later logins with the lowercase name match.
            var user = manager.Register(" Alice@Example.com", "Secret#2026", "en-US");
            Console.WriteLine($"  stored username {user.LoginData.Username}, password hash {user.LoginData.Password}");

            Console.WriteLine("Login before confirming");
            try
            {
                manager.Login("alice@example.com", "Secret#2026");
            }
            catch (UserNotConfirmedException e)
            {
                Console.WriteLine($"  refused: {e.Message}");
            }

            Console.WriteLine("Confirm with the code from the hook");
            // Needs the code captured during Register; a reset code would have replaced it in the
            // field.
            manager.ConfirmLogin(user.Identifier, manager.LastConfirmationCode);

            Console.WriteLine("Login");
            var loggedIn = manager.Login("alice@example.com", "Secret#2026");
            Console.WriteLine($"  logged in as {loggedIn.LoginData.Username}, confirmed on {loggedIn.LoginData.ConfirmedOn}");

            Console.WriteLine("Refresh token for one day");
            var tokens = new AvailableRefreshTokenManager(repository, new Period() { Days = 1 });
            // Passing null as the device makes the manager create a device ID, which the refresh
            // token tests expect to parse as a GUID.
            var token = tokens.CreateRefreshToken(loggedIn.LoginData.Username, nameof(User), null);
            Console.WriteLine($"  token {token.RefreshToken}, device {token.DeviceID}, expires {token.RefreshTokenExpiryTime:u}");

            Console.WriteLine("Wallet sign-in");
            var key = EthECKey.GenerateKey();
            var walletUser = manager.Register(key.GetPublicAddress());
            // The nonce stored when the wallet registered is part of the message, so the signer
            // and the check below must use exactly this text.
            var message = manager.GetSignatureMessage("example.com", "https://example.com/login", walletUser.LoginData.PublicAddress, walletUser.LoginData.Nonce);
            var signature = new EthereumMessageSigner().EncodeUTF8AndSign(message, key);
            Console.WriteLine($"  signature of {walletUser.LoginData.PublicAddress} valid: {manager.IsAValidSignedMessageForUserAddress(walletUser.LoginData.PublicAddress, message, signature)}");
        }
    }
}
