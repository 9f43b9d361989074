/*
 * Response types returned to clients: RefreshTokenResponse carries the token, its expiry and the
 * device ID that CreateRefreshToken fills in, and AuthResponse adds the access token. DeviceID is
 * on the class only, not on its interface.
 */
using System;

namespace SYSATIX.AUTH.Core.Model
{
    public class AuthResponse : RefreshTokenResponse, SYSATIX.AUTH.Core.Infrastructure.IAuthResponse
    {
        #region Properties

        public String Token { get; set; }

        #endregion

        #region Constructors

        public AuthResponse() { }

        #endregion
    }

    public class RefreshTokenResponse : SYSATIX.AUTH.Core.Infrastructure.IRefreshTokenResponse
    {
        #region Properties

        public string RefreshToken { get ; set ; }
        public DateTime? RefreshTokenExpiryTime { get; set; }
        public string DeviceID { get; set; }

        #endregion
    }

}
