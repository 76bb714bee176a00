// Stand-in for the maker's solutions model implementation: a project read from its .csproj/.vbproj
// file, and its source files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using Velvevio.Dottest.Common.Api.Progress;
using Velvevio.Dottest.Logging;
using Velvevio.Dottest.Tool.Common.Enums;
using Velvevio.Dottest.Tool.Common.IO.Wildcards;
using Velvevio.Dottest.Tool.Common.RuntimeInfo;

namespace Velvevio.Dottest.Solutions.Impl
{
    /// <summary>
    /// Reads a project file lazily: the first member that needs project data runs Load, which
    /// parses the XML once, records whether it succeeded, and logs IO, XML and access errors
    /// instead of throwing. Read keeps unconditional PropertyGroup values as properties and takes
    /// configurations, with their OutputPath, from Configuration|Platform conditions. When there
    /// are none, it falls back to the Configurations and Platforms properties, or to Debug and
    /// Release on AnyCPU. ReadFiles then builds the source list from the SDK default glob and the
    /// Compile items, which SourceFile wraps with its link and generated flag. WebSite replaces
    /// Read by taking every file of a folder.
    /// </summary>
    internal class Project : Artifact, IProjectInfo, IProjectDefinition
    {
        private static readonly ILog LOG = Log.Get(typeof(Project));
        private static readonly Regex ConfigurationCondition = new Regex(@"'\$\(Configuration\)\|\$\(Platform\)'\s*==\s*'(?<configuration>[^|']*)\|(?<platform>[^']*)'");

        private readonly Solution _solution;
        private readonly Dictionary<string, string> _properties = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> _outputPaths = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, ICollection<string>> _configurations = new Dictionary<string, ICollection<string>>(StringComparer.OrdinalIgnoreCase);
        private readonly List<IArtifact> _files = new List<IArtifact>();
        private bool _loaded;
        private bool _valid;
        private bool _isSdkStyle;
        private Guid? _guid;

        internal Project(Solution solution, string location, string name, Guid? guid, string relativePath)
        {
            _solution = solution;
            Location = location;
            Name = string.IsNullOrEmpty(name) ? Path.GetFileNameWithoutExtension(location) : name;
            _guid = guid;
            RelativePath = relativePath;
        }

        public string Name { get; }
        public string Location { get; }
        public string RelativePath { get; }
        public string ProjectDirectory => this is WebSite ? Location : Path.GetDirectoryName(Location);
        public override string FullResourcePath => _solution.FullResourcePath.Length == 0 ? Name : _solution.FullResourcePath + "/" + Name;
        public ISolutionDefinition ContainingSolution => _solution;
        public IProjectInfo ProjectInfo => this;
        public virtual ProjectType Type => ProjectType.Standard;
        public VisualStudioVersion VsVersion => _solution.Version;

        public Guid? Guid
        {
            get
            {
                Load();
                return _guid;
            }
        }

        public override IEnumerable<IArtifact> Children
        {
            get
            {
                Load();
                return _files;
            }
        }

        public IDictionary<string, ICollection<string>> Configurations
        {
            get
            {
                Load();
                return _configurations;
            }
        }

        public ProjectOutputType OutputType =>
            new[] { "Exe", "WinExe", "AppContainerExe" }.Contains(Property("OutputType"), StringComparer.OrdinalIgnoreCase) ? ProjectOutputType.Executable : ProjectOutputType.Library;

        public RuntimeFrameworkInfo RuntimeFrameworkInfo =>
            RuntimeFrameworkInfo.Parse(Property("TargetFramework") ?? Property("TargetFrameworks")?.Split(';')[0] ?? Property("TargetFrameworkVersion"));

        public string ToolsVersion => Property("ToolsVersion") ?? (_isSdkStyle ? "Current" : "4.0");

        public virtual IProjectDefinition ResolveProject(IProgress progress)
        {
            Load();
            return _valid ? this : null;
        }

        public string GetPreferredConfiguration(string preferredConfiguration, out string message)
        {
            string found = Configurations.Keys.FirstOrDefault(c => string.Equals(c, preferredConfiguration, StringComparison.OrdinalIgnoreCase));
            string chosen = found ?? Configurations.Keys.FirstOrDefault(c => c == "Debug") ?? Configurations.Keys.FirstOrDefault() ?? "Debug";
            message = found == null && !string.IsNullOrEmpty(preferredConfiguration)
                ? "Configuration '" + preferredConfiguration + "' does not exist in project " + Name + "; using '" + chosen + "'." : null;
            return chosen;
        }

        public string GetPreferredPlatform(string configuration, string preferredPlatform, out string message)
        {
            var platforms = Configurations.TryGetValue(configuration ?? string.Empty, out var list) ? list : new[] { "AnyCPU" };
            string found = platforms.FirstOrDefault(p => string.Equals(p.Replace(" ", string.Empty), (preferredPlatform ?? string.Empty).Replace(" ", string.Empty), StringComparison.OrdinalIgnoreCase));
            string chosen = found ?? platforms.First();
            message = found == null && !string.IsNullOrEmpty(preferredPlatform)
                ? "Platform '" + preferredPlatform + "' does not exist in project " + Name + "; using '" + chosen + "'." : null;
            return chosen;
        }

