// Stand-in for java.io.BufferedReader and java.io.PrintWriter: line-by-line text reading and writing.
using System.IO;

namespace java.io
{
    public class BufferedReader
    {
        private readonly TextReader _reader;

        public BufferedReader(TextReader reader)
        {
            _reader = reader;
        }

        // The next line without its line end, or null at the end of the text.
        public string readLine()
        {
            return _reader.ReadLine();
        }

        public void close()
        {
            _reader.Dispose();
        }
    }

    public class PrintWriter
    {
        private readonly TextWriter _writer;

        public PrintWriter(TextWriter writer)
        {
            _writer = writer;
        }

        public void println(string text)
        {
            _writer.WriteLine(text);
        }

        public void close()
        {
            _writer.Dispose();
        }
    }
}
