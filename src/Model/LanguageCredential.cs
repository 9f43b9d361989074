/*
 * A credential that adds a preferred culture to the fields inherited from BaseCredential.
 */
using SYSATIX.AUTH.Core.Infrastructure;
using SYSATIX.AUTH.Core.OM;

namespace SYSATIX.AUTH.Core.Model
{
    public class LanguageCredential : BaseCredential, ILanguageCredential
    {
        public string PreferredCulture { get; set; }
    }
}