        public IEnumerable<Guid> GetProjectTypeGuids()
        {
            return (Property("ProjectTypeGuids") ?? string.Empty).Split(';').Select(g => System.Guid.TryParse(g, out var guid) ? guid : (Guid?)null)
                .Where(g => g.HasValue).Select(g => g.Value).ToList();
        }

        public string GetProjectId()
        {
            return Guid?.ToString("B").ToUpperInvariant();
        }

        // The full path of the assembly the project builds in the given configuration.
        public string ResolveOutputPath(IProjectConfiguration configuration)
        {
            Load();
            string key = configuration.ConfigurationName + "|" + configuration.PlatformName;
            string folder = _outputPaths.TryGetValue(key, out string path) ? path : Property("OutputPath");
            if (folder == null)
            {
                string platform = string.Equals(configuration.PlatformName?.Replace(" ", string.Empty), "AnyCPU", StringComparison.OrdinalIgnoreCase) ? string.Empty : configuration.PlatformName + "/";
                folder = "bin/" + (_isSdkStyle ? platform : string.Empty) + configuration.ConfigurationName + "/";
            }
            if (_isSdkStyle && !string.Equals(Property("AppendTargetFrameworkToOutputPath"), "false", StringComparison.OrdinalIgnoreCase))
            {
                folder = Path.Combine(folder, RuntimeFrameworkInfo is NetFrameworkRuntimeInfo ? Property("TargetFramework") ?? string.Empty : RuntimeFrameworkInfo.Version);
            }
            string extension = OutputType == ProjectOutputType.Executable && RuntimeFrameworkInfo is NetFrameworkRuntimeInfo ? ".exe" : ".dll";
            return Path.GetFullPath(Path.Combine(ProjectDirectory, Normalize(folder), (Property("AssemblyName") ?? Path.GetFileNameWithoutExtension(Location)) + extension));
        }

        protected string Property(string name)
        {
            Load();
            return _properties.TryGetValue(name, out string value) ? value : null;
        }

        protected void Load()
        {
            if (_loaded)
            {
                return;
            }
            _loaded = true;
            try
            {
                _valid = Read();
            }
            catch (Exception e) when (e is IOException || e is XmlException || e is UnauthorizedAccessException)
            {
                LOG.Error("Cannot read project " + Location, e);
            }
        }

        protected virtual bool Read()
        {
            if (!File.Exists(Location))
            {
                return false;
            }
            Read(XDocument.Load(Location).Root);
            return true;
        }

        private void Read(XElement root)
        {
            _isSdkStyle = root.Attribute("Sdk") != null || Elements(root, "Sdk").Any();
            if (root.Attribute("ToolsVersion") != null)
            {
                _properties["ToolsVersion"] = root.Attribute("ToolsVersion").Value;
            }
            // A property group with any condition other than the Configuration|Platform form is
            // skipped whole, where MSBuild evaluates the condition and may apply the group.
            foreach (var group in Elements(root, "PropertyGroup"))
            {
                var condition = ConfigurationCondition.Match((string)group.Attribute("Condition") ?? string.Empty);
                if (condition.Success)
                {
                    AddConfiguration(condition.Groups["configuration"].Value, condition.Groups["platform"].Value);
                    var outputPath = Elements(group, "OutputPath").FirstOrDefault();
                    if (outputPath != null)
                    {
                        _outputPaths[condition.Groups["configuration"].Value + "|" + condition.Groups["platform"].Value] = outputPath.Value.Trim();
                    }
                }
                else if (group.Attribute("Condition") == null)
                {
                    foreach (var property in group.Elements())
                    {
                        // Values are stored as written: $(...) references, imports and SDK props
                        // are not evaluated here, whereas MSBuild expands and imports them.
                        _properties[property.Name.LocalName] = property.Value.Trim();
                    }
                }
            }
            if (_configurations.Count == 0)
            {
                foreach (string configuration in (Property("Configurations") ?? "Debug;Release").Split(';'))
                {
                    foreach (string platform in (Property("Platforms") ?? "AnyCPU").Split(';'))
                    {
                        AddConfiguration(configuration.Trim(), platform.Trim());
                    }
                }
            }
            if (_guid == null && System.Guid.TryParse(Property("ProjectGuid"), out Guid guid))
            {
                _guid = guid;
            }
            ReadFiles(root);
        }

        protected void AddConfiguration(string configuration, string platform)
        {
            if (!_configurations.TryGetValue(configuration, out var platforms))
            {
                _configurations[configuration] = platforms = new List<string>();
            }
            if (!platforms.Contains(platform))
            {
                platforms.Add(platform);
            }
        }

