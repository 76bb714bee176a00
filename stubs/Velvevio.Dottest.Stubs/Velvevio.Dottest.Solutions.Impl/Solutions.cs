// Stand-in for the maker's solutions model implementation: reads .sln files (projects, solution
// configurations and platforms, project configuration mappings; solution folders skipped) and
// .csproj/.vbproj files (SDK-style globs less bin/obj and Compile Remove, or Compile items; target
// framework, configurations and platforms, output type and path, GUIDs, auto-generated files).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Velvevio.Dottest.Common.Api.Progress;
using Velvevio.Dottest.Logging;
using Velvevio.Dottest.Tool.Common.Enums;

namespace Velvevio.Dottest.Solutions.Impl
{
    public static class SolutionsFactory
    {
        // One solution for each .sln file.
        public static ISolutionsContainer CreateContainer(IEnumerable<string> solutionPaths)
        {
            return new SolutionsContainer(solutionPaths.Select(path => (IArtifact)new Solution(path, null)).ToList());
        }

        // One fake solution, without a .sln file, holding the given projects (a folder is a web site).
        public static ISolutionsContainer CreateFakeContainer(IEnumerable<string> projectPaths)
        {
            return new SolutionsContainer(new List<IArtifact> { new Solution(null, projectPaths.ToList()) });
        }

        private sealed class SolutionsContainer : ISolutionsContainer
        {
            internal SolutionsContainer(IEnumerable<IArtifact> children)
            {
                Children = children;
            }

            public IEnumerable<IArtifact> Children { get; }
        }
    }

    public static class SolutionConfigurationFactory
    {
        public static ISolutionConfigurationDefinition CreateSolutionConfigurationDefinition(string configurationName, string platformName)
        {
            return new SolutionConfiguration(null, configurationName, platformName);
        }
    }

    internal abstract class Artifact : IArtifact
    {
        public abstract string FullResourcePath { get; }
        public abstract IEnumerable<IArtifact> Children { get; }

        public bool Traverse(Func<IArtifact, bool> visitor, IProgress progress)
        {
            return visitor(this) && Children.All(child => child.Traverse(visitor, progress));
        }

        internal static string Normalize(string path)
        {
            return path.Replace('\\', '/');
        }
    }

    internal sealed class Solution : Artifact, ISolutionInfo, ISolutionDefinition
    {
        private const string SolutionFolderType = "{2150E333-8FDC-42A3-9474-1A3956D46DE8}";
        private static readonly Regex ProjectLine = new Regex("^Project\\(\"(?<type>[^\"]*)\"\\)\\s*=\\s*\"(?<name>[^\"]*)\",\\s*\"(?<path>[^\"]*)\",\\s*\"(?<guid>[^\"]*)\"");
        private static readonly ILog LOG = Log.Get(typeof(Solution));

        private readonly List<string> _projectPaths;
        private readonly List<IProjectInfo> _projects = new List<IProjectInfo>();
        private readonly List<ISolutionConfigurationInfo> _configurations = new List<ISolutionConfigurationInfo>();
        private readonly Dictionary<string, string> _projectMappings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private bool _resolved;
        private bool _valid;

        internal Solution(string solutionPath, List<string> projectPaths)
        {
            SolutionPath = solutionPath == null ? null : Path.GetFullPath(solutionPath);
            _projectPaths = projectPaths;
        }

        public string SolutionPath { get; }
        public string SolutionDirectory => SolutionPath == null ? null : Path.GetDirectoryName(SolutionPath);
        public string Name => SolutionPath == null ? string.Empty : Path.GetFileNameWithoutExtension(SolutionPath);
        public override string FullResourcePath => Name;
        public VisualStudioVersion Version { get; private set; }
        public ISolutionInfo SolutionInfo => this;
        public IEnumerable<IProjectInfo> Projects => _projects;
        public override IEnumerable<IArtifact> Children => _projects;

        public ISolutionDefinition ResolveSolution(IProgress progress)
        {
            if (!_resolved)
            {
                _resolved = true;
                try
                {
                    _valid = SolutionPath == null ? LoadProjects() : Load();
                }
                catch (IOException e)
                {
                    LOG.Error("Cannot read solution " + SolutionPath, e);
                }
            }
            return _valid ? this : null;
        }

        public IEnumerable<IProjectInfo> GetAllProjectInfos(IProgress progress) => _projects;

        public IEnumerable<ISolutionConfigurationInfo> GetSolutionConfigurationInfos() => _configurations;

        public ISolutionConfigurationInfo GetSolutionConfigurationInfo(string configurationName, string platformName)
        {
            return new SolutionConfiguration(this, configurationName, platformName);
        }

