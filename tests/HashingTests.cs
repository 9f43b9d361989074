/*
 * Pins the hashers' outputs. The unsalted one must give a fixed lowercase hex digest, and both
 * salted ones must repeat for one input yet change when the salt or the key changes.
 */
using SYSATIX.AUTH.Core.BLL.Hashing;
using Xunit;

namespace AuthCore.Tests
{
    public class HashingTests
    {
        [Fact]
        public void Hashes_AreStableForOneInput_AndChangeWithTheSaltOrKey()
        {
            Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", new Sha1Hashing().Hash("abc"));
            Assert.Equal(new Sha1HashingWithSalt("s1").Hash("pwd"), new Sha1HashingWithSalt("s1").Hash("pwd"));
            Assert.NotEqual(new Sha1HashingWithSalt("s1").Hash("pwd"), new Sha1HashingWithSalt("s2").Hash("pwd"));
            Assert.NotEqual(new Sha1Hashing().Hash("pwd"), new Sha1HashingWithSalt("s1").Hash("pwd"));

            var sha512 = new Sha512HashingWithSalt("s1", "k1").Hash("pwd");
            // 128 is a 64-byte digest written as two hex characters per byte.
            Assert.Equal(128, sha512.Length);
            Assert.Equal(sha512, new Sha512HashingWithSalt("s1", "k1").Hash("pwd"));
            Assert.NotEqual(sha512, new Sha512HashingWithSalt("s2", "k1").Hash("pwd"));
            Assert.NotEqual(sha512, new Sha512HashingWithSalt("s1", "k2").Hash("pwd"));
        }
    }
}
