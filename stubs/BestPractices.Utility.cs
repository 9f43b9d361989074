// Stand-in for the maker's BestPractices.Utility library, which no registry serves: only the members
// that the auth library calls, built on System.Security.Cryptography.
using System;
using System.Security.Cryptography;
using System.Text;

namespace BestPractices.Utility
{
    public static class CodeGenerator
    {
        private const string Digits = "0123456789";
        private const string Letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
        private const string SpecialChars = "#?!@$%^&*-";

        public static string Generate(int length, bool letters = true, bool specialChars = false)
        {
            return Generate(length, length, letters, specialChars, true);
        }

        public static string Generate(int minLength, int maxLength, bool letters, bool specialChars, bool digits)
        {
            var chars = (digits ? Digits : "") + (letters ? Letters : "") + (specialChars ? SpecialChars : "");
            return RandomNumberGenerator.GetString(chars, RandomNumberGenerator.GetInt32(minLength, maxLength + 1));
        }
    }

    public static class HashAndCrypto
    {
        public static string ConvertToSha1(string input)
        {
            return Convert.ToHexStringLower(SHA1.HashData(Encoding.UTF8.GetBytes(input)));
        }

        public static string ConvertToSha1WithSalt(string input, string salt)
        {
            return ConvertToSha1(input + salt);
        }

        public static string Hash512WithSalt(string input, string key, string salt)
        {
            return Convert.ToHexStringLower(HMACSHA512.HashData(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes(input + salt)));
        }
    }
}
