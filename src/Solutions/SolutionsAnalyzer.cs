/*
 * Runs registered coding-standards and execution analyzers, plus the VSTest service, over one
 * solution and forwards their results and statistics to the Java process.
 * AnalyzeSolutionDefinition first records project telemetry and gathers analyzer services. It
 * keeps only the analyzers that initialize and report themselves enabled, then runs each of them
 * once and uninitializes it. A single JavaCheckerDriverListener, held in both listener fields,
 * carries findings, setup problems and coverage onward. Per-type analysis times and enabled-rule
 * counts build up during the run and are sent or kept at its end, and ReInitialize rebuilds the
 * listener and clears collected rules before another run.
 */
using com.velvevio.dottest.communicator;
using com.velvevio.dottest.messages;
using com.velvevio.dottest.messages.analysis.data;
using com.velvevio.dottest.messages.problems;
using com.velvevio.dottest.messages.results;
using com.velvevio.dottest.messages.testimpact;
using Velvevio.Dottest.CodingStandards.Common.Api.Config;
using Velvevio.Dottest.CodingStandards.Driver.Common;
using Velvevio.Dottest.Common;
using Velvevio.Dottest.Common.Api;
using Velvevio.Dottest.Common.Api.Console;
using Velvevio.Dottest.Common.Api.Progress;
using Velvevio.Dottest.Common.Progress;
using Velvevio.Dottest.Foundation.ReturnCodes;
using Velvevio.Dottest.Logging;
using Velvevio.Dottest.Services;
using Velvevio.Dottest.Solutions;
using Velvevio.Dottest.Solutions.Analyzer.Api;
using Velvevio.Dottest.Solutions.Analyzer.Api.Scope;
using Velvevio.Dottest.Solutions.Analyzer.CodingStandards;
using Velvevio.Dottest.Solutions.Analyzer.Common;
using Velvevio.Dottest.Solutions.Analyzer.VSTest;
using Velvevio.Dottest.Tool.App.CommandLine;
using Velvevio.Dottest.Tool.App.Resources;
using Velvevio.Dottest.Tool.App.Results;
using Velvevio.Dottest.Tool.App.SetupProblems;
using Velvevio.Dottest.Tool.Common;
using Velvevio.Dottest.Tool.Common.Enums;
using Velvevio.Dottest.Tool.Common.SetupProblems;
using Velvevio.Dottest.Tool.Common.Exceptions;
using Velvevio.Dottest.Tool.Common.Telemetry;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;

namespace Velvevio.Dottest.Tool.App.Solutions
{
    /// <summary>
    /// An analyzer that executes an analysis in a single solution using coding standard engine.
    /// </summary>
    internal sealed class SolutionsAnalyzer : AbstractSolutionAnalyzer
    {
        private static readonly ILog LOG = Log.Get(typeof(SolutionsAnalyzer));

        /// <summary>
        /// Total analysis time per analysis type; UpdateAnalysisStatistics adds to it and
        /// ReportAnalysisStatistics sends and clears it.
        /// </summary>
        private readonly IDictionary<AnalysisType, TimeSpan> _analysisTimes = new Dictionary<AnalysisType, TimeSpan>();
        /// <summary>
        /// Rule counts for the run; they are reset when analysis starts and incremented once per
        /// enabled rule of each finished coding-standards analyzer.
        /// </summary>
        private readonly IEngineRunSummary _runSummary = new EngineRunSummary();

        public string DottestCliDir { get; }

        /// <summary>
        /// Both listener fields point to the same JavaCheckerDriverListener instance; they are
        /// typed separately because coding-standards and execution analyzers are handed different
        /// listener interfaces.
        /// </summary>
        private ICheckerDriverListener _standardsListener;
        private IExecutionDriverListener _executionListener;



