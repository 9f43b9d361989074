/*
 * Wallet credential contract: a public address paired with its sign-in nonce.
 */
namespace SYSATIX.AUTH.Core.Infrastructure
{
    public interface IBaseWalletCredential
        {
            public string PublicAddress { get; set; }

            public string Nonce { get; set; }
        }
}
