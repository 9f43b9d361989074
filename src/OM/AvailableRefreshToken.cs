/*
 * Persisted refresh-token record; the Identifier inherited from BaseEntity is the key that
 * revocation deletes by.
 */
using DAL.Infrastructure;
using System;

namespace SYSATIX.AUTH.Core.OM
{
    public class AvailableRefreshToken : BaseEntity
    {
        #region Properties

        public String Username { get; set; }
        public String LoginClass { get; set; }
        public String RefreshToken { get; set; }
        public string DeviceID { get; set; }
        /// <summary>
        /// Set in UTC by CreateRefreshToken from the configured Period.
        /// </summary>
        public DateTime RefreshTokenExpiryTime { get; set; }

        #endregion

        #region Constructors

        public AvailableRefreshToken() { }

        #endregion
    }
}
