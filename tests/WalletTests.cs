/*
 * Exercises a wallet manager built over an in-memory repository with the default configuration:
 * wallet addresses are stored trimmed and lowercased with a nonce, lookups ignore case, duplicates
 * are refused, nonces can be replaced, and a signed login message verifies only against the key
 * behind its address.
 */
using DAL.Infrastructure;
using Nethereum.Signer;
using SYSATIX.AUTH.Core.Exceptions;
using SYSATIX.AUTH.Core.OM;
using Xunit;

namespace AuthCore.Tests
{
    public class WalletTests
    {
        [Fact]
        public void Register_StoresTheAddressLowercasedWithANonce_FoundInAnyCase_AndRefusedTwice()
        {
            var manager = new WalletManager(new InMemoryRepository(), AuthConfiguration.Default);
            // This password registration before the wallet one is why the creation hook count
            // below is expected to be 2.
            manager.Register("bob", "Secret#2026", "en-US");

            var user = manager.Register(" 0xAbCdEf0123 ");

            Assert.Equal("0xabcdef0123", user.LoginData.PublicAddress);
            Assert.Equal(32, user.LoginData.Nonce.Length);
            Assert.Equal(2, manager.Hooks.Created);
            Assert.Same(user, manager.GetByPublicAddress("0XABCDEF0123"));
            Assert.Null(manager.GetByPublicAddress("0x99"));
            // Upper-case input still collides with the stored lowercase address.
            Assert.Throws<AddressInUseException>(() => manager.Register("0xABCDEF0123"));

            var nonce = user.LoginData.Nonce;
            manager.UpdateUserNonce(user.Identifier);
            Assert.NotEqual(nonce, user.LoginData.Nonce);
        }

        [Fact]
        public void SignedMessage_IsValidOnlyForTheKeyOfTheAddress()
        {
            var manager = new WalletManager(new InMemoryRepository(), AuthConfiguration.Default);
            var key = EthECKey.GenerateKey();
            var user = manager.Register(key.GetPublicAddress());
            var message = manager.GetSignatureMessage("example.com", "https://example.com", user.LoginData.PublicAddress, user.LoginData.Nonce);
            var signer = new EthereumMessageSigner();

            Assert.True(manager.IsAValidSignedMessageForUserAddress(key.GetPublicAddress(), message, signer.EncodeUTF8AndSign(message, key)));
            // A signature from a freshly generated, unrelated key must fail for the same message
            // and address.
            Assert.False(manager.IsAValidSignedMessageForUserAddress(key.GetPublicAddress(), message, signer.EncodeUTF8AndSign(message, EthECKey.GenerateKey())));
        }
    }
}
