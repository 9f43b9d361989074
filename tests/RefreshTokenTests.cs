/*
 * Checks the refresh token manager over an in-memory repository. Expiry is creation time plus the
 * Period, and one token is kept per username and device. A missing device gets a generated ID, and
 * revoking can target one device, one user or everything.
 */
using System;
using System.Linq;
using DAL.Infrastructure;
using SYSATIX.AUTH.Core.BLL;
using SYSATIX.AUTH.Core.OM;
using Xunit;

namespace AuthCore.Tests
{
    public class RefreshTokenTests
    {
        [Fact]
        public void CreateRefreshToken_ExpiresAfterThePeriod_ReplacesTheSameDevice_AndMakesADeviceId()
        {
            var manager = new AvailableRefreshTokenManager(new InMemoryRepository(), new Period() { Days = 1, Hours = 2 });
            // Taken before the tokens are made and paired with a bound taken after them, so the
            // expiry must be the creation time plus one day and two hours.
            var before = DateTime.UtcNow.AddDays(1).AddHours(2);

            var first = manager.CreateRefreshToken("bob", "User", "phone");
            // Same user and same device: the second token replaces the first, which then no longer
            // resolves.
            var second = manager.CreateRefreshToken("bob", "User", "phone");
            var generated = manager.CreateRefreshToken("bob", "User", null);

            Assert.InRange(second.RefreshTokenExpiryTime.Value, before, DateTime.UtcNow.AddDays(1).AddHours(2));
            Assert.Equal(second.RefreshToken, manager.GetByUsernameAndDeviceID("bob", "phone").Single().RefreshToken);
            Assert.Empty(manager.GetByRefreshToken(first.RefreshToken));
            Assert.True(Guid.TryParse(generated.DeviceID, out _));
            Assert.Equal(generated.DeviceID, manager.GetByRefreshToken(generated.RefreshToken).Single().DeviceID);
            // The replacing phone token and the one with a generated device leave two tokens for
            // the user.
            Assert.Equal(2, manager.GetByUsername("bob").Count());
        }

        [Fact]
        public void Revoke_RemovesOnlyTheTokensAsked()
        {
            var manager = new AvailableRefreshTokenManager(new InMemoryRepository(), new Period() { Minutes = 5 });
            manager.CreateRefreshToken("bob", "User", "phone");
            manager.CreateRefreshToken("bob", "User", "laptop");
            manager.CreateRefreshToken("ann", "User", "phone");

            // Naming a device limits revoking to that token. The username alone removes all of
            // that user's tokens, and RevokeAll clears every user's.
            manager.Revoke("bob", "phone");
            Assert.Equal("laptop", manager.GetByUsername("bob").Single().DeviceID);
            Assert.Single(manager.GetByUsername("ann"));

            manager.Revoke("bob");
            Assert.Empty(manager.GetByUsername("bob"));
            Assert.Single(manager.GetByUsername("ann"));

            manager.RevokeAll();
            Assert.Empty(manager.GetByUsername("ann"));
        }
    }
}
