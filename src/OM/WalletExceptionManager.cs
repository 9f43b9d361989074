/*
 * Adds wallet-specific errors to ExceptionManager. Default hides the base member and returns a new
 * instance on every access. The two methods throw the exception themselves rather than returning
 * it, so callers invoke them without writing throw.
 */
using SYSATIX.AUTH.Core.Exceptions;
using SYSATIX.AUTH.Core.Infrastructure;

namespace SYSATIX.AUTH.Core.OM
{
    public class WalletExceptionManager: ExceptionManager, IWalletAuthExceptionManager
    {
        public static new WalletExceptionManager Default
        {
            get { return new WalletExceptionManager(); }
        }

        public void AddressInUseException()
        {
            throw new AddressInUseException("Address in use");
        }

        public void IsntAValidSignedMessageForUserAddress()
        {
            throw new IsntAValidSignedMessageForUserAddressException("It isn't a valid signed message for user address exception");
        }
    }
}
