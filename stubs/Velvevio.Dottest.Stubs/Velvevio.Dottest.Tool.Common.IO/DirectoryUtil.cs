// Stand-in for the maker's temporary directory helper.
using System;
using System.IO;

namespace Velvevio.Dottest.Tool.Common.IO
{
    public static class DirectoryUtil
    {
        // A new empty directory under the system temp folder.
        public static string PrepareTempDirectory()
        {
            string path = Path.Combine(Path.GetTempPath(), "dottest_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
