// Stand-in for the maker's resolution of command-line paths against the working directory.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Velvevio.Dottest.Tool.Common.IO
{
    public static class PathUtil
    {
        public static string Resolve(string path)
        {
            return string.IsNullOrEmpty(path) ? path : Path.GetFullPath(path);
        }

        public static IEnumerable<string> Resolve(IEnumerable<string> paths)
        {
            return paths == null ? Enumerable.Empty<string>() : paths.Select(Resolve);
        }
    }
}
