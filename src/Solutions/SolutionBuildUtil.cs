/*
 * Builds the C# projects selected by a scope computer, either through one solution-level build or
 * project by project, and reports build failures as setup problems to the Java process. Both entry
 * points follow the same order: gather the project artifacts, note whether any targets .NET
 * Framework, pick the ordered builder list, restore, build and record builder telemetry. Builders
 * are found among registered services by their builderId property. The chosen list is cached in
 * static fields for as long as the builder setting and the framework flag stay the same. Website
 * projects are left out of the solution build and are built afterwards with the "msbuild" builder.
 */
using Velvevio.Dottest.Common;
using Velvevio.Dottest.Common.Api;
using Velvevio.Dottest.Common.Api.Console;
using Velvevio.Dottest.Common.Api.Progress;
using Velvevio.Dottest.Common.Collections;
using Velvevio.Dottest.Common.Progress;
using Velvevio.Dottest.Logging;
using Velvevio.Dottest.Services;
using Velvevio.Dottest.Solutions;
using Velvevio.Dottest.Solutions.Analyzer.Api.Scope;
using Velvevio.Dottest.Solutions.Builder.Api;
using Velvevio.Dottest.Tool.App.Builder;
using Velvevio.Dottest.Tool.App.Resources;
using Velvevio.Dottest.Tool.App.SetupProblems;
using Velvevio.Dottest.Tool.Common.RuntimeInfo;
using Velvevio.Dottest.Tool.Common.Telemetry;
using com.velvevio.dottest.messages.problems;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RestoreExecutor = Velvevio.Dottest.Tool.App.Solutions.Restore.RestoreExecutor;


namespace Velvevio.Dottest.Tool.App.Solutions
{
    internal sealed class SolutionBuildUtil
    {
        /// <summary>
        /// Static logger shared by all calls, used for debug traces of builder selection and for
        /// the error when no builder is registered.
        /// </summary>
        private static ILog LOG = Log.Get(typeof(SolutionBuildUtil));

        /// <summary>
        /// Cached result of GetSolutionBuilders. It holds the preferred builder first, then the
        /// fallback. It is null until the first lookup.
        /// </summary>
        private static IList<ISolutionBuilder> _builders;
        /// <summary>
        /// Value of dottest.build.builder_id that the cached list was computed for. A different
        /// value forces a new lookup.
        /// </summary>
        private static string _buildersIdFromSettings;
        /// <summary>
        /// Framework flag that the cached list was computed for. A lookup for the other flag
        /// replaces the cache.
        /// </summary>
        private static bool _buildersForFramework;

