// Stand-in for the maker's fallback folders, used where a special folder is not set on the machine.
using System;
using System.IO;

namespace Velvevio.Dottest.Foundation
{
    public sealed class BackupLocationProvider
    {
        public const string LOCALAPPDATA = "LocalAppData";
        public const string PERSONAL = "Personal";
        public const string MYDOCUMENTS = "MyDocuments";

        public static BackupLocationProvider Instance { get; } = new BackupLocationProvider();

        public string GetBackupFolder(string folderKind)
        {
            return Path.Combine(Path.GetTempPath(), "Velvevio", folderKind);
        }
    }
}