        /// <summary>
        /// Creates new instance of <see cref="SolutionsAnalyzer"/>
        /// </summary>
        /// <param name="commandLine">configuration of analysis taken from command line arguments</param>
        /// <param name="configuration">dotTEST configuration</param>		
        /// <param name="console">analysis console</param>
        internal SolutionsAnalyzer(ToolCommandLineInterface commandLine, DottestJavaProcess javaProcess,
          IConfiguration configuration, Velvevio.Dottest.Solutions.Analyzer.Api.TestConfig.Rules.IRulesTestConfig config, ILeveledConsole console, string dottestCliDir, bool isUiControlled)
            : base(commandLine, javaProcess, configuration, config, console, isUiControlled)
        {
            // The wrapper is checked so the resolver receives extra reference paths only when the
            // command line lists at least one.
            IToolCommandLineInterface commandLineWrapper = ToolCommandLineInterfaceWrapper.Create(commandLine);
            if (commandLineWrapper.References != null && commandLineWrapper.References.Count > 0)
            {
                ReferenceAssembliesResolver.Instance.AddAdditionalAssembliesPaths(commandLine.References);
            }
            // One listener object serves both roles, so every analyzer's output goes through the
            // same JavaProcess and console.
            var listener = new JavaCheckerDriverListener(JavaProcess, console);
            _standardsListener = listener;
            _executionListener = listener;
            DottestCliDir = dottestCliDir;
        }
        /// <summary>
        /// Rebuilds the shared listener against the current JavaProcess and Console after the base
        /// class reinitializes, and empties the collected rule ids so a new run does not report the
        /// previous run's rules.
        /// </summary>
        public override void ReInitialize(ToolCommandLineInterface commandLine, IConfiguration configuration)
        {
            base.ReInitialize(commandLine, configuration);
            var listener = new JavaCheckerDriverListener(JavaProcess, Console);
            _standardsListener = listener;
            _executionListener = listener;
            _enabledRules.Clear();
        }


        /// <summary>
        /// Rule ids appended from each coding-standards analyzer after it runs, including one that
        /// threw; the same id reported by two analyzers appears twice.
        /// </summary>
        private List<string> _enabledRules = new List<string>();
        /// <summary>
        /// Exposes the live list, so callers see it grow as analyzers finish and see it emptied by
        /// ReInitialize.
        /// </summary>
        public IEnumerable<string> EnabledRules { get { return _enabledRules; } }

        public override IEngineRunSummary RunSummary => _runSummary;