        // SDK-style: every source file of the project's language below its folder, less bin/ and obj/;
        // then the Compile items, Include adding and Remove taking away.
        private void ReadFiles(XElement root)
        {
            string extension = Location.EndsWith(".vbproj", StringComparison.OrdinalIgnoreCase) ? ".vb" : ".cs";
            var files = new Dictionary<string, SourceFile>(StringComparer.OrdinalIgnoreCase);
            if (_isSdkStyle && !string.Equals(Property("EnableDefaultCompileItems"), "false", StringComparison.OrdinalIgnoreCase))
            {
                foreach (string path in Relative(Directory.GetFiles(ProjectDirectory, "*" + extension, SearchOption.AllDirectories))
                             .Where(p => !p.StartsWith("bin/", StringComparison.OrdinalIgnoreCase) && !p.StartsWith("obj/", StringComparison.OrdinalIgnoreCase)))
                {
                    files[path] = new SourceFile(this, path, null, false);
                }
            }
            foreach (var item in Elements(root, "ItemGroup").SelectMany(group => Elements(group, "Compile")))
            {
                string include = (string)item.Attribute("Include");
                string remove = (string)item.Attribute("Remove");
                if (include != null)
                {
                    string link = (string)item.Attribute("Link") ?? Elements(item, "Link").FirstOrDefault()?.Value;
                    bool autogen = string.Equals((string)item.Attribute("AutoGen") ?? Elements(item, "AutoGen").FirstOrDefault()?.Value, "true", StringComparison.OrdinalIgnoreCase);
                    foreach (string path in Expand(include))
                    {
                        files[path] = new SourceFile(this, path, link == null ? null : Normalize(link), autogen);
                    }
                }
                if (remove != null)
                {
                    foreach (string path in Expand(remove))
                    {
                        files.Remove(path);
                    }
                }
            }
            _files.AddRange(files.Values.OrderBy(f => f.Location, StringComparer.Ordinal));
        }

        // The project-relative paths an item names, by name or by wildcards.
        private IEnumerable<string> Expand(string items)
        {
            foreach (string item in items.Split(';').Select(i => Normalize(i.Trim())).Where(i => i.Length > 0))
            {
                if (item.Contains("*") || item.Contains("?"))
                {
                    var pattern = new AntPathPattern(item);
                    foreach (string path in Relative(Directory.GetFiles(ProjectDirectory, "*", SearchOption.AllDirectories)).Where(p => pattern.IsMatch(p)))
                    {
                        yield return path;
                    }
                }
                else
                {
                    yield return Normalize(item);
                }
            }
        }

        protected void AddFiles(IEnumerable<string> relativePaths)
        {
            _files.AddRange(relativePaths.OrderBy(p => p, StringComparer.Ordinal).Select(p => new SourceFile(this, p, null, false)));
        }

        protected IEnumerable<string> Relative(IEnumerable<string> paths)
        {
            return paths.Select(path => Normalize(path.Substring(ProjectDirectory.Length).TrimStart('/', '\\')));
        }

        private static IEnumerable<XElement> Elements(XElement parent, string name)
        {
            return parent.Elements().Where(e => e.Name.LocalName == name);
        }
    }

    // A web site: a folder whose files, less bin/ and obj/, are its sources.
    internal sealed class WebSite : Project, IWebSiteProjectInfo
    {
        internal WebSite(Solution solution, string directory)
            : base(solution, directory.TrimEnd('/', '\\'), null, null, Path.GetFileName(directory.TrimEnd('/', '\\')))
        {
        }

        public override ProjectType Type => ProjectType.Web;

        protected override bool Read()
        {
            if (!Directory.Exists(Location))
            {
                return false;
            }
            AddConfiguration("Debug", "AnyCPU");
            AddFiles(Relative(Directory.GetFiles(Location, "*", SearchOption.AllDirectories))
                .Where(p => !p.StartsWith("bin/", StringComparison.OrdinalIgnoreCase) && !p.StartsWith("obj/", StringComparison.OrdinalIgnoreCase)));
            return true;
        }
    }

    internal sealed class SourceFile : Artifact, IFileDefinition
    {
        private readonly Project _project;
        private readonly string _relativePath;

        internal SourceFile(Project project, string relativePath, string link, bool autogen)
        {
            _project = project;
            _relativePath = relativePath;
            Link = link;
            string name = Path.GetFileName(relativePath);
            IsAutogen = autogen || Regex.IsMatch(name, @"\.(designer|g|g\.i)\.(cs|vb)$", RegexOptions.IgnoreCase);
        }

        public string Location => Path.GetFullPath(Path.Combine(_project.ProjectDirectory, _relativePath));
        public string Link { get; }
        public bool IsAutogen { get; }
        public IProjectDefinition ContainingProject => _project;
        public override string FullResourcePath => _project.FullResourcePath + "/" + GetResourcePath(_project);
        public override IEnumerable<IArtifact> Children => Enumerable.Empty<IArtifact>();

        // The path of the file inside the project: its link, else its path below the project folder.
        public string GetResourcePath(IProjectDefinition project)
        {
            return Link ?? (_relativePath.StartsWith("../") ? Path.GetFileName(_relativePath) : _relativePath);
        }
    }
}