        // The project configuration "Config|Platform" the solution maps the project to, or null.
        internal string MappingOf(IProjectInfo project, string solutionConfiguration)
        {
            return project.Guid != null && _projectMappings.TryGetValue(project.Guid.Value.ToString("B") + "." + solutionConfiguration, out string mapped) ? mapped : null;
        }

        private bool LoadProjects()
        {
            _projects.AddRange(_projectPaths.Select(path => Create(Path.GetFullPath(path), null, null, Path.GetFileName(path))));
            return true;
        }

        private bool Load()
        {
            if (!File.Exists(SolutionPath))
            {
                return false;
            }
            string section = null;
            foreach (string raw in File.ReadAllLines(SolutionPath))
            {
                string line = raw.Trim();
                var project = ProjectLine.Match(line);
                if (project.Success && !string.Equals(project.Groups["type"].Value, SolutionFolderType, StringComparison.OrdinalIgnoreCase))
                {
                    string relative = project.Groups["path"].Value;
                    _projects.Add(Create(Path.GetFullPath(Path.Combine(SolutionDirectory, Normalize(relative))), project.Groups["name"].Value,
                        Guid.TryParse(project.Groups["guid"].Value, out Guid guid) ? guid : (Guid?)null, relative));
                }
                else if (line.StartsWith("GlobalSection("))
                {
                    section = line.Substring("GlobalSection(".Length, line.IndexOf(')') - "GlobalSection(".Length);
                }
                else if (line.StartsWith("EndGlobalSection"))
                {
                    section = null;
                }
                else if (line.Contains("="))
                {
                    string key = line.Substring(0, line.IndexOf('=')).Trim();
                    string value = line.Substring(line.IndexOf('=') + 1).Trim();
                    if (section == "SolutionConfigurationPlatforms" && key.Contains("|"))
                    {
                        _configurations.Add(new SolutionConfiguration(this, key.Split('|')[0], key.Split('|')[1]));
                    }
                    else if (section == "ProjectConfigurationPlatforms" && key.EndsWith(".ActiveCfg"))
                    {
                        _projectMappings[key.Substring(0, key.Length - ".ActiveCfg".Length)] = value;
                    }
                    else if (key == "VisualStudioVersion")
                    {
                        Version = VersionOf(value.Split('.')[0]);
                    }
                }
                else if (line.StartsWith("# Visual Studio") && Version == VisualStudioVersion.None)
                {
                    Version = VersionOf(line.Split(' ').Last());
                }
            }
            return true;
        }

        // A folder is a web site; anything else a project file.
        private Project Create(string location, string name, Guid? guid, string relativePath)
        {
            return Directory.Exists(location) ? new WebSite(this, location) : new Project(this, location, name, guid, relativePath);
        }

        private static VisualStudioVersion VersionOf(string number)
        {
            switch (number)
            {
                case "2008": case "9": return VisualStudioVersion.Vs08;
                case "2010": case "10": return VisualStudioVersion.Vs10;
                case "2012": case "11": return VisualStudioVersion.Vs11;
                case "2013": case "12": return VisualStudioVersion.Vs12;
                case "14": return VisualStudioVersion.Vs14;
                case "15": return VisualStudioVersion.Vs15;
                case "16": return VisualStudioVersion.Vs16;
                case "17": return VisualStudioVersion.Vs17;
                default: return VisualStudioVersion.None;
            }
        }
    }

    internal sealed class SolutionConfiguration : ISolutionConfigurationInfo, ISolutionConfigurationDefinition
    {
        private readonly Solution _solution;

        internal SolutionConfiguration(Solution solution, string configurationName, string platformName)
        {
            _solution = solution;
            ConfigurationName = configurationName;
            PlatformName = platformName;
        }

        public string ConfigurationName { get; }
        public string PlatformName { get; }
        public string FullName => ConfigurationName + "|" + PlatformName;

        public ISolutionConfigurationDefinition Resolve() => this;

        // The solution's mapping of the project, else the project's own configuration and platform nearest to this one.
        public IProjectConfiguration GetProjectConfiguration(IProjectInfo project)
        {
            string mapped = _solution?.MappingOf(project, FullName);
            if (mapped != null && mapped.Contains("|"))
            {
                return new ProjectConfiguration(mapped.Split('|')[0], mapped.Split('|')[1]);
            }
            var definition = project.ResolveProject(null);
            if (definition == null)
            {
                return new ProjectConfiguration(ConfigurationName, PlatformName);
            }
            string configuration = definition.GetPreferredConfiguration(ConfigurationName, out _);
            return new ProjectConfiguration(configuration, definition.GetPreferredPlatform(configuration, PlatformName, out _));
        }
    }

    internal sealed class ProjectConfiguration : IProjectConfiguration
    {
        internal ProjectConfiguration(string configurationName, string platformName)
        {
            ConfigurationName = configurationName;
            PlatformName = platformName;
        }

        public string ConfigurationName { get; }
        public string PlatformName { get; }
    }
}