        /// <summary>
        /// Executes analysis for solution definition using coding standard engines
        /// the solution configuration definition <paramref name="solutionConfiguration"/>
        /// and solution scope computer <paramref name="computer"/>.
        /// </summary>
        /// <param name="solution">solution definition consisting of all projects</param>
        /// <param name="computer">object used to compute analysis scope</param>		
        /// <param name="solutionConfiguration">configuration of solution such as configurations and platforms for projects</param>
        protected override void AnalyzeSolutionDefinition(ISolutionDefinition solution, ISolutionScopeComputer computer,
          ISolutionConfigurationDefinition solutionConfiguration, IProgress progress)
        {
            // Telemetry failures are caught inside RecordTelemetryData, so this step cannot stop
            // the analysis.
            RecordTelemetryData(computer);
            var analyzers = CollectEnabledServiceAnalyzers();
            // Total work is 1000 units shared among the analyzer runs, one unit per collected
            // analyzer for its enable check, plus one; progress.Done in the finally completes
            // whatever the integer division below leaves unused.
            progress.BeginTask(1000 + analyzers.Count + 1);
            IList<ICodingStandardsSolutionAnalyzer> enabledStandardsAnalyzers = new List<ICodingStandardsSolutionAnalyzer>();
            IList<IExecutionSolutionAnalyzer> enabledExecutionAnalyzers = new List<IExecutionSolutionAnalyzer>();
            foreach (ISolutionAnalyzer analyzer in analyzers)
            {
                // In a CQA run only CodingStandardsAnalyzer instances are considered; execution
                // analyzers and other coding-standards implementations are skipped with no enable
                // check and no progress unit consumed.
                if (IsCqaRun)
                {
                    CodingStandardsAnalyzer csAnalyzer = analyzer as CodingStandardsAnalyzer;
                    if (csAnalyzer != null && csAnalyzer.IsInitializable && IsCodingStandardsAnalyzerEnabled(csAnalyzer, progress.Sub(1)))
                    {
                        enabledStandardsAnalyzers.Add(csAnalyzer);
                    }
                    continue;
                }

                // The enable checks initialize each analyzer and uninitialize the disabled ones
                // again, so both lists hold only initialized analyzers that must be uninitialized
                // later.
                if (analyzer is ICodingStandardsSolutionAnalyzer standardsAnalyzer)
                {
                    if (standardsAnalyzer.IsInitializable && IsCodingStandardsAnalyzerEnabled(standardsAnalyzer, progress.Sub(1)))
                    {
                        enabledStandardsAnalyzers.Add(standardsAnalyzer);
                    }
                }
                else if (analyzer is IExecutionSolutionAnalyzer)
                {
                    if (IsExecutionAnalyzerEnabled((IExecutionSolutionAnalyzer)analyzer, progress.Sub(1)))
                    {
                        enabledExecutionAnalyzers.Add((IExecutionSolutionAnalyzer)analyzer);
                    }
                }
                else
                {
                    // An analyzer implementing neither interface is only logged and never run.
                    LOG.Info("Unknown analyzer found: " + analyzer.GetType()?.ToString());
                }
            }


            try
            {
                // The VSTest service is configured with the configuration, rules, console, a setup
                // problem reporter, the CLI directory and the relation tag filter parsed from the
                // command line, and its IsEnabled is read only after this call.
                VSTestAnalyzerService.Instance.ConfigureSession(Configuration, RulesConfig, Console, new SetupProblemReporter(JavaProcess),
                    DottestCliDir, 
                    new TestTagFilterParser().GetRelationTagsFilter(CommandLine));
                if (enabledStandardsAnalyzers.Count > 0 || enabledExecutionAnalyzers.Count >0 || VSTestAnalyzerService.Instance.IsEnabled)
                {
                    // The enclosing condition makes numberOfAnalyzers at least 1, so the division
                    // cannot be by zero; two standards analyzers, one execution analyzer and an
                    // enabled VSTest service give 4, and 1000 / 4 = 250 units each, while three
                    // give 333 each with 1 unit unused.
                    int numberOfAnalyzers = enabledStandardsAnalyzers.Count + enabledExecutionAnalyzers.Count;
                    if (VSTestAnalyzerService.Instance.IsEnabled)
                    {
                        numberOfAnalyzers++;
                    }
                    int taskWorkLeft = 1000 / numberOfAnalyzers;
                    // Run summary counters are reset only when something will run; otherwise the
                    // previous values stay.
                    _runSummary.ResetValues();
                    foreach (var standardsAnalyzer in enabledStandardsAnalyzers)
                    {
                        LOG.Info("Running analyzer: " + standardsAnalyzer);
                        // Cancellation is checked before each analyzer starts, not while one is
                        // running.
                        if (progress.IsCanceled)
                        {
                            LOG.Info("Analysis cancelled by user!");
                            // SkipWhile keeps the current analyzer and those after it, and all
                            // execution analyzers are added because they were initialized during
                            // the enable checks but have not run; earlier standards analyzers were
                            // already uninitialized in their finally block.
                            foreach (ISolutionAnalyzer notRun in enabledStandardsAnalyzers.SkipWhile(analyzer => analyzer != standardsAnalyzer).Concat<ISolutionAnalyzer>(enabledExecutionAnalyzers))
                                notRun.Uninitialize(progress.Sub());
                            throw new ApplicationException("Analysis cancelled!");
                        }
                        try
                        {

                            standardsAnalyzer.AnalyzeSolution(
                              solution, computer, solutionConfiguration, _standardsListener, Console,
                              progress.Sub(taskWorkLeft));
                            // Setup problems and statistics are recorded only when the analyzer
                            // completes without throwing.
                            ReportSetupProblems(standardsAnalyzer);
                            UpdateAnalysisStatistics(standardsAnalyzer);
                        }
                        catch (ApplicationException)
                        {
                            // An ApplicationException from the analyzer is rethrown so it ends the
                            // whole analysis rather than being logged like other failures; the
                            // finally block still collects rules and uninitializes this analyzer.
                            throw;
                        }
                        catch (Exception e)
                        {
                            // Any other failure is logged and the loop moves on to the next
                            // analyzer.
                            LOG.Error("Following analyzer failed: " + standardsAnalyzer.GetType().Name, e);
                        }
                        finally
                        {
                            // Rule ids are gathered in finally, so they are collected whether the
                            // analyzer succeeded or failed; a null EnabledRules adds nothing.
                            IEnumerable<string> enabledRules = standardsAnalyzer.EnabledRules?.Select(x => x.RuleId);
                            if (enabledRules != null)
                            {
                                _enabledRules.AddRange(enabledRules);
                            }
                            // Uninitialize always follows the run, balancing the Initialize done
                            // in IsCodingStandardsAnalyzerEnabled.
                            standardsAnalyzer.Uninitialize(progress.Sub());
                        }
                    }
                    foreach (var executionAnalyzer in enabledExecutionAnalyzers)
                    {
                        LOG.Info("Running analyzer: " + executionAnalyzer);
                        if (progress.IsCanceled)
                        {
                            LOG.Info("Analysis cancelled by user!");
                            // Only the current and remaining execution analyzers are still
                            // initialized here, because every standards analyzer and every earlier
                            // execution analyzer was uninitialized in its finally block.
                            foreach (IExecutionSolutionAnalyzer notRun in enabledExecutionAnalyzers.SkipWhile(analyzer => analyzer != executionAnalyzer))
                                notRun.Uninitialize(progress.Sub());
                            throw new ApplicationException("Analysis cancelled!");
                        }
                        try
                        {
                            // Relation tags are fetched again for each execution analyzer, inside
                            // the try, so a failed request is logged as a failure of this
                            // analyzer.
                            var relationTags = GetRelationTags(progress.Sub());
                            executionAnalyzer.AnalyzeSolution(
                              solution, computer, solutionConfiguration, _executionListener, Console, relationTags, new SetupProblemReporter(JavaProcess), 
                              progress.Sub(taskWorkLeft));
                            UpdateAnalysisStatistics(executionAnalyzer);
                            // A non-empty coverage scope file path is added to CoverageScopeFiles;
                            // null or empty paths are ignored.
                            if (!string.IsNullOrEmpty(executionAnalyzer.CoverageScopeFilePath))
                            {
                                CoverageScopeFiles.Add(executionAnalyzer.CoverageScopeFilePath);
                            }
                        }
                        catch (Exception e)
                        {
                            // Every exception, ApplicationException included, is logged here and
                            // the loop continues with the next execution analyzer.
                            LOG.Error("Following analyzer failed: " + executionAnalyzer.GetType().Name, e);
                        }
                        finally
                        {
                            executionAnalyzer.Uninitialize(progress.Sub());
                        }
                    }
                    if (VSTestAnalyzerService.Instance.IsEnabled)
                    {
                        // Without a unit-testing license the VSTest run is skipped with only a log
                        // entry.
                        if (VSTestAnalyzerService.Instance.IsUnitTestingLicensed)
                        {
                            IEnumerable<string> tiaScope = null;
                            // Test impact analysis runs only when both reference paths are given;
                            // otherwise tiaScope stays null.
                            if (!string.IsNullOrEmpty(CommandLine.TiaReferenceCoveragePath) &&
                                !string.IsNullOrEmpty(CommandLine.TiaReferenceReportPath))
                            {
                                tiaScope = RunTestImpact(solution);
                            }
                            // A null scope, meaning no test impact analysis ran, still runs
                            // VSTest, while an empty scope skips it; a response listing no
                            // impacted tests therefore means no VSTest run at all.
                            if (tiaScope == null || tiaScope.Any())
                            {
                                // No catch surrounds this request or RunTestImpact, so their
                                // exceptions, DotTestTiaCriticalException included, leave
                                // AnalyzeSolutionDefinition once the finally below has run.
                                var relationTags = GetRelationTags(progress.Sub());
                                RunVSTestAnalyzer(solution, computer, solutionConfiguration, tiaScope, relationTags, progress.Sub(taskWorkLeft));
                            }
                        }
                        else
                        {
                            LOG.Error("Not running VSTest analyzer because UT is not licensed");
                        }
                    }
                }
            }
            finally
            {
                // Statistics are sent and progress completed even when cancellation or a failure
                // ends the analysis early.
                ReportAnalysisStatistics();
                progress.Done();
            }
        }

