// Stand-in for java.io.File and the java.io input streams the converted Java classes take.
using System;
using System.IO;

namespace java.io
{
    /// <summary>
    /// Wraps a path string and .NET streams in Java-named types; close and Dispose both dispose the
    /// inner stream, which Properties reads and writes directly.
    /// </summary>
    [Serializable]
    public class File
    {
        private readonly string _path;

        public File(string path)
        {
            _path = path;
        }

        public string getPath()
        {
            return _path;
        }

        public override string ToString()
        {
            return _path;
        }
    }

    public abstract class InputStream : IDisposable
    {
        protected InputStream(Stream stream)
        {
            Stream = stream;
        }

        internal Stream Stream { get; }

        public void close()
        {
            Stream.Dispose();
        }

        public void Dispose()
        {
            close();
        }
    }

    public abstract class OutputStream : IDisposable
    {
        protected OutputStream(Stream stream)
        {
            Stream = stream;
        }

        internal Stream Stream { get; }

        public void close()
        {
            Stream.Dispose();
        }

        public void Dispose()
        {
            close();
        }
    }

    public class ByteArrayOutputStream : OutputStream
    {
        public ByteArrayOutputStream()
            : base(new MemoryStream())
        {
        }

        public byte[] toByteArray()
        {
            return ((MemoryStream)Stream).ToArray();
        }
    }

    public class ByteArrayInputStream : InputStream
    {
        public ByteArrayInputStream(byte[] bytes)
            : base(new MemoryStream(bytes, false))
        {
        }
    }
}
