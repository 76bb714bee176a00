// Stand-in for the maker's builder API: what a builder is told about a solution or project, and
// what it answers.
using System.Collections.Generic;
using Velvevio.Dottest.Common.Api;
using Velvevio.Dottest.Common.Api.Console;
using Velvevio.Dottest.Common.Api.Progress;

namespace Velvevio.Dottest.Solutions.Builder.Api
{
    public enum SolutionVersionInfo
    {
        None,
        Vs08,
        Vs10,
        Vs11,
        Vs12,
        Vs14,
        Vs15,
        Vs16,
        Vs17
    }

    public interface IProjectBuilderInfo
    {
        bool IsCLR2Project { get; }
        bool IsCppProject { get; }
        bool IsWebSite { get; }
        string Location { get; }
        string ResourcePath { get; }
        string Name { get; }
        string VsVersionSuffix { get; }
        string ToolsVersion { get; }
        string GetPreferredConfiguration(string preferredConfiguration, out string message);
        string GetPreferredPlatform(string config, string preferredPlatform, out string message);
    }

    public interface ISolutionBuilderInfo
    {
        bool ContainsCLR2Projects { get; }
        bool ContainsCppProjects { get; }
        string Location { get; }
        string Name { get; }
        SolutionVersionInfo Version { get; }
    }

    public interface IBuildResult
    {
        bool BuildFinishedProperly { get; }
        string Message { get; }
        string[] Errors { get; }
        string BuilderName { get; }
        string BuilderVersion { get; }
    }

    public interface IWebSiteBuilder
    {
        string Name { get; }

        // Null when the builder can build the web site, else what it rejects.
        string ArePrerequisitesSatisfied(string webSiteDirectory, IConfiguration configuration, IConsole console, ICancel cancel);

        IBuildResult Build(string webSiteDirectory, string configuration, string platform, IConfiguration settings, IConsole console, IProgress progress);
    }

    public interface ISolutionBuilder
    {
        string Name { get; }

        // Null when the builder can build the solution, else the solution it rejects.
        ISolutionBuilderInfo ArePrerequisitesSatisfied(ISolutionBuilderInfo solution, IConfiguration configuration, IConsole console, IProgress progress);

        // The projects the builder cannot build.
        IEnumerable<IProjectBuilderInfo> ArePrerequisitesSatisfied(IEnumerable<IProjectBuilderInfo> projects, IConfiguration configuration, IConsole console, IProgress progress);

        IBuildResult Build(ISolutionBuilderInfo solution, IEnumerable<IProjectBuilderInfo> projects, string configuration, string platform,
            IConfiguration settings, IConsole console, IProgress progress);

        IEnumerable<IBuildResult> Build(IEnumerable<IProjectBuilderInfo> projects, string configuration, string platform,
            IConfiguration settings, IConsole console, IProgress progress);
    }
}
