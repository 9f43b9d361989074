/*
 * Issues, stores, looks up and revokes refresh tokens as AvailableRefreshToken records in the
 * injected repository. CreateRefreshToken first revokes any token held for the same username and
 * device. It then fills in a device ID if none was given, builds a random token and an expiry from
 * the configured Period, saves the record and returns the token data. Revocation looks records up
 * through the Get queries, collects their Identifiers and deletes by that list. The repository and
 * period are set at construction and shared by every call.
 */
using SYSATIX.AUTH.Core.Model;
using SYSATIX.AUTH.Core.OM;
using DAL.Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SYSATIX.AUTH.Core.BLL
{
    /// <summary>
    /// Manager to manage the Refresh Tokens
    /// </summary>
    public class AvailableRefreshTokenManager
    {
        #region Protected Members

        protected IRepository _repository;
        /// <summary>
        /// Length of each token's life; CreateRefreshToken adds each of its six parts to the
        /// current UTC time.
        /// </summary>
        protected Period _refreshTokenPeriod;

        #endregion

        #region Constructors

        public AvailableRefreshTokenManager(IRepository repository, Period refreshTokenPeriod)
        {
            _repository = repository;
            _refreshTokenPeriod = refreshTokenPeriod;
        }

        #endregion

        #region RefreshTokens

        public RefreshTokenResponse CreateRefreshToken(string username, string loginClass, string deviceID)
        {
            // Runs before the blank check, so it matches records stored with the device ID exactly
            // as passed, and the new token replaces any earlier one for that username and device.
            Revoke(username, deviceID);

            // A null or empty device ID is replaced by a new GUID string, which is returned so the
            // caller can name this device on later calls.
            if (String.IsNullOrEmpty(deviceID))
                deviceID = _generateDeviceId();

            var newRefreshToken = _generateRefreshToken();

            // Units are added from seconds up to years. Example: a period of 1 day and 2 hours
            // from 10:00 UTC gives 12:00 UTC the next day; AddMonths clamps to the month end, so
            // the 31st plus one month in a 30-day month lands on the 30th.
            DateTime expiryTime = DateTime.UtcNow;
            expiryTime = expiryTime.AddSeconds(_refreshTokenPeriod.Seconds);
            expiryTime = expiryTime.AddMinutes(_refreshTokenPeriod.Minutes);
            expiryTime = expiryTime.AddHours(_refreshTokenPeriod.Hours);
            expiryTime = expiryTime.AddDays(_refreshTokenPeriod.Days);
            expiryTime = expiryTime.AddMonths(_refreshTokenPeriod.Months);
            expiryTime = expiryTime.AddYears(_refreshTokenPeriod.Years);

            AvailableRefreshToken refreshToken = new AvailableRefreshToken()
            {
                Username = username,
                LoginClass = loginClass,
                RefreshToken = newRefreshToken,
                DeviceID = deviceID,
                RefreshTokenExpiryTime = expiryTime
            };

            _repository.Save(refreshToken);

            return new RefreshTokenResponse()
            {
                RefreshTokenExpiryTime = expiryTime,
                RefreshToken = newRefreshToken,
                DeviceID = deviceID
            };
        }

        #region Private Methods

        private string _generateRefreshToken()
        {
            // Base64 of the 16 GUID bytes, so always 24 characters ending in two padding signs.
            return Convert.ToBase64String(Guid.NewGuid().ToByteArray());
        }

        private string _generateDeviceId()
        {
            // Standard hyphenated 36-character GUID text.
            return Guid.NewGuid().ToString();
        }

        #endregion

        #region Revoke

        public void Revoke(string username, string deviceID)
        {
            // Materialises the matching identifiers first, so the delete predicate only tests
            // membership in a fixed list; an empty list matches no record.
            List<Guid> tokens = GetByUsernameAndDeviceID(username, deviceID)
                .Select(x => x.Identifier)
                .ToList();

            _repository.Delete<AvailableRefreshToken>(x => tokens.Contains(x.Identifier));
        }

        public void Revoke(string username)
        {
            List<Guid> tokens = GetByUsername(username)
                .Select(x => x.Identifier)
                .ToList();

            _repository.Delete<AvailableRefreshToken>(x => tokens.Contains(x.Identifier));
        }

        public void RevokeAll()
        {
            _repository.DeleteAll<AvailableRefreshToken>();
        }

        #endregion

        #region Get

        public IQueryable<AvailableRefreshToken> GetByUsername(string userName)
        {
            // Returns a deferred query; the name is compared by plain equality, with no trimming
            // or lower-casing done here.
            return _repository.All<AvailableRefreshToken>().Where(x => x.Username == userName);
        }

        public IQueryable<AvailableRefreshToken> GetByUsernameAndDeviceID(string username, string deviceID)
        {
            return GetByUsername(username).Where(x => x.DeviceID == deviceID);
        }

        /// <summary>
        /// Returns a query that may be empty; callers must enumerate it to get the record for a
        /// presented token.
        /// </summary>
        public IQueryable<AvailableRefreshToken> GetByRefreshToken(string refreshToken)
        {
            return _repository.All<AvailableRefreshToken>().Where(x => x.RefreshToken == refreshToken);
        }

        #endregion
        #endregion
    }
}
