// Stand-in for the Java part's file access: a UTF-8 reader or writer of one file.
using System.IO;
using System.Text;

namespace com.velvevio.dottest.common.io
{
    public class FileIOProvider
    {
        private readonly java.io.File _file;

        public FileIOProvider(java.io.File file)
        {
            _file = file;
        }

        public java.io.BufferedReader getReader()
        {
            return new java.io.BufferedReader(new StreamReader(_file.getPath(), Encoding.UTF8));
        }

        // Creates the file (and its folder), or empties it.
        public java.io.PrintWriter getWriter()
        {
            string directory = Path.GetDirectoryName(Path.GetFullPath(_file.getPath()));
            if (!string.IsNullOrEmpty(directory))
            {
                Directory.CreateDirectory(directory);
            }
            return new java.io.PrintWriter(new StreamWriter(_file.getPath(), false, new UTF8Encoding(false)));
        }
    }
}
