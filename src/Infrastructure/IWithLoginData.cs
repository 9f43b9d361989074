using DAL.Infrastructure;

namespace SYSATIX.AUTH.Core.Infrastructure
{
    /// <summary>
    /// Interfaccia fornita dalla libreria, che viene utilizzata per tipizzare i generici utilizzati nelle classi
    /// </summary>
    public interface IWithLoginData : ISimpleEntity
    {
        /// <summary>
        /// Must not be null, because the managers dereference it without checks.
        /// </summary>
        ILoginData LoginData { get; set; }
    }
}
