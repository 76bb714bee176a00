// Stand-in for the maker's solutions model: solutions, projects and files as artifacts with
// resource paths ("Solution/Project/Folder/File.cs"), and the configurations to build them in.
using System;
using System.Collections.Generic;
using Velvevio.Dottest.Common.Api.Progress;
using Velvevio.Dottest.Tool.Common.Enums;
using Velvevio.Dottest.Tool.Common.RuntimeInfo;

namespace Velvevio.Dottest.Solutions
{
    public enum ProjectType
    {
        Standard,
        Web
    }

    public enum ProjectOutputType
    {
        Library,
        Executable
    }

    public interface IArtifact
    {
        string FullResourcePath { get; }
        IEnumerable<IArtifact> Children { get; }

        // Visits this artifact and its descendants while the visitor returns true.
        bool Traverse(Func<IArtifact, bool> visitor, IProgress progress);
    }

    public interface ISolutionsContainer
    {
        IEnumerable<IArtifact> Children { get; }
    }

    public interface ISolutionInfo : IArtifact
    {
        string SolutionPath { get; }
        ISolutionDefinition ResolveSolution(IProgress progress);
    }

    public interface ISolutionDefinition : IArtifact
    {
        string SolutionPath { get; }
        string SolutionDirectory { get; }
        string Name { get; }
        VisualStudioVersion Version { get; }
        ISolutionInfo SolutionInfo { get; }
        IEnumerable<IProjectInfo> Projects { get; }
        IEnumerable<IProjectInfo> GetAllProjectInfos(IProgress progress);
        IEnumerable<ISolutionConfigurationInfo> GetSolutionConfigurationInfos();
        ISolutionConfigurationInfo GetSolutionConfigurationInfo(string configurationName, string platformName);
    }

    public interface IProjectInfo : IArtifact
    {
        string Name { get; }
        string Location { get; }
        string RelativePath { get; }
        Guid? Guid { get; }
        ProjectType Type { get; }
        ISolutionDefinition ContainingSolution { get; }
        IProjectDefinition ResolveProject(IProgress progress);
    }

    public interface IWebSiteProjectInfo : IProjectInfo
    {
    }

    public interface IProjectDefinition : IArtifact
    {
        string Name { get; }
        string Location { get; }
        string ProjectDirectory { get; }
        IProjectInfo ProjectInfo { get; }
        ProjectOutputType OutputType { get; }
        RuntimeFrameworkInfo RuntimeFrameworkInfo { get; }
        VisualStudioVersion VsVersion { get; }
        string ToolsVersion { get; }

        // Configuration name to the platforms it is declared for.
        IDictionary<string, ICollection<string>> Configurations { get; }

        string GetPreferredConfiguration(string preferredConfiguration, out string message);
        string GetPreferredPlatform(string configuration, string preferredPlatform, out string message);
        IEnumerable<Guid> GetProjectTypeGuids();
        string GetProjectId();
        string ResolveOutputPath(IProjectConfiguration configuration);
    }

    public interface IProjectChild : IArtifact
    {
        string Location { get; }
        IProjectDefinition ContainingProject { get; }
        string GetResourcePath(IProjectDefinition project);
    }

    public interface IFileDefinition : IProjectChild
    {
        string Link { get; }
        bool IsAutogen { get; }
    }

    public interface IProjectConfiguration
    {
        string ConfigurationName { get; }
        string PlatformName { get; }
    }

    public interface ISolutionConfigurationInfo
    {
        string ConfigurationName { get; }
        string PlatformName { get; }
        string FullName { get; }
        ISolutionConfigurationDefinition Resolve();
    }

    public interface ISolutionConfigurationDefinition
    {
        string ConfigurationName { get; }
        string PlatformName { get; }
        IProjectConfiguration GetProjectConfiguration(IProjectInfo project);
    }
}
