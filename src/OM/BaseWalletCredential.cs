/*
 * A plain holder for a wallet public address and a nonce, exposed through IBaseWalletCredential.
 */
using SYSATIX.AUTH.Core.Infrastructure;

namespace SYSATIX.AUTH.Core.OM
{
    public class BaseWalletCredential : IBaseWalletCredential
    {
        public string PublicAddress { get; set; }
        public string Nonce { get; set; }
    }
}
