// Stand-in for the maker's wrapper of System.Environment: a special folder, or the given
// backup folder where the machine has none.
namespace Velvevio.Dottest.Net20.Wrappers.System
{
    public static class Environment
    {
        public static string GetFolderPath(global::System.Environment.SpecialFolder folder, string backupFolder)
        {
            string path = global::System.Environment.GetFolderPath(folder);
            return string.IsNullOrEmpty(path) ? backupFolder : path;
        }
    }
}
