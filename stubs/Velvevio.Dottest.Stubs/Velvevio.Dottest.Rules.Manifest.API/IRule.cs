// Stand-in for the maker's rule manifest API: a user or team rule handed to the analyzers.
namespace Velvevio.Dottest.Rules.Manifest.API
{
    public interface IRule
    {
    }
}
