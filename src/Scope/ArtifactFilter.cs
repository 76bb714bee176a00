/*
 * Decides which solution artifacts enter the analysis scope. Each class implements
 * ISolutionScopeFilter, whose Accept returns true to keep an artifact and false to drop it. Most
 * filters check only one kind of artifact, file definitions or project infos, and accept other
 * kinds unchanged. Settings come from IConfiguration or the command line at construction, and
 * several filters report setup problems through SetupProblemReporter or messages sent to
 * DottestJavaProcess. SimilarProjectsFilter keeps state across calls in a guid-keyed dictionary
 * shared with its caller, and its ReportPossibleSetupProblems reports only projects rejected by
 * earlier Accept calls, so it belongs after filtering.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using com.velvevio.dottest.messages.problems;
using Velvevio.Dottest.Common.Api;
using Velvevio.Dottest.Common.Api.Console;
using Velvevio.Dottest.Common.Progress;
using Velvevio.Dottest.Logging;
using Velvevio.Dottest.Solutions;
using Velvevio.Dottest.Solutions.Analyzer.Api.Scope;
using Velvevio.Dottest.Tool.Common.IO;
using Velvevio.Dottest.Tool.Common.IO.Wildcards;
using Velvevio.Dottest.Tool.App.Resources;
using Velvevio.Dottest.Tool.App.SetupProblems;

namespace Velvevio.Dottest.Tool.App.Scope {
    /// <summary>
    /// Keeps only files whose extension appears in the configured list.
    /// </summary>
    internal class ExtensionsFilter : ISolutionScopeFilter {

        private IConfiguration _configuration;
        /// <summary>
        /// Extensions with a leading dot, such as ".cs", read once at construction, so an existing
        /// filter does not see later configuration changes.
        /// </summary>
        private ICollection<string> _supportedExtensions;

        internal ExtensionsFilter(IConfiguration configuration) {
            _configuration = configuration;
            _supportedExtensions = GetSupportedFileTypes();
        }

        private ICollection<string> GetSupportedFileTypes() {
            // The setting is a semicolon-separated list, and each entry is trimmed, so ".cs; .vb"
            // yields ".cs" and ".vb".
            return _configuration.GetString("dottest.scope.include.filetypes", ".cs;.vb;.asax;.aspx;.ashx;.ascx;.svc;.xaml;.tt;.master;.xaml;.xml;.config;.resx;.dll").Split(';').Select(ext => ext.Trim()).ToArray();
        }

        public bool Accept(IArtifact artifact) {
            // Only file definitions whose path is non-empty and has an extension are checked.
            // Projects, other artifacts and files such as "Makefile" fall through to acceptance.
            if (artifact is IFileDefinition && !string.IsNullOrEmpty(artifact.FullResourcePath) && Path.HasExtension(artifact.FullResourcePath)) {
                string ext = Path.GetExtension(artifact.FullResourcePath);
                // Path.GetExtension includes the dot, which matches the list format. The
                // comparison ignores case, so "Form.CS" passes with ".cs".
                return _supportedExtensions.Contains(ext, StringComparer.OrdinalIgnoreCase);
            }

            return true;
        }

        
    }

    internal class AutoGenFileFilter : ISolutionScopeFilter {
        private static readonly ILog LOG = Log.Get(typeof(AutoGenFileFilter));
        private bool active;
        public AutoGenFileFilter(IConfiguration configuration) {
            active = configuration.GetBool("dottest.scope.exclude_autogen", false);
            if (!active)
            {
                LOG.Info("Auto-generated file filter is off.");
            }
        }
        public bool Accept(IArtifact artifact) {
            if (!active) {
                return true;
            }
            // Each rejected file is logged at info level, so a large generated tree produces one
            // log line per file.
            if (artifact is IFileDefinition fileDefinition && fileDefinition.IsAutogen) {
                LOG.Info("Auto-generated file filtered out: "+fileDefinition.FullResourcePath);
                return false;
            } else {
                return true;
            }
        }
    }

    /// <summary>
    /// Filters by projects/%project% option.
    /// 
    /// Rejects all projects which don't match the option.
    /// Non-projects are accepted.
    /// </summary>
    internal class ProjectFilter : ISolutionScopeFilter {
        /// <summary>
        /// Built from the command-line project patterns; an empty list means no restriction.
        /// </summary>
        private readonly List<AntPathPattern> _includeProjects = new List<AntPathPattern>();

        internal ProjectFilter(IToolCommandLineInterface commandLine) {
            _includeProjects.AddRange(commandLine.Projects.Select(p => new AntPathPattern(p)));
        }

        public bool Accept(IArtifact artifact) {
            // With no patterns, every project passes. Otherwise a project is kept as soon as one
            // pattern matches its Location and is rejected if none do.
            if (_includeProjects.Any()) {
                if (artifact is IProjectInfo proj) {
                    string projectLocation = proj.Location;
                    foreach (var pattern in _includeProjects) {
                        if (pattern.Match(projectLocation).Success) {
                            return true;
                        }
                    }
                    return false;
                }
            }
            return true;
        }

    }

    /// <summary>
    /// Rejects projects of types other than csproj and vbproj, reporting them as not supported
    /// </summary>
    internal class UnsupportedProjectTypesFilter : ISolutionScopeFilter
    {
        private readonly DottestJavaProcess _javaProcess;
        private readonly ILeveledConsole _console;

        internal UnsupportedProjectTypesFilter(DottestJavaProcess javaProcess, ILeveledConsole console)
        {
            _javaProcess = javaProcess;
            _console = console;
        }

        public bool Accept(IArtifact artifact)
        {
            if (artifact is IProjectInfo proj)
            {

                // Rejects relative paths that end in "proj" but are not csproj or vbproj, e.g.
                // "Lib/Lib.fsproj". Empty paths and paths with other endings are accepted.
                string relativeLoc = proj.RelativePath;
                if (!string.IsNullOrEmpty(relativeLoc) && relativeLoc.EndsWith("proj") && (!relativeLoc.EndsWith("csproj")) && (!relativeLoc.EndsWith("vbproj")))
                {
                        // A new reporter is created for each rejected project, and the warning
                        // carries the project name as its only detail.
                        var reporter = new SetupProblemReporter(_javaProcess);
                        reporter.ReportGenericProblemWarn(GenericProblemMessage.ProjectNotSupportedProblemType, Messages.NOT_SUPPORTED_PROJECTS, new string[] { proj.Name });
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Reports UniversalWindowsApp projects as not supported; the projects are still accepted.
    /// </summary>
    internal class UniversalWindowsAppProjectsFilter : ISolutionScopeFilter {
        private static readonly String MESSAGE = Messages.WINDOWS_UNIVERSAL_APPS_NOT_SUPPORTED;
        private static readonly ILog LOG = Log.Get(typeof(UniversalWindowsAppProjectsFilter));
        /// <summary>
        /// Project-type GUID searched for in each resolved project's list of type GUIDs.
        /// </summary>
        readonly Guid WindowsUniversalAppsGuid = new Guid("A5A43C5B-DE2A-4C0C-9213-0A381AF9435A");
        private readonly DottestJavaProcess _javaProcess;
        private readonly ILeveledConsole _console;

        internal UniversalWindowsAppProjectsFilter(DottestJavaProcess javaProcess, ILeveledConsole console) {
            _javaProcess = javaProcess;
            _console = console;
        }

        public bool Accept(IArtifact artifact) {
            if (artifact is IProjectInfo) {
                IProjectInfo info = (IProjectInfo)artifact;
                // The project definition is resolved with a no-op progress only to read its type
                // GUIDs. A null result skips the check.
                IProjectDefinition proj = info.ResolveProject(DummyProgress.Instance);
                if (proj != null && proj.GetProjectTypeGuids().Contains(WindowsUniversalAppsGuid)) {
                    LOG.Warn("UWP project "+info.Name+" is not supported.");
                    _console.Warn(string.Format(MESSAGE, info.Name), MessageSeverity.WARN);
                    UniversalWindowsAppProjectMessage problem = new UniversalWindowsAppProjectMessage();
                    problem.setProject(info.Name);
                    // The message is sent asynchronously and not awaited, so Accept returns
                    // without waiting for a reply.
                    _javaProcess.SendRequestAsync<UniversalWindowsAppProjectMessage>(problem);
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Filters projects that have already been added to the solution scope, identified by guid
    /// </summary>
    internal sealed class SimilarProjectsFilter : ISolutionScopeFilter {
        /// <summary>
        /// Shared with the caller and keyed by the guid string. It holds the first accepted project
        /// for each guid and is written to here, so its contents outlive this filter.
        /// </summary>
        private readonly IDictionary<string, IProjectInfo> _analyzedProjects;
        /// <summary>
        /// Duplicates rejected by this instance, one per guid. A later duplicate overwrites an
        /// earlier one under the same key.
        /// </summary>
        private readonly IDictionary<string, IProjectInfo> _filteredProjects;
        private readonly ILeveledConsole _console;
        private readonly DottestJavaProcess _javaProcess;
        private readonly ISolutionScopeComputer _computer;

        private static readonly ILog LOG = Log.Get(typeof(SimilarProjectsFilter));

        internal SimilarProjectsFilter(ISolutionScopeComputer computer, IDictionary<String, IProjectInfo> analyzedProjects, DottestJavaProcess javaProcess, ILeveledConsole console) {
            _analyzedProjects = analyzedProjects;
            _filteredProjects = new Dictionary<string, IProjectInfo>();
            _console = console;
            _javaProcess = javaProcess;

            _computer = computer;
        }

        public bool Accept(IArtifact artifact) {
            // Non-projects are accepted, and projects go through the guid check.
            return !(artifact is IProjectInfo) || CheckIfProjectShouldBeAnalyzed((IProjectInfo)artifact);
        }

        private bool CheckIfProjectShouldBeAnalyzed(IProjectInfo info) {
            LOG.Debug("Checking project " + info.Location);
            if (info.Guid != null) {
                // Projects that the scope computer already excludes are rejected before
                // registration, so they never claim a guid that a later included project with the
                // same guid could use.
                if (!_computer.IsIncluded(info)) {
                    LOG.Debug("Project " + info.Name + " is already excluded.");
                    return false;
                }

                string guid = info.Guid.ToString();
                // Example: two projects share guid G. The first is added to _analyzedProjects and
                // accepted; the second is recorded in _filteredProjects and rejected.
                if (_analyzedProjects.ContainsKey(guid)) {
                    LOG.Debug("Project with same guid " + guid + " has already been analyzed. Excluding project "+info.Name);
                    _filteredProjects[guid] = info;
                    return false;
                } else {
                    LOG.Debug("Project with guid " + guid + " or similar has not been analyzed yet, including " + info.Name + " into scope.");
                    _analyzedProjects.Add(guid, info);
                }
            } else {
                // A project without a guid can't be compared with others, so it is accepted.
                LOG.Warn("Project " + info.Name + " has no guid, including it into scope.");
            }

            return true;
        }

        internal void ReportPossibleSetupProblems() {
            foreach (var filtproj in _filteredProjects) {
                String guid = filtproj.Key;
                IProjectInfo currentProject = filtproj.Value;
                // The key exists here because a duplicate is recorded only when its guid is
                // already in _analyzedProjects.
                IProjectInfo alreadyAnalyztedProject = _analyzedProjects[guid];

                string currentProjectLocation;
                // Uses Location when the containing solution has no directory, otherwise the full
                // resource path; the same choice is made for both projects.
                if (currentProject.ContainingSolution.SolutionDirectory == null) {
                    currentProjectLocation = currentProject.Location;
                } else {
                    currentProjectLocation = currentProject.FullResourcePath;
                }

                string alreadyAnalyztedProjectLocation;
                if (alreadyAnalyztedProject.ContainingSolution.SolutionDirectory == null) {
                    alreadyAnalyztedProjectLocation = alreadyAnalyztedProject.Location;
                } else {
                    alreadyAnalyztedProjectLocation = alreadyAnalyztedProject.FullResourcePath;
                }

                String msg = String.Format(Messages.ANALYSIS_SKIPPED_PROJECTID_CLASH, currentProjectLocation, alreadyAnalyztedProjectLocation);

                var reporter = new SetupProblemReporter(_javaProcess);
                reporter.ReportGenericProblemInfo(GenericProblemMessage.ProjectAlreadyTestedProblemType, msg);
            }
        }
    }
}
