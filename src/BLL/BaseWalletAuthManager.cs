/*
 * Handles wallet sign-in, where each user is found by a trimmed, lowercased public address and
 * carries a nonce. Register saves a new user with a fresh nonce unless the address is already
 * stored. GetSignatureMessage builds the text the wallet signs, with the nonce in it.
 * IsAValidSignedMessageForUserAddress recovers the signer's address from the signature and
 * compares it to the claimed one. UpdateUserNonce then stores a different nonce on the user.
 */
using SYSATIX.AUTH.Core.Infrastructure;
using SYSATIX.AUTH.Core.OM;
using DAL.Infrastructure;
using BestPractices.Infrastructure;
using System;

namespace SYSATIX.AUTH.Core.BLL
{
    using System.Linq;
    using Nethereum.Signer;
    using BestPractices.Utility;

    public abstract class BaseWalletAuthManager<T, Z, Y> : BaseAuthManager<T, Z, Y> where T : class, IWithPreferredCulture, IWithLoginData<Y>, new() where Z : T where Y : class, ILoginWalletData
    {
        public IWalletAuthExceptionManager _iWalletAuthExceptionManager;

        public BaseWalletAuthManager(IRepository repository, IAuthConfiguration config, IWalletAuthExceptionManager walletAuthExceptionManager) : base(repository, config, walletAuthExceptionManager)
        {
            _iWalletAuthExceptionManager = walletAuthExceptionManager;

        }

        public BaseWalletAuthManager(IRepository repository, IAuthConfiguration config) : base(repository, config)
        {
            // With no exception manager given, WalletExceptionManager.Default handles errors such
            // as a duplicate address in Register.
            _iWalletAuthExceptionManager = WalletExceptionManager.Default;
        }

        private string AddressCleanup(string address)
        {
            // For example, " 0xAbC " becomes "0xabc", so stored and queried addresses compare
            // equal.
            return address.Trim().ToLower();
        }

        protected virtual string GenerateNonce()
        {
            return CodeGenerator.Generate(32, true, false);
        }

        public virtual T UpdateUserNonce(Guid userIdentifier)
        {

            var result = _repository.GetById<T>(userIdentifier);
            string nonce = GenerateNonce();
            // Generates again until the nonce differs from the stored one, so each update really
            // changes it.
            while (result.LoginData.Nonce == nonce)
            {
                nonce = GenerateNonce();
            }
            result.LoginData.Nonce = nonce;

            _repository.Save(result);

            return result;
        }

        public virtual T GetByPublicAddress(string address)
        {
            var addressCleaned = AddressCleanup(address);
            // SingleOrDefault returns null when no address matches, and throws if more than one
            // stored address matches after lowercasing.
            return _repository.Where<T>(z => z.LoginData.PublicAddress.ToLower() == addressCleaned).SingleOrDefault();
        }

        public virtual string GetSignatureMessage(string hostname, string resource, string address, string nonce)
        {
            return $"{hostname} wants you to sign in with your Ethereum account:\n {address}\nI hereby accept the Terms of Service.\nURI: {resource}\nVersion: 1\nNonce: {nonce}";
        }

        public virtual bool ExistingAddress(string address)
        {
            return (GetByPublicAddress(address) != null);
        }

        public virtual T Register(string address)
        {
            var addressCleaned = AddressCleanup(address);
            if (ExistingAddress(addressCleaned))
            {
                _iWalletAuthExceptionManager.AddressInUseException();
            }

            var nonce = GenerateNonce();
            var user = CreateDefaultLoginDataContainer();
            user.LoginData.PublicAddress = addressCleaned;
            user.LoginData.Nonce = nonce;

            _repository.Save(user);

            // The cast throws InvalidCastException unless CreateDefaultLoginDataContainer returns
            // a Z.
            NotifyUserCreated((Z)user);

            return user;
        }

        public virtual bool IsAValidSignedMessageForUserAddress(string address, string message, string signedMessage)
        {
            var signer = new EthereumMessageSigner();
            // Nethereum recovers the address that produced signedMessage over the UTF-8 message;
            // both sides are lowercased so case does not matter.
            var checkAddress = signer.EncodeUTF8AndEcRecover(message, signedMessage).ToLower();
            return checkAddress == address.ToLower();
        }

    }

}
