/*
 * Runs a restore command as a child process and appends its command line and output to a log file
 * in the tool data directory. Subclasses set _timeout, build the ProcessStartInfo and call
 * Execute, which waits up to the timeout and marks the progress done in every case.
 */
using System;
using System.Diagnostics;
using System.IO;
using Dottest.Framework.InterProcess;
using Velvevio.Dottest.Common.Api.Progress;
using Velvevio.Dottest.Common.Primitives.Directories;
using Velvevio.Dottest.Logging;
using Velvevio.Dottest.Tool.App.Resources;
using Velvevio.TestNET.Common.Process;

namespace Velvevio.Dottest.Tool.App.Solutions.Restore {

    internal abstract class AbstractRestoreExecutor {
        /// <summary>
        /// Seconds. It is divided by 60 for the timeout message, so 360 prints as 6 minutes and 90
        /// prints as 1.
        /// </summary>
        protected int _timeout;
        private string _outputPath;

        internal AbstractRestoreExecutor(string outputFileName) {
            _outputPath = GetBuildOutputPath(outputFileName);
        }

        protected void Execute(ProcessStartInfo startInfo, IProgress progress, ILog log) {
            // Opened in append mode, so repeated runs accumulate in one file.
            using (var restoreLog = new StreamWriter(_outputPath, true)) {
                try {
                    restoreLog.WriteLine(string.Format(RestoreMessagesRes.Executing, startInfo.FileName, startInfo.Arguments));
                    using (var processRunner = new ProcessSandboxRunner(startInfo))
                    using (var processOutputReader = new ProcessOutputAsyncReader(processRunner))
                    using (new ProcessOutputFileWriter(processOutputReader, restoreLog)) {
                        processRunner.SetLogger(new ProcessSandboxLog(log));
                        processRunner.Start();
                        // A null exit code means the wait timed out. The process is not stopped
                        // here.
                        var exitCode = processRunner.WaitForFinish(TimeSpan.FromSeconds(_timeout));
                        if (exitCode == null) {
                            log.Info($"Process did not exit within {_timeout / 60} minute(s). It may remain running.");
                        }
                    }
                } catch (System.ComponentModel.Win32Exception) {
                    // Raised when the executable cannot be started, for example when the file is
                    // missing; it is logged and not rethrown.
                    log.Error(startInfo.FileName + " not found or is not executable.");
                } finally {
                    progress.Done();
                }
            }
        }

        private string GetBuildOutputPath(string outputFileName) {
            return Path.Combine(DotTestDirectoriesManagerSingleton.Instance.GetToolDataDirectory("DotTest_Dtp"), outputFileName);
        }
    }
}
