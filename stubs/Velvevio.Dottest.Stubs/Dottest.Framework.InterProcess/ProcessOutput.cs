// Stand-in for the maker's inter-process helpers: the runner's logger base, and the pump of a
// process's standard output and error into files or a writer.
using System;
using System.Diagnostics;
using System.IO;
using Velvevio.TestNET.Common.Process;

namespace Dottest.Framework.InterProcess
{
    public abstract class ProcessSandboxLoggerBase
    {
        public abstract void Log(string message);
    }

    // Hands on the lines the process writes, until disposed.
    public sealed class ProcessOutputAsyncReader : IDisposable
    {
        private readonly ProcessSandboxRunner _runner;

        public ProcessOutputAsyncReader(ProcessSandboxRunner runner)
        {
            _runner = runner;
            _runner.OutputDataReceived += OnOutput;
            _runner.ErrorDataReceived += OnError;
        }

        internal event Action<string> OutputLine;
        internal event Action<string> ErrorLine;

        public void Dispose()
        {
            _runner.OutputDataReceived -= OnOutput;
            _runner.ErrorDataReceived -= OnError;
        }

        private void OnOutput(object sender, DataReceivedEventArgs e)
        {
            if (e.Data != null)
            {
                OutputLine?.Invoke(e.Data);
            }
        }

        private void OnError(object sender, DataReceivedEventArgs e)
        {
            if (e.Data != null)
            {
                ErrorLine?.Invoke(e.Data);
            }
        }
    }

    public sealed class ProcessOutputFileWriter : IDisposable
    {
        private readonly object _lock = new object();
        private readonly ProcessOutputAsyncReader _reader;
        private readonly TextWriter _output;
        private readonly TextWriter _error;
        private readonly bool _ownsWriters;
        private bool _disposed;

        public ProcessOutputFileWriter(ProcessOutputAsyncReader reader, string stdoutPath, string stderrPath, bool append)
            : this(reader, Open(stdoutPath, append), Open(stderrPath, append), true)
        {
        }

        // Both streams go into the given writer, which stays open.
        public ProcessOutputFileWriter(ProcessOutputAsyncReader reader, TextWriter writer)
            : this(reader, writer, writer, false)
        {
        }

        private ProcessOutputFileWriter(ProcessOutputAsyncReader reader, TextWriter output, TextWriter error, bool ownsWriters)
        {
            _reader = reader;
            _output = output;
            _error = error;
            _ownsWriters = ownsWriters;
            _reader.OutputLine += WriteOutput;
            _reader.ErrorLine += WriteError;
        }

        // Shared, so that other processes may write the same files.
        private static TextWriter Open(string path, bool append)
        {
            return new StreamWriter(new FileStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, FileShare.ReadWrite));
        }

        public void Dispose()
        {
            _reader.OutputLine -= WriteOutput;
            _reader.ErrorLine -= WriteError;
            lock (_lock)
            {
                _disposed = true;
                _output.Flush();
                _error.Flush();
                if (_ownsWriters)
                {
                    _output.Dispose();
                    _error.Dispose();
                }
            }
        }

        private void WriteOutput(string line)
        {
            lock (_lock)
            {
                if (!_disposed)
                {
                    _output.WriteLine(line);
                }
            }
        }

        private void WriteError(string line)
        {
            lock (_lock)
            {
                if (!_disposed)
                {
                    _error.WriteLine(line);
                }
            }
        }
    }
}
