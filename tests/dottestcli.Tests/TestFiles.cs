/*
 * Test folders are made under the system temp path in a dottestcli-tests folder, one per call, and
 * are not deleted here. Data resolves paths inside the Data folder next to the test assembly.
 * CopyData copies such a folder, subfolders included, into a new folder through Place.
 */
using System;
using System.IO;

namespace Velvevio.Dottest.Tool.App.Tests
{
    // Temporary folders and the test data shipped beside the tests.
    internal static class TestFiles
    {
        public static string Data(string relativePath)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", relativePath);
        }

        public static string NewFolder()
        {
            // The N format gives 32 hex digits without hyphens; a fresh GUID keeps folders made by
            // tests running at the same time apart.
            string path = Path.Combine(Path.GetTempPath(), "dottestcli-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        // A copy of a test data folder, to work in.
        public static string CopyData(string folder)
        {
            string target = NewFolder();
            foreach (string file in Directory.GetFiles(Data(folder), "*", SearchOption.AllDirectories))
            {
                // A file's relative path is its full path minus the data folder and the following
                // separator, e.g. Data/Sample/ProjA/Calc.cs gives ProjA/Calc.cs.
                Place(file, target, file.Substring(Data(folder).Length + 1));
            }
            return target;
        }

        public static void Place(string source, string folder, string relativePath)
        {
            string target = Path.Combine(folder, relativePath);
            // Missing parent folders are created first, and copying with overwrite true replaces
            // an existing target.
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.Copy(source, target, true);
        }
    }
}
