/*
 * Builds the caller-side types the manager tests run against: two user entities, a Hooks record
 * and four managers over the library's base classes. PlainManager and ConfirmingManager keep users
 * in their own InMemoryRepository and supply the lookup and save that their base class calls.
 * WalletManager and SimpleManager get an IRepository from the test and override only the
 * notification hooks. Each hook just counts calls or keeps the last value passed, which is what
 * the tests assert on.
 */
using System.Linq;
using BestPractices.Infrastructure;
using DAL.Infrastructure;
using SYSATIX.AUTH.Core.BLL;
using SYSATIX.AUTH.Core.Infrastructure;
using SYSATIX.AUTH.Core.OM;

namespace AuthCore.Tests
{
    // The part a caller supplies: entities and managers whose hooks record what they receive.

    public class PlainUser : BaseEntity, IWithLoginData
    {
        /// <summary>
        /// Typed as the ILoginData interface and preset to the "user" role, so a new entity already
        /// has login data for the manager to fill.
        /// </summary>
        public ILoginData LoginData { get; set; } = new LoginData() { Role = "user" };
    }

    public class WalletUser : BaseEntity, IWithLoginData<LoginWalletData>, IWithPreferredCulture
    {
        public LoginWalletData LoginData { get; set; } = new LoginWalletData() { Role = "user" };

        public string PreferredCulture { get; set; }
    }

    /// <summary>
    /// Counters go up once per hook call; the two strings keep only the most recent code or
    /// password.
    /// </summary>
    public class Hooks
    {
        public int Created;
        public int Confirmed;
        public string ConfirmationCode;
        public string NewPassword;
    }

    public class PlainManager : BaseAuthManager<PlainUser>
    {
        /// <summary>
        /// Each manager owns its store, so two PlainManagers never see each other's users.
        /// </summary>
        public readonly InMemoryRepository Users = new InMemoryRepository();
        public readonly Hooks Hooks = new Hooks();

        public PlainManager(IAuthConfiguration config) : base(config, ExceptionManager.Default) { }

        protected override void NotifyUserCreated(PlainUser user) => Hooks.Created++;

        protected override void NotifyPasswordResetted(PlainUser user, string newPassword) => Hooks.NewPassword = newPassword;

        /// <summary>
        /// The comparison is exact, so the tests' logins with spaces and capitals can succeed only
        /// if the name is normalized before this lookup. SingleOrDefault gives null for an unknown
        /// name and throws if two users share a name.
        /// </summary>
        public override PlainUser GetUserFromUsername(string username) =>
            Users.Where<PlainUser>(z => z.LoginData.Username == username).SingleOrDefault();

        protected override PlainUser SaveUser(PlainUser user)
        {
            Users.Save(user);
            return user;
        }
    }

    public class ConfirmingManager : ConfirmationMandatoryAuthManager<PlainUser>
    {
        public readonly InMemoryRepository Users = new InMemoryRepository();
        public readonly Hooks Hooks = new Hooks();

        public ConfirmingManager(IAuthConfiguration config, CodeGenerationMode mode) : base(config, ExceptionManager.Default, mode) { }

        /// <summary>
        /// True when any stored user already holds the code.
        /// </summary>
        protected override bool InUseConfirmationCode(string code) =>
            Users.Where<PlainUser>(z => z.LoginData.ConfirmationCode == code).Any();

        protected override void NotifyUserConfirmed(PlainUser user) => Hooks.Confirmed++;

        protected override void NotifyUserConfirmationCode(PlainUser user, string confirmationCode) => Hooks.ConfirmationCode = confirmationCode;

        protected override void NotifyUserCreated(PlainUser user) => Hooks.Created++;

        protected override void NotifyPasswordResetted(PlainUser user, string newPassword) => Hooks.NewPassword = newPassword;

        public override PlainUser GetUserFromUsername(string username) =>
            Users.Where<PlainUser>(z => z.LoginData.Username == username).SingleOrDefault();

        protected override PlainUser SaveUser(PlainUser user)
        {
            Users.Save(user);
            return user;
        }
    }

    public class WalletManager : BaseWalletAuthManager<WalletUser, WalletUser, LoginWalletData>
    {
        public readonly Hooks Hooks = new Hooks();

        /// <summary>
        /// Storage goes through the repository given to the base class, so managers built on one
        /// repository share its users.
        /// </summary>
        public WalletManager(IRepository repository, IAuthConfiguration config) : base(repository, config) { }

        protected override void NotifyUserCreated(WalletUser user) => Hooks.Created++;

        protected override void NotifyUserConfirmed(WalletUser user) => Hooks.Confirmed++;

        protected override void NotifyUserConfirmationCode(WalletUser user, string confirmationCode) => Hooks.ConfirmationCode = confirmationCode;

        protected override void NotifyPasswordResetted(WalletUser user, string newPassword) => Hooks.NewPassword = newPassword;
    }

    public class SimpleManager : BaseAuthManager<PlainUser, PlainUser>
    {
        public readonly Hooks Hooks = new Hooks();

        public SimpleManager(IRepository repository, IAuthConfiguration config) : base(repository, config) { }

        protected override void NotifyUserCreated(PlainUser user) => Hooks.Created++;

        protected override void NotifyUserConfirmed(PlainUser user) => Hooks.Confirmed++;

        protected override void NotifyUserConfirmationCode(PlainUser user, string confirmationCode) => Hooks.ConfirmationCode = confirmationCode;

        protected override void NotifyPasswordResetted(PlainUser user, string newPassword) => Hooks.NewPassword = newPassword;
    }
}
