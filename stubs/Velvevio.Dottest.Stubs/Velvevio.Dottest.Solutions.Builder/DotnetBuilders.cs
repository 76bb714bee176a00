// Stand-in for the maker's solution builders: "dotnet Builder" runs `dotnet build`, "MSBuild Builder"
// runs `dotnet msbuild -restore`, and a web site builder; each reports the real exit code, and the errors
// of its output.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Dottest.Framework.InterProcess;
using Velvevio.Dottest.Common.Api;
using Velvevio.Dottest.Common.Api.Console;
using Velvevio.Dottest.Common.Api.Progress;
using Velvevio.Dottest.Solutions.Builder.Api;
using Velvevio.TestNET.Common.Process;

namespace Velvevio.Dottest.Solutions.Builder
{
    internal abstract class DotnetCommandBuilder : ISolutionBuilder
    {
        private static readonly Lazy<string> DotnetVersion = new Lazy<string>(() => Run("--version", null).Output.Trim());

        public abstract string Name { get; }

        protected abstract string Arguments(string target, string configuration, string platform);

        protected virtual bool CanBuild(IProjectBuilderInfo project)
        {
            return !project.IsCppProject && !project.IsCLR2Project && !project.IsWebSite;
        }

        public ISolutionBuilderInfo ArePrerequisitesSatisfied(ISolutionBuilderInfo solution, IConfiguration configuration, IConsole console, IProgress progress)
        {
            return IsAvailable(console) && solution.Location != null && !solution.ContainsCppProjects && !solution.ContainsCLR2Projects ? null : solution;
        }

        public IEnumerable<IProjectBuilderInfo> ArePrerequisitesSatisfied(IEnumerable<IProjectBuilderInfo> projects, IConfiguration configuration, IConsole console, IProgress progress)
        {
            return IsAvailable(console) ? projects.Where(project => !CanBuild(project)).ToList() : projects.ToList();
        }

        public IBuildResult Build(ISolutionBuilderInfo solution, IEnumerable<IProjectBuilderInfo> projects, string configuration, string platform,
            IConfiguration settings, IConsole console, IProgress progress)
        {
            return Build(solution.Location, configuration, platform, settings, console);
        }

        public IEnumerable<IBuildResult> Build(IEnumerable<IProjectBuilderInfo> projects, string configuration, string platform,
            IConfiguration settings, IConsole console, IProgress progress)
        {
            var results = new List<IBuildResult>();
            foreach (var project in projects)
            {
                string projectConfiguration = project.GetPreferredConfiguration(configuration, out _);
                results.Add(Build(project.Location, projectConfiguration, project.GetPreferredPlatform(projectConfiguration, platform, out _), settings, console));
            }
            return results;
        }

        private bool IsAvailable(IConsole console)
        {
            try
            {
                return DotnetVersion.Value.Length > 0;
            }
            catch (Exception e)
            {
                console.WriteLine(Name + " is not available: " + e.Message);
                return false;
            }
        }

        // Output goes to the file named by dottest.build.output_full_path (its folder is made first); lines with ": error " are the errors.
        internal IBuildResult Build(string target, string configuration, string platform, IConfiguration settings, IConsole console)
        {
            console.WriteLine("Building " + target + " (" + configuration + "|" + platform + ") with " + Name);
            var run = Run(Arguments("\"" + target + "\"", configuration, platform), settings.GetString("dottest.build.output_full_path"));
            string[] errors = run.Output.Split('\n').Select(line => line.Trim()).Where(line => line.Contains(": error ")).Distinct().ToArray();
            string message = run.ExitCode == 0 ? "Build of " + target + " succeeded." : "Build of " + target + " failed with exit code " + run.ExitCode + ".";
            return new BuildResult(run.ExitCode == 0, message, errors.Length > 0 ? errors : null, Name, DotnetVersion.Value);
        }

        internal static (int ExitCode, string Output) Run(string arguments, string logPath)
        {
            var output = new StringWriter();
            int exitCode;
            using (var runner = new ProcessSandboxRunner(new ProcessStartInfo("dotnet", arguments) { CreateNoWindow = true }))
            using (var reader = new ProcessOutputAsyncReader(runner))
            using (new ProcessOutputFileWriter(reader, output))
            {
                runner.Start();
                exitCode = runner.WaitForFinish(TimeSpan.FromMilliseconds(int.MaxValue)).ExitCode;
            }
            if (!string.IsNullOrEmpty(logPath))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(logPath)));
                File.AppendAllText(logPath, "dotnet " + arguments + Environment.NewLine + output + Environment.NewLine);
            }
            return (exitCode, output.ToString());
        }

        protected static string Quote(string option, string value)
        {
            return string.IsNullOrEmpty(value) ? string.Empty : " \"" + option + value + "\"";
        }
    }

    internal sealed class BuildResult : IBuildResult
    {
        internal BuildResult(bool finishedProperly, string message, string[] errors, string builderName, string builderVersion)
        {
            BuildFinishedProperly = finishedProperly;
            Message = message;
            Errors = errors;
            BuilderName = builderName;
            BuilderVersion = builderVersion;
        }

        public bool BuildFinishedProperly { get; }
        public string Message { get; }
        public string[] Errors { get; }
        public string BuilderName { get; }
        public string BuilderVersion { get; }
    }

    internal sealed class DotnetBuilder : DotnetCommandBuilder
    {
        public override string Name => "dotnet Builder";

        protected override string Arguments(string target, string configuration, string platform)
        {
            return "build " + target + " -nologo" + Quote("-c:", configuration) + Quote("-p:Platform=", platform);
        }
    }

    internal sealed class MSBuildBuilder : DotnetCommandBuilder
    {
        public override string Name => "MSBuild Builder";

        protected override bool CanBuild(IProjectBuilderInfo project)
        {
            return !project.IsCppProject && !project.IsCLR2Project;
        }

        protected override string Arguments(string target, string configuration, string platform)
        {
            return "msbuild " + target + " -nologo -restore" + Quote("-p:Configuration=", configuration) + Quote("-p:Platform=", platform);
        }
    }

    // Web sites: one with a project file is built with `dotnet build`; one without has nothing to compile.
    internal sealed class WebSiteBuilder : IWebSiteBuilder
    {
        private readonly DotnetBuilder _builder = new DotnetBuilder();

        public string Name => "Web Site Builder";

        public string ArePrerequisitesSatisfied(string webSiteDirectory, IConfiguration configuration, IConsole console, ICancel cancel)
        {
            return Directory.Exists(webSiteDirectory) ? null : webSiteDirectory;
        }

        public IBuildResult Build(string webSiteDirectory, string configuration, string platform, IConfiguration settings, IConsole console, IProgress progress)
        {
            string project = Directory.GetFiles(webSiteDirectory, "*.*proj").FirstOrDefault();
            return project == null
                ? new BuildResult(true, "Web site " + webSiteDirectory + " has no project file: nothing to build.", null, Name, string.Empty)
                : _builder.Build(project, configuration, platform, settings, console);
        }
    }
}
