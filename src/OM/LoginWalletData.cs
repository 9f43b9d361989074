/*
 * Login data that also stores a wallet public address and a nonce, and exposes them through both
 * wallet interfaces.
 */
using SYSATIX.AUTH.Core.Infrastructure;

namespace SYSATIX.AUTH.Core.OM
{
    public class LoginWalletData: LoginData, ILoginWalletData, IBaseWalletCredential
    {
        public LoginWalletData()
        {
        }

        public string PublicAddress { get; set; }
        public string Nonce { get; set; }
    }
}
