// Stand-in for the maker's analysis driver results: an exception a checker hit.
namespace Velvevio.Dottest.CodingStandards.Driver.Common.Results
{
    public sealed class CheckerExceptionResult
    {
    }
}
