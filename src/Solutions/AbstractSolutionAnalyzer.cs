/*
 * Runs analysis over one or more solutions, one after another. For each solution it resolves the
 * definition and picks a solution configuration and platform, using command-line switches first
 * and configuration keys second. It then narrows the file scope through a chain of local filters
 * and a file-based exchange with the Java process, optionally builds, and hands the rest to the
 * subclass's AnalyzeSolutionDefinition. The command line and configuration live in fields that
 * ReInitialize can replace between runs, while the analyzed-projects dictionary is created once
 * and shared with every similar-projects filter this instance makes. Two helpers translate setup
 * problem types into message type names and severities for subclasses.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Velvevio.Dottest.Common;
using Velvevio.Dottest.Common.Api;
using Velvevio.Dottest.Common.Api.Console;
using Velvevio.Dottest.Common.Api.Progress;
using Velvevio.Dottest.Common.Collections;
using Velvevio.Dottest.Common.Primitives.Directories;
using Velvevio.Dottest.Common.Progress;
using Velvevio.Dottest.Logging;
using Velvevio.Dottest.Solutions;
using Velvevio.Dottest.Solutions.Analyzer.Api.Scope;
using Velvevio.Dottest.Solutions.Analyzer.Api.TestConfig.Rules;
using Velvevio.Dottest.Solutions.Analyzer.Common.Scope;
using Velvevio.Dottest.Solutions.Builder.Api;
using Velvevio.Dottest.Solutions.Impl;
using Velvevio.Dottest.Tool.App.Resources;
using Velvevio.Dottest.Tool.App.Results;
using Velvevio.Dottest.Tool.App.Scope;
using Velvevio.Dottest.Tool.App.SetupProblems;
using Velvevio.Dottest.Tool.Common.Enums;

namespace Velvevio.Dottest.Tool.App.Solutions
{
    /// <summary>
    /// Subclasses supply RunSummary, the per-solution analysis step and disposal; this base owns
    /// configuration selection, build gating and scope computation.
    /// </summary>
    internal abstract class AbstractSolutionAnalyzer : IRootSolutionsAnalyzer, IDisposable
    {
        /// <summary>
        /// Case-insensitive, culture-invariant comparer for matching requested configuration and
        /// platform names, so a request for "release" matches a solution entry named "Release".
        /// </summary>
        private static readonly StringComparer ConfigurationNameComparer = StringComparer.InvariantCultureIgnoreCase;
        private static readonly ILog LOG = Log.Get(typeof(SolutionsAnalyzer));
        /// <summary>
        /// Not readonly because ReInitialize swaps in a new wrapped command line for the next run.
        /// </summary>
        private IToolCommandLineInterface _commandLine;
        private readonly DottestJavaProcess _javaProcess;
        /// <summary>
        /// Replaced by ReInitialize; every key lookup below reads whichever configuration is
        /// current at call time.
        /// </summary>
        private IConfiguration _configuration;
        private readonly IRulesTestConfig _rulesConfig;
        private readonly ILeveledConsole _console;
        /// <summary>
        /// Created empty in the constructor and never cleared in this class, so it outlives single
        /// solutions and ReInitialize calls; it is handed to each SimilarProjectsFilter built in
        /// ComputeSolutionScope.
        /// </summary>
        private readonly IDictionary<string, IProjectInfo> _analyzedProjects;

        internal AbstractSolutionAnalyzer(ToolCommandLineInterface commandLine, DottestJavaProcess javaProcess, IConfiguration configuration, IRulesTestConfig config, ILeveledConsole console, bool isUiControlled)
        {
            // The wrapper is what the rest of the class reads; the reference check is made on it
            // before any field is assigned.
            IToolCommandLineInterface toolCommandLineInterface = ToolCommandLineInterfaceWrapper.Create(commandLine);
            // A null or empty reference list skips registration entirely; otherwise the paths go
            // to a resolver singleton shared by the whole process, not just this analyzer.
            if (toolCommandLineInterface.References != null && toolCommandLineInterface.References.Count > 0)
            {
                ReferenceAssembliesResolver.Instance.AddAdditionalAssembliesPaths(commandLine.References);
            }

            _analyzedProjects = new Dictionary<string, IProjectInfo>();
            _commandLine = toolCommandLineInterface;
            _javaProcess = javaProcess;
            _configuration = configuration;
            _rulesConfig = config;
            _console = console;
            // Fixed for the lifetime of the instance (private setter, not touched by
            // ReInitialize); when true, AnalyzeSolution never starts a build.
            IsUiControlled = isUiControlled;
        }

        /// <summary>
        /// Starts as an empty list; nothing in this class adds to it.
        /// </summary>
        public IList<string> CoverageScopeFiles { get; } = new List<string>();

        /// <summary>
        /// Prepares the same instance for another run: the Java process, rules config, console and
        /// UI flag are kept, the analyzed-projects map is kept, and only configuration, command
        /// line and run summary change.
        /// </summary>
        public virtual void ReInitialize(ToolCommandLineInterface commandLine, IConfiguration configuration)
        {
            _configuration = configuration;
            ProcessCommandlineReferenceSwitch(commandLine);
            // RunSummary is abstract, so the subclass's summary object is what gets reset here.
            RunSummary.ResetValues();
        }

        /// <summary>
        /// Same reference registration as the constructor, followed by replacing the stored command
        /// line with the new wrapper.
        /// </summary>
        private void ProcessCommandlineReferenceSwitch(ToolCommandLineInterface commandLine)
        {
            IToolCommandLineInterface toolCommandLineInterface = ToolCommandLineInterfaceWrapper.Create(commandLine);
            if (toolCommandLineInterface.References != null && toolCommandLineInterface.References.Count > 0)
            {
                ReferenceAssembliesResolver.Instance.AddAdditionalAssembliesPaths(commandLine.References);
            }

            _commandLine = toolCommandLineInterface;
        }

        protected IToolCommandLineInterface CommandLine => _commandLine;
        protected DottestJavaProcess JavaProcess => _javaProcess;
        protected IConfiguration Configuration => _configuration;
        protected IRulesTestConfig RulesConfig => _rulesConfig;
        protected ILeveledConsole Console => _console;
        /// <summary>
        /// Reads the current command line, so the answer can change after ReInitialize.
        /// </summary>
        protected bool IsCqaRun => _commandLine.Cqa;
        protected bool IsUiControlled { get; private set; }
        /// <summary>
        /// Settable by subclasses; this class never reads it.
        /// </summary>
        protected bool IsDisposed { get; set; }

        private IList<string> _supportedProjects = new List<string>
        {
            "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}",
            "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}",
            "{E24C65DC-7377-472b-9ABA-BC803B73C61A}"
        };

        /// <summary>
        /// ReInitialize calls ResetValues on whatever this returns.
        /// </summary>
        public abstract IEngineRunSummary RunSummary { get; }

        /// <summary>
        /// Gives each child one unit of progress; a failure inside AnalyzeSolution is logged and
        /// the loop moves on to the next solution.
        /// </summary>
        public virtual void AnalyzeSolutionsContainer(ISolutionsContainer container, IProgress progress)
        {
            progress.BeginTask(container.Children.Count());
            try
            {
                foreach (var child in container.Children)
                {
                    // The cast sits outside the inner try, so a child that is not an ISolutionInfo
                    // ends the loop with an exception, though the finally still marks progress
                    // done.
                    var solutionInfo = (ISolutionInfo)child;
                    try
                    {
                        AnalyzeSolution(solutionInfo, progress.Sub(1));
                    }
                    catch (Exception ex)
                    {
                        LOG.Error("Failed to analyze solution: " + solutionInfo.SolutionPath, ex);
                    }
                }
            }
            finally
            {
                progress.Done();
            }
        }

        /// <summary>
        /// Progress is split 1 + 5 + 55 = 61 units: resolving, scope computation, then build plus
        /// analysis. When a build runs it takes 5 of the 55, leaving 50 for analysis, so the total
        /// stays 61.
        /// </summary>
        public virtual void AnalyzeSolution(ISolutionInfo solution, IProgress progress)
        {
            // An empty solution path means a set of loose projects, so the generic projects
            // message is used instead of a file name.
            string taskName = !string.IsNullOrEmpty(solution.SolutionPath) ? Messages.SCOPE_LOADING_SOLUTION + Path.GetFileName(solution.SolutionPath) : Messages.SCOPE_LOADING_PROJECTS;
            LOG.Info(taskName);
            progress.BeginTask(taskName, 61);
            try
            {
                // A null definition falls through to the else branch below, which reports the path
                // (or an unknown tag) to the console.
                var definition = solution.ResolveSolution(progress.Sub(1));
                if (definition != null)
                {
                    // The configuration is chosen before scope is computed and may be null;
                    // ComputeSolutionScope still runs with it.
                    var solutionConfiguration = InitializeConfiguration(definition, _console);
                    var scopeComputer = ComputeSolutionScope(definition, solutionConfiguration, progress.Sub(5));
                    // The WebSite schema returns here, before the null check below, with no build
                    // step and no post-build Java analyzers, whatever Resolve produced.
                    if (_commandLine.SchemaId == "WebSite")
                    {
                        AnalyzeSolutionDefinition(definition, scopeComputer, solutionConfiguration, progress.Sub(55));
                        return;
                    }

                    // A null configuration means selection failed and was already reported;
                    // nothing is built or analyzed, and the finally still completes progress.
                    if (solutionConfiguration == null)
                    {
                        LOG.Error("Cannot choose solution configuration for solution: " + solution);
                        LOG.Error("Cannot run analysis on this solution");
                    }
                    else
                    {
                        // Project and Solution are the only schemas that build and analyze past
                        // this point; any other SchemaId ends after scope computation with nothing
                        // further done.
                        if (_commandLine.SchemaId == "Project")
                        {
                            int workWeight = 55;
                            // bool.TryParse accepts "true" or "false" in any letter case; a
                            // missing key or any other text leaves configNobuild false, so the
                            // build stays enabled.
                            if (!bool.TryParse(_configuration.GetString("dottest.build.nobuild"), out bool configNobuild))
                            {
                                configNobuild = false;
                            }

                            // Any one of the NoBuild switch, the nobuild configuration key or UI
                            // control skips the build.
                            if (!_commandLine.NoBuild && !configNobuild && !IsUiControlled)
                            {
                                // Keeps only build results whose BuildFinishedProperly is false.
                                var failedNonBuildableResults = SolutionBuildUtil.BuildProjects(definition, scopeComputer, solutionConfiguration, _configuration, _javaProcess, _console, progress.Sub(5)).Where(result => !result.BuildFinishedProperly);

                                if (failedNonBuildableResults.Any())
                                {
                                    foreach (IBuildResult result in failedNonBuildableResults)
                                    {
                                        // Each failed result gets its own reporter and is sent to
                                        // the Java process as a build-error generic problem
                                        // carrying the build's message.
                                        var reporter = new SetupProblemReporter(_javaProcess);
                                        reporter.ReportGenericProblemError(com.velvevio.dottest.messages.problems.GenericProblemMessage.BuildErrorProblemType, result.Message, null);
                                    }
                                }

                                // Takes back the 5 units given to the build so analysis plus build
                                // still sum to 55.
                                workWeight -= 5;
                            }

                            // Post-build Java analyzers are started after the optional build and
                            // before the subclass analysis, and only outside CQA runs.
                            if (!_commandLine.Cqa)
                            {
                                _javaProcess.RunPostBuildJavaAnalyzersAsync();
                            }

                            AnalyzeSolutionDefinition(definition, scopeComputer, solutionConfiguration, progress.Sub(workWeight));
                        }
                        else if (_commandLine.SchemaId == "Solution")
                        {
                            int workWeight = 55;
                            if (!bool.TryParse(_configuration.GetString("dottest.build.nobuild"), out bool configNobuild))
                            {
                                configNobuild = false;
                            }

                            // Same build gating as the Project branch, but the whole solution is
                            // built at once and no per-result setup problems are reported here.
                            if (!_commandLine.NoBuild && !configNobuild && !IsUiControlled)
                            {
                                SolutionBuildUtil.BuildSolution(definition, scopeComputer, solutionConfiguration, _configuration, _javaProcess, _console, progress.Sub(5));
                                workWeight -= 5;
                            }

                            if (!_commandLine.Cqa)
                            {
                                _javaProcess.RunPostBuildJavaAnalyzersAsync();
                            }

                            AnalyzeSolutionDefinition(definition, scopeComputer, solutionConfiguration, progress.Sub(workWeight));
                        }
                    }
                }
                else
                {
                    // Falls back to the unknown tag so the console message still has something to
                    // show when the solution has no path.
                    string solutionPath = string.IsNullOrEmpty(solution.SolutionPath) ? Messages.UNKNOWN_TAG : solution.SolutionPath;
                    _console.Error(string.Format(Messages.SOLUTION_CANNOT_OPEN, solutionPath), MessageSeverity.Error);
                    LOG.Error("Failed to resolve solution: " + solution);
                    LOG.Error("Cannot run analysis on this solution");
                }
            }
            finally
            {
                progress.Done();
            }
        }

        /// <summary>
        /// Checks that every project in the definition offers the requested project configuration
        /// and, when a platform is given, that this configuration lists the platform. For example,
        /// with "Release" and "x64", a project whose configurations are Debug and Release(AnyCPU)
        /// is listed as incompatible. With no project configuration set, nothing is checked and the
        /// result is true.
        /// </summary>
        bool AreProjectConfigsAllowed(ISolutionDefinition definition, out IEnumerable<IProjectInfo> incompatibleProjects)
        {
            List<IProjectInfo> incompatibleProjectList = new List<IProjectInfo>();
            bool configAndPlatformMathes = true;
            // Command-line switch wins over the configuration key; an empty switch counts as
            // unset.
            string projectConfig = string.IsNullOrEmpty(_commandLine.ProjectConfig) ? _configuration.GetString("dottest.build.project_config") : _commandLine.ProjectConfig;
            string projectPlatform = string.IsNullOrEmpty(_commandLine.TargetPlatform) ? _configuration.GetString("dottest.build.target_platform") : _commandLine.TargetPlatform;
            var isPlatformAvailable = !string.IsNullOrEmpty(projectPlatform);
            if (!string.IsNullOrEmpty(projectConfig))
            {
                foreach (var projectInfo in definition.Projects)
                {
                    // Resolving with DummyProgress means these per-project resolutions report no
                    // progress to the caller.
                    var project = projectInfo.ResolveProject(DummyProgress.Instance);
                    // A project that cannot be resolved counts as incompatible; the project !=
                    // null guards below then skip it, so it is listed only once.
                    if (project == null)
                    {
                        incompatibleProjectList.Add(projectInfo);
                        // The flag is only ever cleared, so the method returns true exactly when
                        // the incompatible list stays empty.
                        if (configAndPlatformMathes)
                        {
                            configAndPlatformMathes = false;
                        }
                    }

                    if (project != null && !project.Configurations.ContainsKey(projectConfig))
                    {
                        incompatibleProjectList.Add(projectInfo);
                        if (configAndPlatformMathes)
                        {
                            configAndPlatformMathes = false;
                        }
                    }
                    else if (isPlatformAvailable && project != null && !project.Configurations[projectConfig].Contains(projectPlatform))
                    {
                        incompatibleProjectList.Add(projectInfo);
                        if (configAndPlatformMathes)
                        {
                            configAndPlatformMathes = false;
                        }
                    }
                }
            }

            incompatibleProjects = incompatibleProjectList;
            return configAndPlatformMathes;
        }

        /// <summary>
        /// Picks the configuration by schema: Project derives it from the requested project
        /// configuration and platform, WebSite asks for empty names, and every other schema
        /// searches the solution's own configurations. Each name comes from the switch when
        /// non-empty, otherwise from the configuration key, and may end up null.
        /// </summary>
        private ISolutionConfigurationDefinition? InitializeConfiguration(ISolutionDefinition definition, ILeveledConsole console)
        {
            string solutionConfig = !string.IsNullOrEmpty(_commandLine.SolutionConfig) ? _commandLine.SolutionConfig : _configuration.GetString("dottest.build.solution_config");
            string platform = !string.IsNullOrEmpty(_commandLine.TargetPlatform) ? _commandLine.TargetPlatform : _configuration.GetString("dottest.build.target_platform");
            string projectConfig = !string.IsNullOrEmpty(_commandLine.ProjectConfig) ? _commandLine.ProjectConfig : _configuration.GetString("dottest.build.project_config");
            LOG.Info("Initializing solution configuration");
            LOG.Info("   Solution configuration name: " + (solutionConfig ?? "<unspecified>"));
            LOG.Info("   Target platform name: " + (platform ?? "<unspecified>"));
            LOG.Info("   Projects configuration name: " + (projectConfig ?? "<unspecified>"));
            // Empty strings count as not set, the same as null.
            bool setProjectConfig = !string.IsNullOrEmpty(projectConfig);
            bool setPlatform = !string.IsNullOrEmpty(platform);
            if (_commandLine.SchemaId == "Project")
            {
                if (setProjectConfig && setPlatform)
                {
                    // Incompatibility only produces warnings and a list of offending project
                    // names; the lookup below still runs with the same names.
                    if (!AreProjectConfigsAllowed(definition, out var incorrectProjects))
                    {
                        LOG.Warn("Demanded configuration\\target platform combination is not compatible with all projects. Cannot choose appropriate solution configuration for solution: " + definition);
                        console.Warn(string.Format(Messages.CONFIGURATION_NOT_EXISTS_IN_PROJECTS, projectConfig + "|" + platform), MessageSeverity.Warning);
                        foreach (var projectInfo in incorrectProjects)
                        {
                            console.Warn(projectInfo.Name, MessageSeverity.Warning);
                        }

                        console.Warn(Messages.CONFIGURATION_DEFAULT_REMOVE_SWITCHES, MessageSeverity.Warning);
                    }
                }
                else
                {
                    // The exclusive-or is true when exactly one of the two values is given, so the
                    // branch can say which one will be chosen during the build.
                    if (setProjectConfig ^ setPlatform)
                    {
                        if (setProjectConfig)
                        {
                            LOG.Warn("Target platform is not provided. It will be selected automatically during build.");
                        }
                        else
                        {
                            LOG.Warn("Project configuration is not provided. It will be selected automatically during build.");
                        }
                    }
                    else
                    {
                        LOG.Warn("Project configuration/target platform has been not found in parameters. It will be selected automatically during build.");
                    }
                }

                // Either name may still be null here when neither switch nor key supplied it; the
                // values are passed on as they are.
                var solutionConfigurationInfo = definition.GetSolutionConfigurationInfo(projectConfig!, platform!);
                return InitializeSolutionConfigurationFromProjects(definition, console, solutionConfigurationInfo);
            }

            if (_commandLine.SchemaId == "WebSite")
            {
                return definition.GetSolutionConfigurationInfo(string.Empty, string.Empty).Resolve();
            }

            // Solution and every schema other than Project and WebSite use the solution-level
            // search.
            return InitializeSolutionConfiguration(definition, console);
        }

        /// <summary>
        /// Copies the solution's configurations and sorts them by configuration name, with Debug
        /// and Release passed as priority values. Ties are broken by platform, with AnyCPU, Any CPU
        /// and x86 as priority values. Both search paths walk this order and take the first match,
        /// so the order decides which entry wins when several qualify.
        /// </summary>
        private ISolutionConfigurationDefinition? InitializeSolutionConfiguration(ISolutionDefinition definition, ILeveledConsole console)
        {
            List<ISolutionConfigurationInfo> list = new List<ISolutionConfigurationInfo>(definition.GetSolutionConfigurationInfos());
            list.Sort((c1, c2) =>
            {
                var res = ComparerUtil.CompareWithPriority(c1.ConfigurationName, c2.ConfigurationName,
                    StringComparer.InvariantCultureIgnoreCase.Compare, "Debug", "Release");
                if (res == 0)
                {
                    return ComparerUtil.CompareWithPriority(c1.PlatformName, c2.PlatformName,
                        StringComparer.InvariantCultureIgnoreCase.Compare, "AnyCPU", "Any CPU", "x86");
                }

                return res;
            });

            LOG.Info("Available solution configurations:");
            foreach (ISolutionConfigurationInfo info in list)
            {
                LOG.Info("   " + info.FullName);
            }

            // Decision table: configuration and platform given leads to an exact search,
            // configuration only leads to guessing the platform, and neither leads to guessing
            // both. Platform without configuration falls through to the error below.
            if (!string.IsNullOrEmpty(_commandLine.SolutionConfig) || !string.IsNullOrEmpty(_configuration.GetString("dottest.build.solution_config")))
            {
                if (!string.IsNullOrEmpty(_commandLine.TargetPlatform) || !string.IsNullOrEmpty(_configuration.GetString("dottest.build.target_platform")))
                {
                    return InitializeExplicitSolutionConfiguration(definition, console, list);
                }

                return InitializeSolutionConfigurationGuessTargetPlatform(definition, console, list);
            }

            if (string.IsNullOrEmpty(_commandLine.TargetPlatform) && string.IsNullOrEmpty(_configuration.GetString("dottest.build.target_platform")))
            {
                return GuessSolutionConfigurationAndTargetPlatform(definition, console, list);
            }

            LOG.Error("Target platform is specified but solution configuration is not. Cannot choose appropriate solution configuration for solution: " + definition);
            console.Error(Messages.CONFIGURATION_SPECIFY, MessageSeverity.Error);
            // A platform alone is rejected: null is returned and AnalyzeSolution stops for this
            // solution.
            return null;
        }

        /// <summary>
        /// Returns the first sorted entry whose configuration name matches case-insensitively, so
        /// the platform is whichever ranks highest for that name. Only that first match is tried:
        /// if it fails to resolve, null is returned without looking at later entries with the same
        /// name.
        /// </summary>
        private ISolutionConfigurationDefinition? InitializeSolutionConfigurationGuessTargetPlatform(ISolutionDefinition definition, ILeveledConsole console, List<ISolutionConfigurationInfo> list)
        {
            string solutionConfig = !string.IsNullOrEmpty(_commandLine.SolutionConfig) ? _commandLine.SolutionConfig : _configuration.GetString("dottest.build.solution_config");
            foreach (ISolutionConfigurationInfo info in list)
            {
                if (ConfigurationNameComparer.Compare(info.ConfigurationName, solutionConfig) == 0)
                {
                    var configurationDefinition = info.Resolve();
                    if (configurationDefinition != null)
                    {
                        LOG.Warn("Resolved unambiguously solution configuration but target platform is uncertain.");
                        console.Warn(string.Format(Messages.CONFIGURATION_DEFAULT_SPECIFY_PLATFORM_SWITCH, info.ConfigurationName, info.PlatformName), MessageSeverity.Warning);
                        return configurationDefinition;
                    }

                    // A solution without a path is one built from loose projects, hence the
                    // separate log wording.
                    if (definition.SolutionPath != null)
                    {
                        LOG.Error("Failed to resolve solution configuration: " + info.FullName + " in solution: " + definition.SolutionPath);
                    }
                    else
                    {
                        LOG.Error("Failed to resolve solution configuration: " + info.FullName + " in a fake solution.");
                    }

                    return null;
                }
            }

            LOG.Error("There is no matching solution configuration: " + solutionConfig + " in solution: " + definition);
            console.Error(string.Format(Messages.CONFIGURATION_NO_MATCH_IN_SOLUTION, solutionConfig, (definition.SolutionPath != null) ? definition.SolutionPath : string.Empty), MessageSeverity.Error);
            // After a miss, every available configuration/platform pair is printed so the user can
            // pick valid switch values.
            NotifyAvailableConfigurations(console, list);
            return null;
        }

        /// <summary>
        /// Accepts the single configuration info derived from the projects only when its names
        /// equal the requested ones, compared case-insensitively. StringComparer treats two nulls
        /// as equal but a null and an empty string as different, so unset values match only null
        /// names on the info.
        /// </summary>
        private ISolutionConfigurationDefinition? InitializeSolutionConfigurationFromProjects(ISolutionDefinition definition, ILeveledConsole console, ISolutionConfigurationInfo info)
        {
            string platform = string.IsNullOrEmpty(_commandLine.TargetPlatform) ? _configuration.GetString("dottest.build.target_platform") : _commandLine.TargetPlatform;
            string projectConfig = !string.IsNullOrEmpty(_commandLine.ProjectConfig) ? _commandLine.ProjectConfig : _configuration.GetString("dottest.build.project_config");
            if (ConfigurationNameComparer.Compare(info.ConfigurationName, projectConfig) == 0 && ConfigurationNameComparer.Compare(info.PlatformName, platform) == 0)
            {
                var configurationDefinition = info.Resolve();
                if (configurationDefinition != null)
                {
                    LOG.Info("Resolved unambiguously solution configuration and target platform: " + info.FullName);
                    // Empty names on a resolved info mean that part was left to automatic
                    // resolution. One of three console notes says whether configuration, platform
                    // or both were chosen that way; when both names are set, no note is printed.
                    if (string.IsNullOrEmpty(info.ConfigurationName))
                    {
                        if (string.IsNullOrEmpty(info.PlatformName))
                        {
                            console.Info(Messages.SOLUTION_CONFIG_PLATFORM_AUTO_RESOLVE, MessageSeverity.Warning);
                        }
                        else
                        {
                            console.Info(string.Format(Messages.SOLUTION_AUTO_RESOLVE, info.PlatformName), MessageSeverity.Warning);
                        }
                    }
                    else if (string.IsNullOrEmpty(info.PlatformName))
                    {
                        console.Info(string.Format(Messages.PLATFORM_AUTO_RESOLVE, info.ConfigurationName), MessageSeverity.Warning);
                    }

                    return configurationDefinition;
                }

                LOG.Error("Cannot resolve solution configuration and target platform: " + info.FullName);
                // Resolution failure is shown on the console at warning level, though the method
                // still returns null and analysis of this solution stops.
                console.Info(Messages.PROJECTS_CANNOT_RESOLVE, MessageSeverity.Warning);
                return null;
            }

            LOG.Error("Cannot find solution configuration and target platform: " + projectConfig + " " + platform);
            console.Error(string.Format(Messages.CONFIGURATION_PLATFORM_NO_MATCH_IN_SOLUTION, projectConfig, platform, definition.SolutionPath), MessageSeverity.Error);
            // Only the one derived info exists on this path, so it is the only entry listed.
            NotifyAvailableConfigurations(console, new List<ISolutionConfigurationInfo> { info });
            return null;
        }

        /// <summary>
        /// Needs both names to match case-insensitively; the first matching entry in sorted order
        /// is the only one tried. If it does not resolve, the method reports, lists all entries and
        /// returns null without trying later duplicates.
        /// </summary>
        private ISolutionConfigurationDefinition? InitializeExplicitSolutionConfiguration(ISolutionDefinition definition, ILeveledConsole console, List<ISolutionConfigurationInfo> list)
        {
            string solutionConfig = (!string.IsNullOrEmpty(_commandLine.SolutionConfig)) ? _commandLine.SolutionConfig : _configuration.GetString("dottest.build.solution_config");
            string platform = string.IsNullOrEmpty(_commandLine.TargetPlatform) ? _configuration.GetString("dottest.build.target_platform") : _commandLine.TargetPlatform;
            foreach (ISolutionConfigurationInfo info in list)
            {
                if (ConfigurationNameComparer.Compare(info.ConfigurationName, solutionConfig) == 0 && ConfigurationNameComparer.Compare(info.PlatformName, platform) == 0)
                {
                    var configurationDefinition = info.Resolve();
                    if (configurationDefinition != null)
                    {
                        LOG.Info("Resolved unambiguously solution configuration and target platform: " + info.FullName);
                        console.Info(string.Format(Messages.USING_SOLUTION_PLATFORM, info.ConfigurationName, info.PlatformName), MessageSeverity.Warning);
                        return configurationDefinition;
                    }

                    LOG.Error("Cannot resolve solution configuration and target platform: " + info.FullName);
                    if (definition.SolutionPath != null)
                    {
                        console.Info(string.Format(Messages.NO_SOLUTION_PLATFORM_IN_SOLUTION, info.ConfigurationName, info.PlatformName, definition.SolutionPath), MessageSeverity.Warning);
                    }
                    else
                    {
                        console.Info(string.Format(Messages.NO_SOLUTION_PLATFORM, info.ConfigurationName, info.PlatformName), MessageSeverity.Warning);
                    }

                    NotifyAvailableConfigurations(console, list);
                    return null;
                }
            }

            LOG.Error("Cannot find solution configuration and target platform: " + solutionConfig + " " + platform);
            console.Error(string.Format(Messages.CONFIGURATION_PLATFORM_NO_MATCH_IN_SOLUTION, solutionConfig, platform, definition.SolutionPath ?? string.Empty), MessageSeverity.Error);
            NotifyAvailableConfigurations(console, list);
            return null;
        }

        /// <summary>
        /// Used when neither configuration nor platform is requested: the head of the sorted list
        /// is taken, and a console warning names the pair so the user can pass it explicitly next
        /// time.
        /// </summary>
        private static ISolutionConfigurationDefinition? GuessSolutionConfigurationAndTargetPlatform(ISolutionDefinition definition, ILeveledConsole console, IEnumerable<ISolutionConfigurationInfo> list)
        {
            LOG.Warn("Solution configuration and target platform is not specified. Matching heuristically first. It is recommended to specify them explicitly. Add -solutionConfig and -targetPlatform to the commandline.");
            var firstConfigInfo = list.FirstOrDefault();
            // A solution with no configurations at all does not fail; a Debug/AnyCPU definition is
            // built by the factory and returned instead of null.
            if (firstConfigInfo == null)
            {
                LOG.Error("Failed to resolve solution configuration in solution: " + (definition.SolutionPath ?? "FakeSolution"));

                return SolutionConfigurationFactory.CreateSolutionConfigurationDefinition("Debug", "AnyCPU");
            }
            else
            {
                ISolutionConfigurationDefinition? firstResolvedConfig = firstConfigInfo.Resolve();
                if (firstResolvedConfig != null)
                {
                    LOG.Warn("Cannot resolve unequivocally solution configuration and target platform for solution: " + definition);
                    console.Warn(string.Format(Messages.CONFIGURATION_DEFAULT_SPECIFY_SWITCHES, firstResolvedConfig.ConfigurationName, firstResolvedConfig.PlatformName), MessageSeverity.Warning);
                    return firstResolvedConfig;
                }

                // A head entry that will not resolve ends selection with null; later entries are
                // not tried.
                LOG.Error("Failed to resolve solution configuration in solution: " + definition.SolutionPath);
                return null;
            }
        }

        /// <summary>
        /// Prints each pair wrapped in quotes, so empty configuration or platform names are visible
        /// as ''.
        /// </summary>
        private static void NotifyAvailableConfigurations(ILeveledConsole console, IEnumerable<ISolutionConfigurationInfo> list)
        {
            console.Info(Messages.AVAILABLE_FOLLOWING_CONFIG_NAMES, MessageSeverity.Warning);
            foreach (var item in list)
            {
                console.WriteLine("   '" + item.ConfigurationName + "' '" + item.PlatformName + "'");
            }
        }

        /// <summary>
        /// Called from AnalyzeSolution with 55 units of progress, or 50 after a build, once
        /// configuration and scope are settled.
        /// </summary>
        protected abstract void AnalyzeSolutionDefinition(ISolutionDefinition solution, ISolutionScopeComputer computer, ISolutionConfigurationDefinition solutionConfiguration, IProgress progress);

        private ISolutionScopeComputer ComputeSolutionScope(ISolutionDefinition solution, ISolutionConfigurationDefinition? solutionConfiguration, IProgress progress)
        {
            LOG.Info("Computing scope for " + (solution.SolutionPath ?? " projects"));
            progress.BeginTask(20);
            try
            {
                SolutionScopeComputer scopeComputer = new SolutionScopeComputer(solution);
                scopeComputer.Initialize(progress.Sub(1));
                scopeComputer.ApplyFilter(new CommandlineResourceFilter(_commandLine), progress);
                scopeComputer.ApplyFilter(new UnsupportedProjectTypesFilter(_javaProcess, _console), progress);
                scopeComputer.ApplyFilter(new UniversalWindowsAppProjectsFilter(_javaProcess, _console), progress);
                scopeComputer.ApplyFilter(new AutoGenFileFilter(_configuration), progress);
                // The factory may yield any number of filters, including none; each is applied in
                // the order returned.
                foreach (var filter in IncludeExcludeResourceFilterFactory.CreateFilters(_configuration))
                {
                    scopeComputer.ApplyFilter(filter, progress);
                }

                scopeComputer.ApplyFilter(new ExtensionsFilter(_configuration), progress);
                scopeComputer.Organize(progress);
                var identicalProjects = _configuration.GetString("dottest.scope.identical_projects");
                // Built even when skipped below; it receives the shared analyzed-projects map so
                // projects from earlier solutions can count as duplicates.
                var duplicatedProjectsFilter = new SimilarProjectsFilter(scopeComputer, _analyzedProjects, _javaProcess, _console);
                // The filter is skipped only when the key parses as true after trimming. A missing
                // key, unparsable text or false all apply it, report possible setup problems and
                // reorganize.
                if (identicalProjects == null || !bool.TryParse(identicalProjects.Trim(), out var toIgnore) || !toIgnore)
                {
                    scopeComputer.ApplyFilter(duplicatedProjectsFilter, progress);
                    duplicatedProjectsFilter.ReportPossibleSetupProblems();
                    scopeComputer.Organize(progress);
                }

                var includedArtifacts = scopeComputer.GetIncludedArtifacts();
                // The configuration may be null here when selection failed; it is passed on
                // unchanged with the null-forgiving operator.
                var computedScopeInfo = ComputeScopeByDottestJava(includedArtifacts, solutionConfiguration!, progress.Sub(15));
                scopeComputer.ApplyFilter(new ScopeArtifactsFilter(computedScopeInfo), progress);
                scopeComputer.Organize(progress);
                return scopeComputer;
            }
            finally
            {
                progress.Done();
            }
        }

        /// <summary>
        /// Static, so numbering continues across every instance in the process. Each
        /// PrepareScopeRequest call takes the current value and then increments it, giving a
        /// distinct file set per request: value 7 yields ScopeRequest_0007.txt.
        /// </summary>
        private static int _scopeRequest = 0;

        /// <summary>
        /// A cancelled progress aborts with an ApplicationException before any files are written.
        /// Otherwise the request files are prepared, sent to the Java process with a timeout, and
        /// the response file is read back. If preparation fails, every artifact is marked in scope
        /// so this step filters nothing.
        /// </summary>
        private IEnumerable<ScopeArtifactsFilter.ScopeInfo> ComputeScopeByDottestJava(IEnumerable<IArtifact> artifacts, ISolutionConfigurationDefinition solutionConfiguration, IProgress progress)
        {
            if (progress.IsCanceled)
            {
                LOG.Info("Analysis cancelled by user!");
                throw new ApplicationException("Analysis cancelled!");
            }

            progress.BeginTask(10);
            var request = PrepareScopeRequest(artifacts, solutionConfiguration, progress);
            try
            {
                if (request != null)
                {
                    DateTime before = System.DateTime.Now;
                    // The wait limit comes from the resolver, based on the request and the
                    // configuration, rather than a fixed value.
                    TimeSpan communicationTimeout = CommunicationTimeoutsResolver.ResolveTimeout(request, _configuration);
                    var response = _javaProcess.SendRequestWaitForResponse<com.velvevio.dottest.messages.scope.ProcessScopeRequestMessage,
                            com.velvevio.dottest.messages.scope.ProcessScopeResponseMessage>(request,
                            communicationTimeout,
                            progress.Sub(8));
                    // A null response is only logged; the response file is still read below, and
                    // if it does not exist, every artifact falls back to in scope.
                    if (response != null)
                    {
                        LOG.Info("Received scope response within: " + (DateTime.Now - before));
                    }
                    else
                    {
                        LOG.Error("Failed to obtain scope process response within: " + communicationTimeout);
                    }

                    return ReadScopeResponseFile(artifacts, request);
                }
                else
                {
                    LOG.Error("Failed to send request to java part for scope computation. Cannot apply filters such as source control, etc..");
                    return artifacts.Select(a => new ScopeArtifactsFilter.ScopeInfo { Artifact = a, IsInScope = true });
                }
            }
            finally
            {
                progress.Done();
            }
        }

        /// <summary>
        /// Maps each record of the response file back onto an artifact. The key is the record's
        /// project path, a slash and its project-relative path, which must equal the artifact's
        /// FullResourcePath: project path "P" and relative path "src/A.cs" give key "P/src/A.cs".
        /// Records with no matching artifact are logged and dropped, and artifacts with no record
        /// get no ScopeInfo at all.
        /// </summary>
        private static IEnumerable<ScopeArtifactsFilter.ScopeInfo> ReadScopeResponseFile(IEnumerable<IArtifact> artifacts, com.velvevio.dottest.messages.scope.ProcessScopeRequestMessage request)
        {
            var result = new List<ScopeArtifactsFilter.ScopeInfo>();
            IDictionary<string, IArtifact> artifactsLookup = new Dictionary<string, IArtifact>();
            foreach (IArtifact artifact in artifacts)
            {
                // The indexer overwrites on a duplicate path, so the last artifact with that path
                // is the one matched.
                artifactsLookup[artifact.FullResourcePath] = artifact;
            }

            var responseFile = request.getResponseFile();
            if (File.Exists(responseFile))
            {
                LOG.Info("Reading scope response from file: " + responseFile);
                var reader = new com.velvevio.dottest.common.io.FileIOProvider(new java.io.File(responseFile)).getReader();
                try
                {
                    // Records are read until read returns null, which marks the end of the file.
                    while (true)
                    {
                        var responseInfo = com.velvevio.dottest.messages.scope.ProjectFileTestableInputInfo.read(reader);
                        if (responseInfo == null)
                        {
                            break;
                        }

                        string filePath = responseInfo.getProjectPath() + "/" + responseInfo.getProjectRelativePath();
                        if (artifactsLookup.TryGetValue(filePath, out var artifact))
                        {
                            LOG.Debug(string.Format("{0} (in scope: {1})", filePath, responseInfo.getIsInScope()));
                            result.Add(new ScopeArtifactsFilter.ScopeInfo { Artifact = artifact, IsInScope = responseInfo.getIsInScope() });
                        }
                        else
                        {
                            LOG.Error("There is no artifact for resource: " + filePath);
                        }
                    }
                }
                finally
                {
                    // Closing in finally releases the file even when a record fails to parse
                    // partway through.
                    reader.close();
                }
            }
            else
            {
                LOG.Error("There is no scope response file: " + responseFile);
                LOG.Error("Cannot apply scope filter from Velvevio Test. All files will get tested.");
                // With no response file, every artifact is marked in scope, so Java-side filtering
                // has no effect for this solution.
                result.AddRange(artifacts.Select(a => new ScopeArtifactsFilter.ScopeInfo() { Artifact = a, IsInScope = true }));
            }

            return result;
        }

        /// <summary>
        /// Writes two files for the Java process under the tool's temp directory. The request file
        /// gets one record per file artifact, carrying its project name, project id, project
        /// directory, project resource path, project-relative path and an in-scope flag of true.
        /// The additional-info file gets one record per library or executable project, carrying its
        /// name, id and resolved output path. The three paths share one number so request, info and
        /// response stay paired.
        /// </summary>
        private static com.velvevio.dottest.messages.scope.ProcessScopeRequestMessage? PrepareScopeRequest(IEnumerable<IArtifact> artifacts, ISolutionConfigurationDefinition solutionConfiguration, ICancel cancel)
        {
            string baseTempDir = DotTestDirectoriesManagerSingleton.Instance.GetTempToolDirectory("DotTest_Dtp");
            string additionalInfoPath = Path.Combine(baseTempDir, "ScopeInfo_" + _scopeRequest.ToString(CultureInfo.InvariantCulture).PadLeft(4, '0') + ".txt");
            string requestPath = Path.Combine(baseTempDir, "ScopeRequest_" + _scopeRequest.ToString(CultureInfo.InvariantCulture).PadLeft(4, '0') + ".txt");
            string responsePath = Path.Combine(baseTempDir, "ScopeResponse_" + _scopeRequest.ToString(CultureInfo.InvariantCulture).PadLeft(4, '0') + ".txt");
            // The counter moves before anything is written, so a request that later fails still
            // uses up its number.
            _scopeRequest++;
            LOG.Info("Scope request goes to: " + requestPath);
            try
            {
                var writer = new com.velvevio.dottest.common.io.FileIOProvider(new java.io.File(requestPath)).getWriter();
                var additionalInfoWriter = new com.velvevio.dottest.common.io.FileIOProvider(new java.io.File(additionalInfoPath)).getWriter();
                try
                {
                    foreach (IArtifact artifact in artifacts)
                    {
                        // The two type tests are independent checks; any other artifact type
                        // writes nothing.
                        if (artifact is IFileDefinition)
                        {
                            var file = (IFileDefinition)artifact;
                            var projectGuid = file.ContainingProject.GetProjectId();
                            var projectPath = file.GetResourcePath(file.ContainingProject);
                            new com.velvevio.dottest.messages.scope.ProjectFileTestableInputInfo(new java.io.File(file.Location), file.ContainingProject.Name, projectGuid, new java.io.File(file.ContainingProject.ProjectDirectory), file.ContainingProject.FullResourcePath, projectPath, true).write(writer);
                        }

                        if (artifact is IProjectDefinition)
                        {
                            var project = (IProjectDefinition)artifact;
                            if (project.OutputType == ProjectOutputType.Library || project.OutputType == ProjectOutputType.Executable)
                            {
                                // The output path is resolved from this project's configuration
                                // within the chosen solution configuration; a null path or id is
                                // written as an empty string.
                                var projectOutputPath = project.ResolveOutputPath(solutionConfiguration.GetProjectConfiguration(project.ProjectInfo)) ?? string.Empty;
                                var projectId = project.GetProjectId() ?? string.Empty;
                                new com.velvevio.dottest.messages.scope.ScopeAdditionalInfo(project.Name ?? string.Empty, projectId, projectOutputPath).write(additionalInfoWriter);
                            }
                        }
                    }
                }
                finally
                {
                    writer.close();
                    additionalInfoWriter.close();
                }

                // The message carries only the three file paths; all the content travels in the
                // files.
                var request = new com.velvevio.dottest.messages.scope.ProcessScopeRequestMessage();
                request.setRequestFile(requestPath);
                request.setResponseFile(responsePath);
                request.setAdditionalInfoFile(additionalInfoPath);
                return request;
            }
            catch (Exception ex)
            {
                LOG.Error("Failed to prepare request for scope. The scope will not be computed, all files will get tested.", ex);
                return null;
            }
        }

        /// <summary>
        /// Maps a setup problem type to the matching generic problem type name; an unlisted value
        /// falls back to the build-error type.
        /// </summary>
        protected string GetGenericProblemMessageType(ToolSetupProblemType toolSetupProblemType)
        {
            switch (toolSetupProblemType)
            {
                case ToolSetupProblemType.BUILD_ERROR:
                    return com.velvevio.dottest.messages.problems.GenericProblemMessage.BuildErrorProblemType;
                case ToolSetupProblemType.CODEREVIEW_ENABLED:
                    return com.velvevio.dottest.messages.problems.GenericProblemMessage.CodeReviewEnabledProblemType;
                case ToolSetupProblemType.EXECUTION_ENABLED:
                    return com.velvevio.dottest.messages.problems.GenericProblemMessage.ExecutionEnabledProblemType;
                case ToolSetupProblemType.FXCOP_ENALBED:
                    return com.velvevio.dottest.messages.problems.GenericProblemMessage.FxCopEnabledProblemType;
                case ToolSetupProblemType.GENERATION_ENABLED:
                    return com.velvevio.dottest.messages.problems.GenericProblemMessage.GenerationEnabledProblemType;
                case ToolSetupProblemType.METRICS_ENABLED:
                    return com.velvevio.dottest.messages.problems.GenericProblemMessage.MetricsEnabledProblemType;
                case ToolSetupProblemType.OLD_CONFIG:
                    return com.velvevio.dottest.messages.problems.GenericProblemMessage.OldConfigurationProblemType;
                case ToolSetupProblemType.OLD_RULES_ON_64_ASSEMBLY:
                    return com.velvevio.dottest.messages.problems.GenericProblemMessage.OldRulesOn64BitAssemblyProblemType;
                case ToolSetupProblemType.PROJECT_ALREADY_TESTED:
                    return com.velvevio.dottest.messages.problems.GenericProblemMessage.ProjectAlreadyTestedProblemType;
                case ToolSetupProblemType.STYLECOP_ENABLED:
                    return com.velvevio.dottest.messages.problems.GenericProblemMessage.StyleCopEnabledProblemType;
                case ToolSetupProblemType.TESTING_UNIT_INIT:
                    return com.velvevio.dottest.messages.problems.GenericProblemMessage.TestingUnitInitializationProblemType;
                case ToolSetupProblemType.DUPCODE_ENABLED:
                    return com.velvevio.dottest.messages.problems.GenericProblemMessage.DupCodeEnabledProblemType;
                default:
                    return com.velvevio.dottest.messages.problems.GenericProblemMessage.BuildErrorProblemType;
            }
        }

        /// <summary>
        /// Nine types map to info, metrics to warning, and old configuration, build error and any
        /// unlisted value to error.
        /// </summary>
        protected int GetGenericProblemMessageSeverity(ToolSetupProblemType toolSetupProblemType)
        {
            switch (toolSetupProblemType)
            {
                case ToolSetupProblemType.DUPCODE_ENABLED:
                case ToolSetupProblemType.CODEREVIEW_ENABLED:
                case ToolSetupProblemType.EXECUTION_ENABLED:
                case ToolSetupProblemType.FXCOP_ENALBED:
                case ToolSetupProblemType.GENERATION_ENABLED:
                case ToolSetupProblemType.STYLECOP_ENABLED:
                case ToolSetupProblemType.TESTING_UNIT_INIT:
                case ToolSetupProblemType.PROJECT_ALREADY_TESTED:
                case ToolSetupProblemType.OLD_RULES_ON_64_ASSEMBLY:
                    return com.velvevio.dottest.messages.problems.GenericProblemMessage.SEVERITY_INFO;
                case ToolSetupProblemType.METRICS_ENABLED:
                    return com.velvevio.dottest.messages.problems.GenericProblemMessage.SEVERITY_WARN;
                case ToolSetupProblemType.OLD_CONFIG:
                    return com.velvevio.dottest.messages.problems.GenericProblemMessage.SEVERITY_ERROR;
                case ToolSetupProblemType.BUILD_ERROR:
                    return com.velvevio.dottest.messages.problems.GenericProblemMessage.SEVERITY_ERROR;
                default:
                    return com.velvevio.dottest.messages.problems.GenericProblemMessage.SEVERITY_ERROR;
            }
        }

        /// <summary>
        /// Subclasses release their own resources here; this class holds nothing it disposes
        /// itself.
        /// </summary>
        protected abstract void Dispose(bool disposing);

        /// <summary>
        /// Delegates wholly to the subclass with disposing set to true.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
    }
}
