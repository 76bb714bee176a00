/*
 * Coordinates NuGet restores for a whole solution or a list of projects, using one
 * NugetRestoreExecutor configured from settings. RestoreProjects restores each project in turn
 * into a "packages" folder next to the project's own folder and creates that folder if needed. It
 * reports progress both by count and as a periodic percentage message. If the folder cannot be
 * found or created, a warning setup problem is sent through the shared reporter, and the restore
 * still runs without a packages directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.velvevio.dottest.messages.problems;
using Velvevio.Dottest.Common.Api;
using Velvevio.Dottest.Common.Api.Console;
using Velvevio.Dottest.Common.Api.Progress;
using Velvevio.Dottest.Foundation.IO;
using Velvevio.Dottest.Logging;
using Velvevio.Dottest.Solutions.Builder.Api;
using Velvevio.Dottest.Tool.App.Resources;
using Velvevio.Dottest.Tool.App.SetupProblems;

namespace Velvevio.Dottest.Tool.App.Solutions.Restore {

    internal sealed class RestoreExecutor {
        private static readonly ILog _log = Log.Get(typeof(RestoreExecutor));

        private NugetRestoreExecutor _nugetExecutor;
        private SetupProblemReporter _reporter;

        public RestoreExecutor(IConfiguration configuration, SetupProblemReporter reporter) {
            _reporter = reporter;
            var nugetPath = configuration.GetString("dottest.nuget.path");
            // Timeout in seconds, 360 when the setting is unset.
            var restoreTimeout = configuration.GetInt("dottest.package.restore_timeout", 360);
            _nugetExecutor = new NugetRestoreExecutor(nugetPath, restoreTimeout);
        }

        public void RestoreSolution(string slnPath, IConsole console, IProgress progress) {
            progress.BeginTask(RestoreMessagesRes.Message);
            _nugetExecutor.Restore(slnPath, console, progress);
            progress.Done();
        }

        public void RestoreProjects(IEnumerable<IProjectBuilderInfo> projects, IConsole console, IProgress progress) {
            var projectsFromSln = projects.ToArray();
            // One progress unit per project; each project's nuget run also gets its own
            // sub-progress.
            progress.BeginTask(projectsFromSln.Length);
            try {
                int counter = 1;
                foreach (var project in projectsFromSln) {
                    bool isLast = counter == projectsFromSln.Length;
                    // Computed before the project's restore starts. With 3 projects the messages
                    // read 34%, 67% and 100%.
                    int percentage = CalculatePercentage(projectsFromSln.Length, counter, isLast);
                    progress.TimeNotification(TimeSpan.FromSeconds(5), RestoreMessagesRes.Message + ": " + percentage.ToString() + "%", isLast);
                    _nugetExecutor.Restore(project.Location, GetPackagesPath(project.Location), console, progress.Sub());
                    progress.Increment(1);
                    counter++;
                }
            } finally {
                progress.Done();
            }
        }

        private static int CalculatePercentage(int max, int current, bool last) {
            // Integer division plus one, capped at 99 so that 100 appears only for the last
            // project. Max 4, current 3 gives 76; max 100, current 99 gives 100, which is capped
            // to 99.
            var percentage = 100 * current / max + 1;
            percentage = percentage > 99 ? 99 : percentage;
            percentage = last ? 100 : percentage;
            return percentage;
        }

        private string GetPackagesPath(string projectLocation) {
            string packagesPath = string.Empty;
            // A project location that isn't an existing file leaves the path empty, which leads to
            // the warning below.
            if (File.Exists(projectLocation)) {
                // Example: C:\src\App\App.csproj gives C:\src\packages, the folder one level above
                // the project's directory.
                packagesPath = Path.Combine(Directory.GetParent(projectLocation).Parent.FullName, "packages");
                if (Directory.Exists(packagesPath)) {
                    return packagesPath;
                }
                // Each listed failure clears the path instead of throwing, so one project with an
                // unusable folder does not stop the loop.
                try {
                    DirectoryUtil.EnsureExists(packagesPath);
                } catch (UnauthorizedAccessException ex) {
                    HandlePackagedDirCreationException(ex, ref packagesPath);
                } catch (ArgumentException ex) {
                    HandlePackagedDirCreationException(ex, ref packagesPath);
                } catch (PathTooLongException ex) {
                    HandlePackagedDirCreationException(ex, ref packagesPath);
                } catch (DirectoryNotFoundException ex) {
                    HandlePackagedDirCreationException(ex, ref packagesPath);
                } catch (NotSupportedException ex) {
                    HandlePackagedDirCreationException(ex, ref packagesPath);
                } catch (IOException ex) {
                    HandlePackagedDirCreationException(ex, ref packagesPath);
                }
            }
            if (String.IsNullOrEmpty(packagesPath)) {
                _reporter.ReportGenericProblemWarn(GenericProblemMessage.BuildErrorProblemType, RestoreMessagesRes.CouldNotRestoreSetupProblemMessage);
            }
            return packagesPath;
        }

        /// <summary>
        /// Logs the error and clears the caller's path through the ref parameter.
        /// </summary>
        private void HandlePackagedDirCreationException(Exception ex, ref string packagesDir) {
            _log.Error("Error on creating packages directory for NuGet: ", ex);
            packagesDir = string.Empty;
        }
    }
}
