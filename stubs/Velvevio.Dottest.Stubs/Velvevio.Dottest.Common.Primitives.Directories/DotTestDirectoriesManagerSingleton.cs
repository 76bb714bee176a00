// Stand-in for the maker's tool folders: a data folder per application under the local
// application data (optionally a subfolder per run) and a temp folder per application.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velvevio.Dottest.Foundation;
using Velvevio.Dottest.Logging;

namespace Velvevio.Dottest.Common.Primitives.Directories
{
    public sealed class DotTestDirectoriesManagerSingleton
    {
        private readonly Dictionary<string, string> _subfolders = new Dictionary<string, string>();

        public static DotTestDirectoriesManagerSingleton Instance { get; } = new DotTestDirectoriesManagerSingleton();

        // How many run subfolders of an application are kept.
        public int DeleteThreshold => 10;

        private static string Root => Path.Combine(Net20.Wrappers.System.Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
            BackupLocationProvider.Instance.GetBackupFolder(BackupLocationProvider.LOCALAPPDATA)), "Velvevio", "dotTEST");

        public string GetToolDataDirectory(string application)
        {
            return GetToolDataDirectory(application, false);
        }

        // The application's folder itself when parent is true, else its current run subfolder if one is set.
        public string GetToolDataDirectory(string application, bool parent)
        {
            string path = Path.Combine(Root, application);
            if (!parent && _subfolders.TryGetValue(application, out string subfolder))
            {
                path = Path.Combine(path, subfolder);
            }
            Directory.CreateDirectory(path);
            return path;
        }

        public string GetToolDataSubfolderForApplication(string application, bool parent)
        {
            return GetToolDataDirectory(application, parent);
        }

        // Later data of the application goes into a new subfolder named by the prefix and the time;
        // when reuse is true, the current subfolder stays if there is one.
        public void SetDataSubfolderForApplication(string application, string prefix, bool reuse)
        {
            if (!reuse || !_subfolders.ContainsKey(application))
            {
                _subfolders[application] = prefix + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff");
            }
        }

        public string GetTempToolDirectory(string application)
        {
            string path = Path.Combine(Path.GetTempPath(), "Velvevio", "dotTEST", application);
            Directory.CreateDirectory(path);
            return path;
        }

        // The folders are made when asked for, so a new run needs nothing refreshed.
        public void Reinitialize()
        {
        }

        internal static void DeleteQuietly(string directory)
        {
            try
            {
                Directory.Delete(directory, true);
            }
            catch (Exception e)
            {
                Log.Get(typeof(DotTestDirectoriesManagerSingleton)).Warn("Cannot delete " + directory, e);
            }
        }
    }

    public static class DotTestDirectoriesUtil
    {
        // How many old folders to keep.
        public static int? GetHistory(LogLevel level, int threshold)
        {
            return threshold;
        }

        // Deletes the oldest subfolders of parentDirectory beyond the newest history ones.
        public static void DeleteOldDirectories(string parentDirectory, string application, int? history)
        {
            if (history == null || !Directory.Exists(parentDirectory))
            {
                return;
            }
            foreach (var old in new DirectoryInfo(parentDirectory).GetDirectories()
                         .OrderByDescending(directory => directory.CreationTimeUtc).Skip(history.Value))
            {
                DotTestDirectoriesManagerSingleton.DeleteQuietly(old.FullName);
            }
        }
    }
}
