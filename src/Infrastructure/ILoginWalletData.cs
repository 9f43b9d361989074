namespace SYSATIX.AUTH.Core.Infrastructure
{
    /// <summary>
    /// Login data of a wallet user: the login data with the wallet address and its current code.
    /// </summary>
    public interface ILoginWalletData : ILoginData, IBaseWalletCredential
    {
    }
}
