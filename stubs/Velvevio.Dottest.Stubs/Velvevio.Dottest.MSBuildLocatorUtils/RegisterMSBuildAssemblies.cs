// Stand-in for the maker's MSBuild locator: the MSBuild folder given by dottest.msbuild.regdir, else
// the newest SDK that `dotnet --list-sdks` names, kept in the settings context as dottest.msbuild.regdir.
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Velvevio.Dottest.Foundation;
using Velvevio.Dottest.Logging;

namespace Velvevio.Dottest.MSBuildLocatorUtils
{
    public static class RegisterMSBuildAssemblies
    {
        private static readonly ILog LOG = Log.Get(typeof(RegisterMSBuildAssemblies));

        public static void RegisterMSBuild(string visualStudioVersion, string msbuildDirectory, IDictionary<string, string> customDevenvPaths)
        {
            string directory = !string.IsNullOrEmpty(msbuildDirectory) ? msbuildDirectory : FindNewestSdk();
            if (directory != null)
            {
                LOG.Info("MSBuild: " + directory);
                DotTestSettingsContext.Context.AddSetting("dottest.msbuild.regdir", directory, true);
            }
        }

        // A line of `dotnet --list-sdks` reads "10.0.401 [/usr/share/dotnet/sdk]".
        private static string FindNewestSdk()
        {
            try
            {
                var start = new ProcessStartInfo("dotnet", "--list-sdks") { RedirectStandardOutput = true, UseShellExecute = false, CreateNoWindow = true };
                using (var process = Process.Start(start))
                {
                    string last = process.StandardOutput.ReadToEnd().Split('\n').Select(l => l.Trim()).LastOrDefault(l => l.EndsWith("]"));
                    process.WaitForExit();
                    return last == null ? null : Path.Combine(last.Substring(last.IndexOf('[') + 1).TrimEnd(']'), last.Substring(0, last.IndexOf(' ')));
                }
            }
            catch (Win32Exception e)
            {
                LOG.Warn("dotnet is not available: " + e.Message);
                return null;
            }
        }
    }
}
