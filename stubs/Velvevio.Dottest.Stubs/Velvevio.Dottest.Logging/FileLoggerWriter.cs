// Stand-in for the maker's log file writer: appends each log entry to one text file.
using System;
using System.IO;

namespace Velvevio.Dottest.Logging
{
    public sealed class FileLoggerWriter
    {
        private readonly object _lock = new object();
        private readonly string _path;

        public FileLoggerWriter(string path)
        {
            _path = path;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
        }

        internal void Write(LogLevel level, string logger, string message, Exception exception)
        {
            string entry = string.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1,-5} [{2}] {3}{4}", DateTime.Now, level, logger, message,
                exception == null ? string.Empty : Environment.NewLine + exception);
            lock (_lock)
            {
                using (var writer = new StreamWriter(new FileStream(_path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite)))
                {
                    writer.WriteLine(entry);
                }
            }
        }
    }
}
