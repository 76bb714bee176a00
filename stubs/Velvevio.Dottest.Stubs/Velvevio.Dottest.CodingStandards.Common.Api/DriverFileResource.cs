// Stand-in for the maker's coding-standards API: a file the analysis driver checks.
namespace Velvevio.Dottest.CodingStandards.Common.Api
{
    public sealed class DriverFileResource
    {
        public DriverFileResource(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }
}
