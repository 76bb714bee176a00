// Stand-in for the maker's directory helpers.
using System.IO;

namespace Velvevio.Dottest.Foundation.IO
{
    public static class DirectoryUtil
    {
        public static void EnsureExists(string path)
        {
            Directory.CreateDirectory(path);
        }
    }
}
