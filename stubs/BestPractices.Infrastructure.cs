// Stand-in for the maker's BestPractices.Infrastructure library, which no registry serves: only the
// member that the auth library uses.
namespace BestPractices.Infrastructure
{
    public interface IWithPreferredCulture
    {
        string PreferredCulture { get; set; }
    }
}