        /// <summary>
        /// Asks the Java process which test paths to execute, giving the reference coverage and
        /// report files and the solution's directory as sources root, and waits up to five minutes
        /// for the response.
        /// </summary>
        private IEnumerable<string> RunTestImpact(ISolutionDefinition solution)
        {
            var impactedTestsRequest = new ImpactedTestsRequestMessage();
            impactedTestsRequest.setReferenceCoverageFile(CommandLine.TiaReferenceCoveragePath);
            impactedTestsRequest.setReferenceReportFile(CommandLine.TiaReferenceReportPath);
            impactedTestsRequest.setSourcesRootDir(Path.GetDirectoryName(solution.SolutionPath));
            ImpactedTestsResponseMessage response = JavaProcess.SendRequestWaitForResponse<ImpactedTestsRequestMessage, ImpactedTestsResponseMessage>(impactedTestsRequest, TimeSpan.FromMinutes(5));
            // A failed response is fatal: a setup problem is cached, a warning printed, the tool
            // return code set to the test-impact critical error, and DotTestTiaCriticalException
            // thrown to end the analysis.
            if (!response.getIsSuccessful())
            {
                string message = Messages.TIA_INTERNAL_ERROR;
                SetupProblemsCache.Instance.AddSetupProblemError(GenericProblemMessage.TestImpactAnalysisProblemType, message);
                Console.Error(message, MessageSeverity.SETUP_WARNING);
                DottestcliReturnCode.Instance.SetReturnCode(DottestcliReturnCodes.DOTTESTCLI_TEST_IMPACT_CRITICAL_ERROR);
                throw new DotTestTiaCriticalException("TIA encountered internal error. dotTEST will be closed.");
            }
            // The returned paths are cast to strings lazily by Cast; an empty result only prints a
            // warning and is still returned, which makes the caller skip VSTest.
            IEnumerable<string> tiaScope = response.getTestPathsToExecute().toArray().Cast<string>();
            if (!tiaScope.Any()) 
            {
                Console.Info(Messages.TIA_NO_TESTS_DECETED, MessageSeverity.SETUP_WARNING);
            }
            return tiaScope;
        }

