/*
 * Lets an entity expose its login data through one typed, settable property.
 */
using DAL.Infrastructure;

namespace SYSATIX.AUTH.Core.Infrastructure
{
    public interface IWithLoginData<T> : ISimpleEntity where T : ILoginData
    {
        T LoginData
        {
            get;
            set;
        }
    }
}
