// Stand-in for the maker's file system proxies.
using System.IO;

namespace Velvevio.Dottest.Foundation.IO
{
    public interface IFile
    {
        string Path { get; }
        string NameWithExtension { get; }
        bool IsExisting { get; }
        IDirectory GetParentDirectory();
        void Delete();
        void Copy(IFile target, bool overwrite);
        void Copy(string targetPath, bool overwrite);
    }

    public interface IDirectory
    {
        string Path { get; }
        bool IsExisting { get; }
        void Create();
    }

    public static class FileSystemFactory
    {
        public static IFile CreateFileProxy(string path) => new FileProxy(path);

        public static IDirectory CreateDirectoryProxy(string path) => new DirectoryProxy(path);

        private sealed class FileProxy : IFile
        {
            internal FileProxy(string path)
            {
                Path = System.IO.Path.GetFullPath(path);
            }

            public string Path { get; }
            public string NameWithExtension => System.IO.Path.GetFileName(Path);
            public bool IsExisting => File.Exists(Path);
            public IDirectory GetParentDirectory() => new DirectoryProxy(System.IO.Path.GetDirectoryName(Path));
            public void Delete() => File.Delete(Path);
            public void Copy(IFile target, bool overwrite) => Copy(target.Path, overwrite);

            public void Copy(string targetPath, bool overwrite)
            {
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(targetPath)));
                File.Copy(Path, targetPath, overwrite);
            }

            public override string ToString() => Path;
        }

        private sealed class DirectoryProxy : IDirectory
        {
            internal DirectoryProxy(string path)
            {
                Path = System.IO.Path.GetFullPath(path);
            }

            public string Path { get; }
            public bool IsExisting => Directory.Exists(Path);
            public void Create() => Directory.CreateDirectory(Path);
            public override string ToString() => Path;
        }
    }
}