        /// <param name="progress">Progress of project build.</param>
        internal static void BuildSolution(ISolutionDefinition solution, ISolutionScopeComputer computer, ISolutionConfigurationDefinition solutionConfiguration, IConfiguration configuration, DottestJavaProcess javaProcess, ILeveledConsole console, IProgress progress)
        {
            // One progress unit for the whole call. Each nested step takes a Sub(1L) share, and
            // Done in the finally block closes the task even after an exception or the early
            // return in the website branch.
            progress.BeginTask(1L);
            try
            {
                LOG.Debug("Building " + solution.FullResourcePath);

                IList<IProjectBuilderInfo> projects = new List<IProjectBuilderInfo>();
                IList<IProjectBuilderInfo> websites = new List<IProjectBuilderInfo>();
                SetupProblemReporter problemReporter = new SetupProblemReporter(javaProcess);
                bool usesFramework = false;

                foreach (IArtifact artifact in computer.GetIncludedArtifacts())
                {
                    if (artifact is IProjectInfo)
                    {
                        IProjectInfo info = (IProjectInfo)artifact;
                        // Once one project resolves as .NET Framework the flag stays true, so
                        // later projects are not resolved again.
                        if (!usesFramework)
                        {
                            usesFramework = IsProjectTargetingNetFramework(info);
                        }
                        // Website projects go to a separate list because they are built later by
                        // the msbuild builder, not by the solution builder chain.
                        if (info is IWebSiteProjectInfo)
                        {
                            websites.Add(new ProjectBuilderInfo(info));
                            continue;
                        }
                        projects.Add(new ProjectBuilderInfo(info));
                    }
                }

                SolutionBuilderInfo solutionBuilderInfo = new SolutionBuilderInfo(
                    solution.SolutionInfo.ResolveSolution(progress));

                // With framework projects the list is visual studio then msbuild, otherwise dotnet
                // then msbuild, unless a builder id is configured.
                IEnumerable<ISolutionBuilder> solutionBuilders = GetSolutionBuilders(configuration, usesFramework);

                ISolutionBuilderInfo rejectedSolution = null;
                // One restore executor serves both the solution build and the website build.
                RestoreExecutor restoreExecutor = new RestoreExecutor(configuration, problemReporter);
                if (solutionBuilders.Any())
                {
                    // If the scope holds only website projects, the builder chain is skipped and
                    // only the website branch below runs.
                    if (projects.Any())
                    {
                        foreach (ISolutionBuilder builder in solutionBuilders)
                        {
                            LOG.Debug("Trying builder " + builder.Name + " ...");
                            // A null return means this builder accepts the solution. Otherwise the
                            // returned info names what was rejected and the next builder is tried.
                            rejectedSolution = builder.ArePrerequisitesSatisfied(solutionBuilderInfo, configuration, console,
                                progress.Sub(1L));
                            if (rejectedSolution == null)
                            {
                                LOG.Debug("Builder " + builder.Name + " did not reject the soltion.");
                                // Restore runs before every build except for a builder whose
                                // display Name is exactly "dotnet Builder". This is a
                                // case-sensitive check on Name, not on the service builderId.
                                if(!builder.Name.Equals("dotnet Builder"))
                                {
                                    restoreExecutor.RestoreSolution(solutionBuilderInfo.Location, console, progress.Sub(1L));
                                }
                                IBuildResult result = builder.Build(solutionBuilderInfo, projects,
                                    solutionConfiguration.ConfigurationName,
                                    solutionConfiguration.PlatformName,
                                    configuration, console,
                                    progress.Sub(1L));
                                // A failed build with an Errors list is reported as an error. A
                                // failed build without one is reported only as a warning.
                                if (!result.BuildFinishedProperly)
                                {
                                    if (result.Errors != null)
                                    {
                                        problemReporter.ReportGenericProblemError(
                                            GenericProblemMessage.BuildErrorProblemType, result.Message, result.Errors);
                                    }
                                    else
                                    {
                                        problemReporter.ReportGenericProblemWarn(
                                            GenericProblemMessage.BuildErrorProblemType, result.Message, null);
                                    }
                                }

                                // Telemetry is recorded for the builder that ran, whether its
                                // build succeeded or not.
                                TelemetryCache.Instance.RecordBuilderData(result.BuilderName, result.BuilderVersion);
                                // The first builder that accepts the solution is the only one that
                                // builds it.
                                break;
                            }
                            LOG.Debug("Builder " + builder.Name + " rejected this solution - prerequisites are not satisfied");
                        }
                        // Still non-null after the loop only when every builder rejected the
                        // solution. It then holds the last builder's rejection, and its Name is
                        // attached to the problem.
                        if (rejectedSolution != null) // no builder found.
                        {
                            StringBuilder buffer = new StringBuilder();
                            // The second delegate runs between items, so builders "dotnet" and
                            // "msbuild" produce "dotnet, msbuild" for the message.
                            CollectionUtil.ForEach(solutionBuilders.ToArray(),
                                delegate(ISolutionBuilder solBuilder) { buffer.Append(solBuilder.Name); },
                                delegate() { buffer.Append(", "); });

                            string problem = string.Format(Messages.BUILDERS_NOT_SUPPORT_SOLUTION, buffer);
                            problemReporter.ReportGenericProblemError(GenericProblemMessage.BuildErrorProblemType, problem,
                                new string[] {rejectedSolution.Name});
                        }
                    }
                }
                else
                {
                    problemReporter.ReportGenericProblemError(GenericProblemMessage.BuildErrorProblemType,
                        Messages.BUILDERS_MISSING, null);
                }

                // Websites are handled even when no builders were registered or the project build
                // failed.
                if (websites.Count > 0)
                {
                    console.Info(Messages.WEBSITE_FOUND_BUILDING, MessageSeverity.Info);
                    // The msbuild builder is looked up directly here, ignoring the configured
                    // builder id and the cached list.
                    ISolutionBuilder builder = GetSolutionBuilder("msbuild");
                    if (builder != null)
                    {
                        // Unlike the chain above, this check gets the whole progress object rather
                        // than a Sub share. If msbuild rejects the solution, nothing is reported
                        // for the websites.
                        if (builder.ArePrerequisitesSatisfied(solutionBuilderInfo, configuration, console, progress) ==
                            null)
                        {
                            if (!builder.Name.Equals("dotnet Builder"))
                            {
                                restoreExecutor.RestoreSolution(solutionBuilderInfo.Location, console,
                                    progress.Sub(1L));
                            }


                            IBuildResult result = builder.Build(solutionBuilderInfo, websites,
                                solutionConfiguration.ConfigurationName,
                                solutionConfiguration.PlatformName,
                                configuration, console,
                                progress.Sub(1L));
                            // A null result skips reporting and telemetry, and control falls
                            // through to the finally block.
                            if (result != null)
                            {
                                if (!result.BuildFinishedProperly)
                                {
                                    if (result.Errors != null)
                                    {
                                        problemReporter.ReportGenericProblemError(
                                            GenericProblemMessage.BuildErrorProblemType, result.Message, result.Errors);
                                    }
                                    else
                                    {
                                        problemReporter.ReportGenericProblemWarn(
                                            GenericProblemMessage.BuildErrorProblemType, result.Message, null);
                                    }
                                }

                                TelemetryCache.Instance.RecordBuilderData(result.BuilderName, result.BuilderVersion);
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Without an msbuild builder, every website is named in the error by its
                        // location.
                        string problem = Messages.BUILDER_MSBUIL_NOT_FOUND_WEBSITE_NOT_BUILT;
                        string[] projectLocations = websites.Select(x => x.Location).ToArray();
                        problemReporter.ReportGenericProblemError(GenericProblemMessage.BuildErrorProblemType, problem,
                            projectLocations);
                    }
                }
            }

            finally
            {
                progress.Done();
            }
            
            
        }
        
        /// <summary>
        /// Builds the included projects across the builder chain and returns the build results in
        /// builder order. Each builder gets the projects left over by the one before it.
        /// </summary>
        internal static IEnumerable<IBuildResult> BuildProjects(ISolutionDefinition solution, ISolutionScopeComputer computer, ISolutionConfigurationDefinition solutionConfiguration, IConfiguration configuration, DottestJavaProcess javaProcess, ILeveledConsole console, IProgress progress)
        {
            progress.BeginTask(1L);
            try
            {
                SetupProblemReporter problemReporter = new SetupProblemReporter(javaProcess);
                // Maps each builder-facing wrapper back to its project info while the framework
                // flag is computed in the same pass.
                IDictionary<IProjectBuilderInfo, IProjectInfo> projectsMap = new Dictionary<IProjectBuilderInfo, IProjectInfo>();
                bool usesFramework = false;
                foreach (IArtifact artifact in computer.GetIncludedArtifacts())
                {
                    if (artifact is IProjectInfo)
                    {
                        IProjectInfo info = (IProjectInfo)artifact;
                        if (!usesFramework)
                        {
                            usesFramework = IsProjectTargetingNetFramework(info);
                        }
                        projectsMap.Add(new ProjectBuilderInfo(info), info);
                    }
                }

                // Copied into a list so the working set can be replaced by each builder's
                // leftovers without touching the map.
                IEnumerable<IProjectBuilderInfo> projects = new List<IProjectBuilderInfo>(projectsMap.Keys);
                IEnumerable<ISolutionBuilder> solutionBuilders = GetSolutionBuilders(configuration, usesFramework);

                IEnumerable<IBuildResult> results = new List<IBuildResult>();
                IEnumerable<IProjectBuilderInfo> unprocessedProjects = null;
                RestoreExecutor restoreExecutor = new RestoreExecutor(configuration, problemReporter);
                if (solutionBuilders.Any())
                {
                    foreach (ISolutionBuilder builder in solutionBuilders)
                    {
                        // The builder returns the projects it cannot handle, and Except gives the
                        // ones it takes. For projects A, B and C where C is returned, the builder
                        // builds A and B and C moves on.
                        unprocessedProjects = builder.ArePrerequisitesSatisfied(projects, configuration, console, progress.Sub(1L));
                        IEnumerable<IProjectBuilderInfo> builderProjects = projects.Except(unprocessedProjects);
                        if(builderProjects.Any())
                        {
                            if(!builder.Name.Equals("dotnet Builder"))
                            {
                                // Only the projects this builder takes are restored. The same
                                // "dotnet Builder" name check as in BuildSolution skips the
                                // restore step.
                                restoreExecutor.RestoreProjects(builderProjects, console, progress.Sub(1L));
                            }

                            IEnumerable<IBuildResult> builderResults = builder.Build(builderProjects,
                                                                    solutionConfiguration.ConfigurationName,
                                                                    solutionConfiguration.PlatformName,
                                                                    configuration, console,
                                                                    progress.Sub(1L));
                            // Results of every builder are chained with Concat, so the returned
                            // sequence lists the first builder's results before the fallback's.
                            results = results.Concat(builderResults);
                        }
                            
                        // The next builder sees only what this one left. When nothing is left, the
                        // loop stops early.
                        projects = unprocessedProjects;

                        if (!projects.Any())
                        {
                            break;
                        }
                    }

                    // Anything still left after the last builder is unsupported. At this point
                    // unprocessedProjects holds the same set, and its names go into the error.
                    if (projects.Any())
                    {
                        StringBuilder buffer = new StringBuilder();
                        CollectionUtil.ForEach(solutionBuilders.ToArray(),
                            delegate (ISolutionBuilder solBuilder) { buffer.Append(solBuilder.Name); },
                            delegate () { buffer.Append(", "); });

                        string problem = string.Format(Messages.BUILDERS_NOT_SUPPORT_PROJECTS, buffer);
                        string[] projectNames = unprocessedProjects.Select(info => info.Name).ToArray();
                        problemReporter.ReportGenericProblemError(GenericProblemMessage.BuildErrorProblemType, problem, projectNames);
                    }
                }
                else
                {
                    problemReporter.ReportGenericProblemError(GenericProblemMessage.BuildErrorProblemType, Messages.BUILDERS_MISSING, null);
                }

                // Telemetry is recorded once per build result, so a builder that built several
                // projects is recorded several times.
                foreach(IBuildResult result in results)
                {
                    TelemetryCache.Instance.RecordBuilderData(result.BuilderName, result.BuilderVersion);
                }
                return results;
            }
            finally
            {
                progress.Done();
            }
        }

        /// <summary>
        /// Returns true when the project targets .NET Framework, and also when it cannot be
        /// resolved, so unresolved projects lead to the framework builder choice. DummyProgress
        /// keeps this lookup out of the caller's progress.
        /// </summary>
        private static bool IsProjectTargetingNetFramework(IProjectInfo projectInfo)
        {
            IProjectDefinition project = projectInfo.ResolveProject(DummyProgress.Instance);
            return project == null || project.RuntimeFrameworkInfo is NetFrameworkRuntimeInfo;
        }

        private static IEnumerable<ISolutionBuilder> GetSolutionBuilders(IConfiguration configuration, bool containsFramework)
        {
            // Optional override of the builder id. When absent, the id comes from the framework
            // flag.
            var builderIdFromSettings = configuration.GetString("dottest.build.builder_id");
            // The cache is reused only when both the configured id and the framework flag match
            // the previous call.
            if(_builders == null || _buildersIdFromSettings != builderIdFromSettings || _buildersForFramework != containsFramework)
            {
                // Capacity two: at most a preferred builder and one fallback.
                var builders = new List<ISolutionBuilder>(2);
                var references = DottestServicesProvider.GetServiceReferences<ISolutionBuilder>(typeof(SolutionBuildUtil));

                string builderImplementationClass = containsFramework ? "visualstudio" : "dotnet";
                string rescueBuilderImplementationClass = "msbuild";
                if(builderIdFromSettings != null)
                {
                    builderImplementationClass = builderIdFromSettings;
                    // With an explicit id the msbuild fallback is no longer sought, so normally
                    // only the configured builder is used.
                    rescueBuilderImplementationClass = string.Empty;
                }
                
                IList<string> buildersAvailable = new List<string>();
                ISolutionBuilder solutionBuilder = null;
                ISolutionBuilder rescueSolutionBuilder = null;
                foreach (DottestServiceReference reference in references)
                {
                    string buildId = reference.GetProperty("dottest.build.solution.builderId") as string;
                    if (buildId != null)
                    {
                        buildersAvailable.Add(buildId);
                        // The ids are compared case-insensitively here, so a setting of "MSBuild"
                        // matches a service registered as "msbuild".
                        if (builderImplementationClass.ToLowerInvariant() == buildId.ToLowerInvariant())
                        {
                            solutionBuilder = DottestServicesProvider.GetService<ISolutionBuilder>(typeof(SolutionBuildUtil), reference);
                        }

                        if(rescueBuilderImplementationClass.ToLowerInvariant() == buildId.ToLowerInvariant())
                        {
                            rescueSolutionBuilder = DottestServicesProvider.GetService<ISolutionBuilder>(typeof(SolutionBuildUtil), reference);
                        }
                    }
                }

                // The preferred builder is added before the fallback, and both build loops try
                // builders in this list order.
                if(solutionBuilder != null)
                {
                    builders.Add(solutionBuilder);
                }

                if(rescueSolutionBuilder != null)
                {
                    builders.Add(rescueSolutionBuilder);
                }

                // An empty list is still cached. Callers see no builders and report
                // BUILDERS_MISSING.
                if (builders.Count == 0)
                {
                    LOG.Error("There are no solution builders: " + StringUtil.Join(new string[]{builderImplementationClass, rescueBuilderImplementationClass}, " , " ) + " registered. Cannot build solutions. " +
                                                                                         "The available builders are: " + StringUtil.Join(buildersAvailable, ", "));
                }
                _builders = builders;
                _buildersIdFromSettings = builderIdFromSettings;
                _buildersForFramework = containsFramework;
            }
            return _builders;
        }

        /// <summary>
        /// Returns the first registered builder whose builderId equals the given id, or null.
        /// Unlike GetSolutionBuilders, the comparison here is case-sensitive, ids that are null or
        /// empty are skipped, and nothing is cached.
        /// </summary>
        private static ISolutionBuilder GetSolutionBuilder(string id)
        {
            var references = DottestServicesProvider.GetServiceReferences<ISolutionBuilder>(typeof(SolutionBuildUtil));

            foreach (DottestServiceReference reference in references)
            {
                string buildId = reference.GetProperty("dottest.build.solution.builderId") as string;
                if (!string.IsNullOrEmpty(buildId) && buildId == id)
                {
                    return DottestServicesProvider.GetService<ISolutionBuilder>(typeof(SolutionBuildUtil), reference);
                }
            }
            return null;
        }
    }
}
