/*
 * Checks the ClaimsIdentity extension readers and the JWT expiry helpers. The first test reads
 * each claim back and shows the fallbacks on an empty identity. The second writes unsigned tokens
 * with the framework handler, then checks the expiry read from a token and the validity verdict.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using SYSATIX.AUTH.Core.BLL;
using Xunit;

namespace AuthCore.Tests
{
    public class ClaimUtilityTests
    {
        [Fact]
        public void Claims_AreReadFromTheIdentity_WithDefaultsForCultureAndWallet()
        {
            var id = Guid.NewGuid();
            var identity = new ClaimsIdentity(new[]
            {
                new Claim(ClaimTypes.NameIdentifier, id.ToString()),
                new Claim(ClaimTypes.Role, "admin"),
                new Claim(ClaimTypes.Name, "bob"),
                new Claim(ClaimUtility.CULTURE_CLAIM, "en-US"),
                new Claim(ClaimUtility.WALLET_ADDRESS_CLAIM, "0xabc")
            });

            Assert.Equal(id, identity.GetUserID());
            Assert.Equal("admin", identity.GetUserRole());
            Assert.Equal("bob", identity.GetUserName());
            Assert.Equal("en-US", identity.GetCulture());
            Assert.Equal("0xabc", identity.GetPublicWalletAddress());
            // An identity with no claims falls back to the "it-IT" culture and to an empty wallet
            // address rather than null.
            Assert.Equal("it-IT", new ClaimsIdentity().GetCulture());
            Assert.Equal("", new ClaimsIdentity().GetPublicWalletAddress());
        }

        [Fact]
        public void TokenExpiry_IsReadFromTheJwt_AndOnlyAnUnexpiredTokenIsValid()
        {
            var handler = new JwtSecurityTokenHandler();
            var expiry = DateTime.UtcNow.AddHours(1);
            var valid = handler.WriteToken(new JwtSecurityToken(notBefore: DateTime.UtcNow, expires: expiry));
            // Both bounds of the expired token lie in the past, so the token stays well formed
            // (not-before earlier than expiry) and fails only because it has expired.
            var expired = handler.WriteToken(new JwtSecurityToken(notBefore: DateTime.UtcNow.AddHours(-2), expires: DateTime.UtcNow.AddHours(-1)));

            // The exp claim holds whole Unix seconds, so the expected value drops the fraction;
            // expiry is UTC, so the offset is zero.
            Assert.Equal(new DateTimeOffset(expiry).ToUnixTimeSeconds(), ClaimUtility.GetTokenExpirationTime(valid));
            Assert.True(ClaimUtility.CheckTokenIsValid(valid));
            Assert.False(ClaimUtility.CheckTokenIsValid(expired));
        }
    }
}
