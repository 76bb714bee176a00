// Stand-in for the maker's process runner: starts a process with its output redirected,
// waits for it with a timeout, stops it, and logs what it does.
using System;
using System.Diagnostics;
using System.Threading;
using Dottest.Framework.InterProcess;

namespace Velvevio.TestNET.Common.Process
{
    public sealed class ProcessResult
    {
        internal ProcessResult(int exitCode)
        {
            ExitCode = exitCode;
        }

        public int ExitCode { get; }
    }

    public sealed class ProcessSandboxRunner : IDisposable
    {
        private readonly ProcessStartInfo _startInfo;
        private System.Diagnostics.Process _process;
        private ProcessSandboxLoggerBase _logger;
        private Timer _performanceTimer;

        public ProcessSandboxRunner(ProcessStartInfo startInfo)
        {
            _startInfo = startInfo;
        }

        // When set, the process's memory and processor time are logged at this interval.
        public TimeSpan? PerformanceLoggingInterval { get; set; }

        // When false, only the program is logged at start, not its arguments.
        public bool LogCommandLineInvocation { get; set; } = true;

        internal event DataReceivedEventHandler OutputDataReceived;
        internal event DataReceivedEventHandler ErrorDataReceived;

        public void SetLogger(ProcessSandboxLoggerBase logger)
        {
            _logger = logger;
        }

        public void Start()
        {
            _startInfo.UseShellExecute = false;
            _startInfo.RedirectStandardOutput = true;
            _startInfo.RedirectStandardError = true;
            _logger?.Log("Starting: " + _startInfo.FileName + (LogCommandLineInvocation ? " " + _startInfo.Arguments : string.Empty));
            _process = new System.Diagnostics.Process { StartInfo = _startInfo };
            _process.OutputDataReceived += (sender, e) => OutputDataReceived?.Invoke(sender, e);
            _process.ErrorDataReceived += (sender, e) => ErrorDataReceived?.Invoke(sender, e);
            _process.Start();
            _process.BeginOutputReadLine();
            _process.BeginErrorReadLine();
            _logger?.Log("Started process " + _process.Id);
            if (PerformanceLoggingInterval.HasValue)
            {
                _performanceTimer = new Timer(_ => LogPerformance(), null, PerformanceLoggingInterval.Value, PerformanceLoggingInterval.Value);
            }
        }

        // The result once the process has ended, or null when it is still running after the timeout.
        public ProcessResult WaitForFinish(TimeSpan timeout)
        {
            if (!_process.WaitForExit((int)Math.Min(timeout.TotalMilliseconds, int.MaxValue)))
            {
                return null;
            }
            _process.WaitForExit();
            _logger?.Log("Process " + _process.Id + " exited with code " + _process.ExitCode);
            return new ProcessResult(_process.ExitCode);
        }

        public void Stop()
        {
            try
            {
                if (!_process.HasExited)
                {
                    _logger?.Log("Killing process " + _process.Id);
                    _process.Kill();
                }
            }
            catch (InvalidOperationException)
            {
            }
        }

        public void Dispose()
        {
            _performanceTimer?.Dispose();
            _process?.Dispose();
        }

        private void LogPerformance()
        {
            try
            {
                _process.Refresh();
                if (!_process.HasExited)
                {
                    _logger?.Log(string.Format("Process {0}: working set {1} MB, processor time {2}",
                        _process.Id, _process.WorkingSet64 / (1024 * 1024), _process.TotalProcessorTime));
                }
            }
            catch (InvalidOperationException)
            {
            }
        }
    }
}
