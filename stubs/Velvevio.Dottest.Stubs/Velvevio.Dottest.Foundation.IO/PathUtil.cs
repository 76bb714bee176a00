// Stand-in for the maker's path normalization.
using System.IO;

namespace Velvevio.Dottest.Foundation.IO
{
    public static class PathUtil
    {
        public static string Normalize(string path)
        {
            return string.IsNullOrEmpty(path) ? path : Path.GetFullPath(path.Trim().Trim('"'));
        }
    }
}
