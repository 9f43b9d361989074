/*
 * Adds a base message, a signed message and a preferred culture to the address and nonce inherited
 * from BaseWalletCredential.
 */
using System;
using SYSATIX.AUTH.Core.OM;

namespace SYSATIX.AUTH.Core.Model
{
    public class AuthenticationWalletCredential : BaseWalletCredential
    {
        public string BaseMessage { get; set; }
        public string SignedMessage { get; set; }
        public String PreferredCulture { get; set; }
    }
}
