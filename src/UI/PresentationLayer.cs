/*
 * Owns the console and progress objects the tool writes its output through, and can also copy
 * console output into a file named on the command line. The constructors only store the file path;
 * Console and RootProgress stay null until Reinitialize is called. Reinitialize may be called
 * repeatedly, and each call closes any output file and builds a fresh console and progress.
 * Disposal is guarded so it runs once, and any later Reinitialize call throws
 * ObjectDisposedException.
 */
using System;
using System.IO;
using Velvevio.Dottest.Common.Api.Console;
using Velvevio.Dottest.Common.Api.Progress;
using Velvevio.Dottest.Common.Console;
using Velvevio.Dottest.Common.Progress;
using Velvevio.Dottest.Tool.App.Exceptions.Critical;

namespace Velvevio.Dottest.Tool.App.UI
{
    internal class PresentationLayer : IDisposable
    {
        private readonly Settings _configuration;
        private bool _isDisposed;

        public PresentationLayer()
            : this(null) { }
        public PresentationLayer(string consoleStdOutFilePath)
        {
            _configuration = new Settings(consoleStdOutFilePath);
        }

        internal ICancellableProgress RootProgress { get; private set; }

        internal ILeveledConsole Console { get; private set; }

        internal void Reinitialize()
        {
            ThrowIfDisposed();
            TearDownConsoleAndProgress();
            InitializeConsoleAndProgress();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~PresentationLayer()
        {
            Dispose(false);
        }

        #region internals

        private void InitializeConsoleAndProgress()
        {
            // don't override externally provided console/progress instances
            if (Console == null) InitializeConsole();
            // Progress is built on the console, so the console must exist first. After teardown
            // both are null, so Reinitialize always replaces them.
            if (RootProgress == null) RootProgress = new ConsoleProgress(Console);
        }

        private void InitializeConsole()
        {
            if (Console != null) return;

            IConsole delegateConsole;
            string consoleOutFilePath = _configuration.ConsoleStdOutFilePath;
            if (string.IsNullOrEmpty(consoleOutFilePath))
            {
                delegateConsole = new AggregatedConsole(
                    new IConsole[]
                    {
                        new LogFileConsole(),
                        new StandardConsole()
                    });
            }
            else
            {
                if (Directory.Exists(consoleOutFilePath))
                {
                    // A directory path cannot be opened as a file, so it is rejected as a bad
                    // command line before anything is created.
                    throw new CorruptedCommandLineArgsException("Invalid command line: the -out parameter should not be a path to a directory.");
                }

                var dir = Path.GetDirectoryName(consoleOutFilePath);
                if(!string.IsNullOrEmpty(dir) || !string.IsNullOrEmpty(dir.Trim()))
                {
                    if (!Directory.Exists(dir))
                        Directory.CreateDirectory(dir);
                }

                // Opens with append set to false, so an existing file is overwritten on each
                // initialization. AutoFlush writes every message through immediately.
                StdOutWriter = new StreamWriter(consoleOutFilePath, false);
                StdOutWriter.AutoFlush = true;
                // The file console comes first in the aggregate, followed by the log file and
                // standard consoles that are also used when no file is given.
                delegateConsole = new AggregatedConsole(
                    new IConsole[]
                    {
                        new StreamConsole(StdOutWriter),
                        new LogFileConsole(),
                        new StandardConsole()
                    });
            }

            Console = new LeveledConsole(delegateConsole);
        }

        private void TearDownConsoleAndProgress()
        {
            if (StdOutWriter != null)
            {
                StdOutWriter.Close();
            }

            Console = null;
            RootProgress = null;
        }

        private void Dispose(bool disposing)
        {
            // The flag is set before any teardown, so a second Dispose does nothing. A call from
            // the finalizer, where disposing is false, only marks the object disposed and leaves
            // the managed writer alone.
            if (_isDisposed) return;

            _isDisposed = true;
            if (disposing)
            {
                if (StdOutWriter != null)
                {
                    TearDownConsoleAndProgress();
                }
            }
        }

        private void ThrowIfDisposed()
        {
            if (_isDisposed) throw new ObjectDisposedException(typeof(PresentationLayer).Name);
        }

        private StreamWriter StdOutWriter { get; set; }
        #endregion

        private class Settings
        {
            internal Settings(string consoleStdOutFilePath = null)
            {
                ConsoleStdOutFilePath = consoleStdOutFilePath;
            }

            internal string ConsoleStdOutFilePath { get; private set; }
        }
    }
}
