/*
 * Three IHashingObject implementations that delegate to BestPractices.Utility.HashAndCrypto,
 * differing in algorithm and in whether a salt or key is mixed in. Each keeps its settings from
 * construction, so the same input gives the same hash on every call.
 */
using SYSATIX.AUTH.Core.Infrastructure;

namespace SYSATIX.AUTH.Core.BLL.Hashing
{
    public class Sha512HashingWithSalt : IHashingObject
    {
        private string salt;
        private string key;

        public Sha512HashingWithSalt(string salt, string key)
        {
            this.salt = salt;
            this.key = key;
        }
        public string Hash(string input)
        {
            // The library receives the key before the salt, the reverse of the constructor's
            // order.
            return BestPractices.Utility.HashAndCrypto.Hash512WithSalt(input, key, salt);
        }
    }

    public class Sha1HashingWithSalt : IHashingObject
    {
        private string salt;

        public Sha1HashingWithSalt(string salt)
        {
            this.salt = salt;
        }
        public string Hash(string input)
        {
            return BestPractices.Utility.HashAndCrypto.ConvertToSha1WithSalt(input, salt);
        }
    }

    public class Sha1Hashing : IHashingObject
    {
        public string Hash(string input)
        {
            return BestPractices.Utility.HashAndCrypto.ConvertToSha1(input);
        }
    }
}
