/*
 * One-way string transform applied to passwords before storing or comparing them.
 */
namespace SYSATIX.AUTH.Core.Infrastructure
{
    public interface IHashingObject
    {
        string Hash(string input);
    }
}
