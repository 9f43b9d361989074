/*
 * Adds wallet sign-in error hooks to the general auth exception manager.
 */
namespace SYSATIX.AUTH.Core.Infrastructure
{
    public interface IWalletAuthExceptionManager : IAuthExceptionManager
    {
        void AddressInUseException();

        void IsntAValidSignedMessageForUserAddress();
    }
}
