/*
 * Restores NuGet packages by running "nuget restore" through the base Execute and logging to
 * nuget_restore.log. The executable is the configured path if that file exists, otherwise
 * nuget.exe under the folder of the running assembly. Restore builds the arguments, adds the
 * optional packages-directory and MSBuild-path options, and wraps each path with QuoteArgument.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using Velvevio.Dottest.Common.Api.Console;
using Velvevio.Dottest.Common.Api.Progress;
using Velvevio.Dottest.Foundation;
using Velvevio.Dottest.Logging;

namespace Velvevio.Dottest.Tool.App.Solutions.Restore {

    internal sealed class NugetRestoreExecutor : AbstractRestoreExecutor {

        private const string OUTPUT_FILE_NAME = "nuget_restore.log";
        private static readonly ILog _log = Log.Get(typeof(NugetRestoreExecutor));

        private string _nugetPath;

        public NugetRestoreExecutor(string nugetPath, int timeout) : base(OUTPUT_FILE_NAME) {
            _timeout = timeout;
            // The default path is computed first and replaced only when the configured path
            // exists, so an empty or missing path falls back to it.
            _nugetPath = ResolveDefaultNugetPath();
            if (string.IsNullOrEmpty(nugetPath)) {
                _log.Info("Nuget is not specified by settings, using default nuget.");
            } else if (!File.Exists(nugetPath)) {
                _log.Warn("Nuget does not exist in location specified by settings: " + nugetPath + ", using default nuget.");
            } else {
                _log.Info("Using nuget from " + nugetPath);
                _nugetPath = nugetPath;
            }
        }

        private string ResolveDefaultNugetPath() {
            //use pre-packaged nuget if any configured nuget cannot be found
            return System.IO.Path.Combine(
                Directory.GetParent(Assembly.GetExecutingAssembly().Location).FullName,
                "integration\\NuGet\\nuget.exe"
                );
        }

        public void Restore(string path, IConsole console, IProgress progress) {
            this.Restore(path, null, console, progress);
        }

        public void Restore(string path, string packagesDirectory, IConsole console, IProgress progress) {
            // Nuget uses detailed output only when this logger is at trace level or finer.
            string verbosity = _log.Level <= Level.TRACE ? "detailed" : "normal";
            ProcessStartInfo info = new ProcessStartInfo() {
                FileName = _nugetPath,
                Arguments = " restore " + QuoteArgument(path) + " -Verbosity " + verbosity + " -NonInteractive",
                CreateNoWindow = true,
            };
            if (!String.IsNullOrEmpty(packagesDirectory)) {
                // always add custom packages directory if set - it can/should be passed directory in nuget.config,
                // but it's not guaranteed to be set correctly, depending on nuget.config file parsing/priority
                info.Arguments += " -PackagesDirectory " + QuoteArgument(packagesDirectory);
            }
            // nuget cannot handle MSBuild when running outside regular environment, eg cannot set it via VS, so it requires path param
            string msbuildPath = DotTestSettingsContext.Context["dottest.msbuild.regdir"];
            if (!String.IsNullOrEmpty(msbuildPath)) {
                info.Arguments += " -MSBuildPath " + QuoteArgument(msbuildPath);
            }

            Execute(info, progress, _log);
        }

        /// <summary>
        /// Quotes one argument by the Windows command-line parsing rules: backslashes stay literal
        /// unless a quote follows them, in which case they are doubled and the quote is escaped.
        /// Null becomes an empty quoted string.
        /// </summary>
        private static string QuoteArgument(string value) {
            var quoted = new StringBuilder("\"");
            // Backslashes are counted and written only once the next character is known.
            int backslashes = 0;
            foreach (char c in value ?? string.Empty) {
                if (c == '\\') {
                    backslashes++;
                    continue;
                }
                if (c == '"') {
                    // Example: a\"b has one backslash before the quote, so three backslashes and
                    // then the quote are written, giving "a\\\"b".
                    quoted.Append('\\', backslashes * 2 + 1);
                } else {
                    quoted.Append('\\', backslashes);
                }
                quoted.Append(c);
                backslashes = 0;
            }
            // Trailing backslashes are doubled so they don't escape the closing quote, e.g.
            // C:\dir\ becomes "C:\dir\\".
            quoted.Append('\\', backslashes * 2);
            quoted.Append('"');
            return quoted.ToString();
        }
    }
}
