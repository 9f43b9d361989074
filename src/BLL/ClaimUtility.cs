/*
 * Extension methods read user ID, role, name, culture and wallet address from an identity's
 * claims, and static helpers read a JWT's exp claim to test expiry. Each identity method casts to
 * ClaimsIdentity, which throws InvalidCastException for other identity types.
 */
using DAL.Infrastructure;
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Security.Principal;

namespace SYSATIX.AUTH.Core.BLL
{
    /// <summary>
    /// Utility-class for working with IIdentity and JWT Tokens
    /// </summary>
    public static class ClaimUtility
    {
        #region Int
        #region Public

        public const string WALLET_ADDRESS_CLAIM = "walletAddress";
        public const string CULTURE_CLAIM = "culture";
        public const string EXP_CLAIM = "exp";

        #endregion
        #endregion

        #region Static Features

        public static Guid GetUserID(this IIdentity user)
        {
            // Throws NullReferenceException when the NameIdentifier claim is missing and
            // FormatException when it is not GUID text.
            return new Guid(((ClaimsIdentity)user).FindFirst(ClaimTypes.NameIdentifier).Value);
        }

        public static string GetUserRole(this IIdentity user)
        {
            return ((ClaimsIdentity)user).FindFirst(ClaimTypes.Role).Value;
        }

        public static string GetUserName(this IIdentity user)
        {
            return ((ClaimsIdentity)user).FindFirst(ClaimTypes.Name).Value;
        }

        public static string GetCulture(this IIdentity user)
        {
            // A missing culture claim yields the fixed default it-IT.
            if (((ClaimsIdentity)user).FindFirst(CULTURE_CLAIM) == null)
                return "it-IT";
            return ((ClaimsIdentity)user).FindFirst(CULTURE_CLAIM).Value;
        }

        public static string GetPublicWalletAddress(this IIdentity user)
        {
            // A missing wallet claim yields an empty string rather than null.
            if (((ClaimsIdentity)user).FindFirst(WALLET_ADDRESS_CLAIM) == null)
                return "";
            return ((ClaimsIdentity)user).FindFirst(WALLET_ADDRESS_CLAIM).Value;
        }

        public static long GetTokenExpirationTime(string accessToken)
        {
            // ReadJwtToken only parses; it checks neither signature nor lifetime.
            var authClaims = new JwtSecurityTokenHandler()
                .ReadJwtToken(accessToken)
                .Claims;

            // First throws InvalidOperationException when there is no exp claim.
            var expirationToken = authClaims
                .First(claim => claim.Type.Equals(EXP_CLAIM))
                .Value;

            return long.Parse(expirationToken);
        }

        public static bool CheckTokenIsValid(string token)
        {
            long expirationToken = GetTokenExpirationTime(token);

            DateTime tokenExpDate = DateTimeOffset.FromUnixTimeSeconds(expirationToken).UtcDateTime;

            DateTime actual = DateTime.UtcNow;

            // exp is in Unix seconds; only expiry is tested, and a token still counts as valid at
            // the exact instant of its exp.
            return tokenExpDate >= actual;
        }

        #endregion
    }
}