        private static string GetPathFromUri(string input)
        {
            Uri uri = new Uri(input);
            return WebUtility.UrlDecode(uri.AbsolutePath.Trim('/'));
        }

        /// <summary>
        /// Records one telemetry entry per included project artifact that resolves to a project
        /// definition; artifacts that are not IProjectInfo, or that resolve to null, are skipped.
        /// </summary>
        private void RecordTelemetryData(ISolutionScopeComputer computer)
        {
            try
            {
                foreach (var proj in computer.GetIncludedArtifacts().Select(artifact => artifact as IProjectInfo).Where(ar => ar != null))
                {
                    IProjectDefinition project = proj.ResolveProject(DummyProgress.Instance);
                    if (project != null)
                    {
                        // For web projects the language is judged from child files, with .cs or
                        // .cshtml counting as C# and .vb or .vbhtml as Visual Basic, and both can
                        // be true; other projects are judged by a .csproj or .vbproj project file
                        // extension.
                        if (proj.Type == ProjectType.Web)
                        {
                            var containsCSharpSources = proj.Children.Any(child => child.FullResourcePath.EndsWith(".cs") || child.FullResourcePath.EndsWith(".cshtml"));
                            var containsVisualBasicSources = proj.Children.Any(child => child.FullResourcePath.EndsWith(".vb") || child.FullResourcePath.EndsWith(".vbhtml"));
                            TelemetryCache.Instance.RecordProjectData(containsCSharpSources, containsVisualBasicSources, true, project.RuntimeFrameworkInfo.Name, project.RuntimeFrameworkInfo.Version);
                        }
                        else
                        {
                            TelemetryCache.Instance.RecordProjectData(project.Location.EndsWith(".csproj"), project.Location.EndsWith(".vbproj"), false, project.RuntimeFrameworkInfo.Name, project.RuntimeFrameworkInfo.Version);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure is logged only as a warning, so telemetry collection never affects
                // the analysis.
                LOG.Warn("Could not collect telemetry data", e);
            }
        }

        /// <summary>
        /// Reports one informational setup problem when the analyzer disabled any rules for
        /// unsupported projects, whatever their number; the rule ids themselves go only to the log.
        /// </summary>
        private void ReportSetupProblems(ICodingStandardsSolutionAnalyzer standardsAnalyzer)
        {
            var incompatibleRules = standardsAnalyzer.ProblemsCollector.GetIncompatibleRulesCopy();
            if (incompatibleRules.Any())
            {
                LOG.Info("Rules disabled during analysis due to not supported projects: " + string.Join(", ", incompatibleRules));
                _standardsListener.AfterSetupProblem(
                    GenericProblemMessage.InvalidSettingsProblemType,
                    GenericProblemMessage.SEVERITY_INFO,
                    Velvevio.Dottest.Common.Resources.Messages.INCOMPATIBLE_RULES_DISABLED
                );
            }
        }

        private void RunVSTestAnalyzer(ISolutionDefinition solution, ISolutionScopeComputer computer, ISolutionConfigurationDefinition solutionConfiguration, IEnumerable<string> tiaScope, ICollection<string> relationTags, IProgress progress)
        {
            LOG.Info("Running VSTest Analyzer");
            // Cancellation is checked once, outside the try, so this exception propagates and
            // progress.Done is not called here.
            if (progress.IsCanceled)
            {
                LOG.Info("Analysis cancelled by user!");
                throw new ApplicationException("Analysis cancelled!");
            }
            try
            {
                // The handler is attached to the shared VSTest service only for this call and
                // removed in finally, so static coverage reported during the run reaches this
                // analyzer's listener and later runs do not invoke it again.
                VSTestAnalyzerService.Instance.StaticCoverageCollectedEvent += Instance_StaticCoverageComputedEvent;

                VSTestAnalyzer.AnalysisResults analysisResults = VSTestAnalyzerService.Instance.AnalyzeSolution(solution, computer, solutionConfiguration, tiaScope, relationTags, progress);
                if (analysisResults != null)
                {
                    
                    // Tests and violations are forwarded together, and only when at least one of
                    // them exists.
                    if (analysisResults.Tests.Any() || analysisResults.Violations.Any())
                    {
                        _executionListener.AfterTestsDiscovered(analysisResults.Tests, analysisResults.Violations);
                    }

                }
                // Dynamic coverage is computed from a single directory, and only when the results
                // supply one.
                if (analysisResults?.DynamicCoverageDirectory != null)
                {
                    _executionListener.ComputeDynamicCoverage(new[] { analysisResults.DynamicCoverageDirectory });
                }
                // Timing is recorded only for a run that did not throw.
                UpdateAnalysisStatistics(VSTestAnalyzerService.Instance);
            }
            catch (Exception e)
            {
                // VSTest failures are logged and swallowed, so the rest of the analysis finishes
                // normally.
                LOG.Error("VSTestAnalyzer failed: ", e);
            }
            finally
            {
                VSTestAnalyzerService.Instance.StaticCoverageCollectedEvent -= Instance_StaticCoverageComputedEvent;
                progress.Done();
            }
        }

        /// <summary>
        /// Forwards each static coverage file to the listener as a one-element array, passing false
        /// for both flags.
        /// </summary>
        private void Instance_StaticCoverageComputedEvent(object sender, StaticCoverageCollectedEventArgs e)
        {
            _executionListener.AfterStaticCoverageComputed(new string[] { e.CoverageFilePath }, false, false);
        }

        /// <summary>
        /// Requests relation tags from the Java process with a timeout taken from a registry
        /// switch, and falls back to the default tags when the response has none; request
        /// exceptions are not caught here and propagate to the caller.
        /// </summary>
        private HashSet<string> GetRelationTags(IProgress progress)
        {
            try
            {
                var requestTimeout = TimeSpan.FromSeconds(Velvevio.Dottest.Common.RegistrySwitchesManager.GetRegistrySwitch("DotTest_Dtp", "RelationTagsRequestTimeoutSec", true, 15));
                RelationTagsRequestMessage request = new RelationTagsRequestMessage();
                var tags = JavaProcess.SendRequestWaitForResponse<RelationTagsRequestMessage, RelationTagsResponseMessage>(request, requestTimeout, progress.Sub(1))
                  .getTags();
                if (tags != null && tags.Length > 0)
                {
                    // The tags are copied into a set, so duplicates collapse.
                    return new HashSet<string>(tags);
                }
                else
                {
                    LOG.Warn("Could not get association tags from java process. Returning default ones.");
                    return GetDefaultRelationtags();
                }
            }
            finally
            {
                progress.Done();
            }
        }

        /// <summary>
        /// Fallback tag set for when the Java process returns no tags; a new set is built on each
        /// call, so callers may change it.
        /// </summary>
        private static HashSet<string> GetDefaultRelationtags()
        {
            return new HashSet<string>()
            {
                "pr", "fr", "task", "req"
            };
        }


        /// <summary>
        /// Sends one asynchronous message per analysis type, with the type as an integer and the
        /// total time in whole milliseconds, so 1.5 seconds becomes 1500; a failed send is logged
        /// and the remaining entries are still sent.
        /// </summary>
        private void ReportAnalysisStatistics()
        {
            foreach (KeyValuePair<AnalysisType, TimeSpan> kvp in _analysisTimes)
            {
                try
                {
                    JavaProcess.SendRequestAsync(new AnalyzerStatisticsMessage(Convert.ToInt32(kvp.Key), Convert.ToInt64(kvp.Value.TotalMilliseconds)));
                    LOG.Info("Reported analyzer statistics: " + kvp.Key + " " + kvp.Value);
                }
                catch (Exception e)
                {
                    LOG.Error("Could not send message with analyzer statistics.", e);
                }
            }
            // Clearing makes the next run report only its own times.
            _analysisTimes.Clear();
        }

        private void UpdateAnalysisStatistics(ISolutionAnalyzer analyzer)
        {
            // Disabled analyzers are skipped, so neither their time nor their rules are counted.
            if (!analyzer.IsEnabled)
            {
                return;
            }

            // Times add up per analysis type: two analyzers of the same type taking 3 s and 2 s
            // are reported as 5 s.
            if (_analysisTimes.ContainsKey(analyzer.AnalysisType))
            {
                _analysisTimes[analyzer.AnalysisType] = _analysisTimes[analyzer.AnalysisType] + analyzer.AnalysisTime;
            }
            else
            {
                _analysisTimes[analyzer.AnalysisType] = analyzer.AnalysisTime;
            }

            // Each enabled rule of a coding-standards analyzer increments one counter: metrics
            // rules the metrics count, the listed standards-like kinds the standards count, and
            // any other kind only logs a warning.
            if (analyzer is ICodingStandardsSolutionAnalyzer standardsAnalyzer)
            {
                foreach (var ruleInfo in standardsAnalyzer.EnabledRules)
                {
                    switch (ruleInfo.Kind)
                    {
                        case RuleKind.METRICS:
                            _runSummary.MetricsEnabled++;
                            break;
                        case RuleKind.STANDARDS:
                        case RuleKind.DATA_FLOW:
                        case RuleKind.ASAP_CODING:
                        case RuleKind.CATEGORY_ASSIGNMENT:
                        case RuleKind.CONTROL_FLOW:
                        case RuleKind.FLOW:
                        case RuleKind.MACHINE_LEARNING:
                        case RuleKind.PLAIN_TEXT:
                        case RuleKind.SPELL_CHECK:
                            _runSummary.StandardsRulesEnabled++;
                            break;
                        default:
                            LOG.Warn("Unknown rule kind '" + ruleInfo.Kind + "' in rule '" + ruleInfo.RuleId + "' - not counting in run summary");
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the analyzer's prerequisites, and when they pass it initializes the analyzer and
        /// returns its IsEnabled, uninitializing it first if disabled so that only enabled
        /// analyzers stay initialized.
        /// </summary>
        private bool IsCodingStandardsAnalyzerEnabled(ICodingStandardsSolutionAnalyzer analyzer, IProgress progress)
        {
            try
            {
                if (analyzer.RunPrerequisitiesCompleted(out var reportingIssues))
                {
                    analyzer.Initialize(Configuration, RulesConfig, _standardsListener, Console, progress.Sub(1));
                    var enabled = analyzer.IsEnabled;
                    LOG.Info("Analyzer " + analyzer + " is " + (enabled ? "enabled" : "disabled"));
                    if (!enabled)
                    {
                        analyzer.Uninitialize(progress.Sub());
                    }
                    return enabled;
                }

                // When prerequisites fail, each issue's key selects the generic problem type and
                // severity and its value is the message; a failure to report one issue does not
                // stop the others, and the method returns false.
                var problemReporter = new SetupProblemReporter(JavaProcess);
                foreach (var reportingIssue in reportingIssues)
                {
                    try
                    {
                        var problemType = GetGenericProblemMessageType(reportingIssue.Key);
                        var severity = GetGenericProblemMessageSeverity(reportingIssue.Key);
                        problemReporter.ReportGenericProblem(problemType, reportingIssue.Value, severity);
                    }
                    catch (Exception e)
                    {
                        LOG.Error("Could not report setup problem.", e);
                    }
                }
            }
            catch (Exception e)
            {
                // An exception from the prerequisites or from initialization counts as disabled
                // and undoes any partial initialization.
                LOG.Error("Problem occured during analyzer initialization.", e);
                analyzer.Uninitialize(progress.Sub());
            }

            return false;
        }

        /// <summary>
        /// Initializes the analyzer and keeps it initialized only when it reports itself enabled;
        /// an initialization exception also uninitializes it and returns false.
        /// </summary>
        private bool IsExecutionAnalyzerEnabled(IExecutionSolutionAnalyzer analyzer, IProgress progress)
        {
            try
            {
                analyzer.Initialize(Configuration, RulesConfig, _executionListener, Console, progress.Sub(1));
                if (analyzer.IsEnabled)
                {
                    return true;
                }
                analyzer.Uninitialize(progress.Sub());
            }
            catch (Exception e)
            {
                LOG.Error("Problem occured during analyzer initialization.", e);
                analyzer.Uninitialize(progress.Sub());
            }

            return false;
        }

        /// <summary>
        /// Builds coding-standards analyzer services first and execution ones second, which is also
        /// the order they run in; a service that fails to build is logged and left out, and whether
        /// each one is enabled is decided later.
        /// </summary>
        private ICollection<ISolutionAnalyzer> CollectEnabledServiceAnalyzers()
        {
            IList<ISolutionAnalyzer> analyzers = new List<ISolutionAnalyzer>();
            foreach (DottestServiceReference reference in
              DottestServicesProvider.GetServiceReferences<ICodingStandardsSolutionAnalyzer>(GetType()))
            {
                try
                {
                    var service = DottestServicesProvider.GetService<ICodingStandardsSolutionAnalyzer>(GetType(), reference);
                    analyzers.Add(service);
                }
                catch (Exception e)
                {
                    LOG.Error("Initialization of following analyzer failed: " + reference, e);
                }
            }

            foreach (DottestServiceReference reference in
              DottestServicesProvider.GetServiceReferences<IExecutionSolutionAnalyzer>(GetType()))
            {
                try
                {
                    var service = DottestServicesProvider.GetService<IExecutionSolutionAnalyzer>(GetType(), reference);
                    analyzers.Add(service);
                }
                catch (Exception e)
                {
                    LOG.Error("Initialization of following analyzer failed: " + reference, e);
                }
            }
            return analyzers;
        }

        protected override void Dispose(bool disposing)
        {
            // IsDisposed is set first, so repeated calls do nothing; the analyzers the services
            // provider returns are disposed only when disposing is true.
            if (!IsDisposed)
            {
                IsDisposed = true;
                if (disposing)
                {
                    // dispose analyzers here
                    foreach (ISolutionAnalyzer analyzer in CollectEnabledServiceAnalyzers())
                    {
                        analyzer.Dispose();
                    }
                }
            }
        }
    }
}
