/*
 * Adds a settable preferred culture name to the base credential.
 */
namespace SYSATIX.AUTH.Core.Infrastructure
{
    public interface ILanguageCredential : IBaseCredential
    {
        string PreferredCulture { get; set; }
    }
}
