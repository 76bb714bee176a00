// Stand-in for the maker's analyzer API: the analyzers a solution is run through, as services.
using System;
using System.Collections.Generic;
using Velvevio.Dottest.CodingStandards.Common.Api.Config;
using Velvevio.Dottest.CodingStandards.Driver.Common;
using Velvevio.Dottest.Common.Api;
using Velvevio.Dottest.Common.Api.Console;
using Velvevio.Dottest.Common.Api.Progress;
using Velvevio.Dottest.Solutions.Analyzer.Api.Scope;
using Velvevio.Dottest.Solutions.Analyzer.Api.TestConfig.Rules;
using Velvevio.Dottest.Tool.Common.Enums;
using Velvevio.Dottest.Tool.Common.SetupProblems;

namespace Velvevio.Dottest.Solutions.Analyzer.Api
{
    public enum AnalysisType
    {
        CodingStandards,
        FlowAnalysis,
        UnitTesting
    }

    public interface ISolutionAnalyzer : IDisposable
    {
        bool IsEnabled { get; }
        AnalysisType AnalysisType { get; }
        TimeSpan AnalysisTime { get; }
        void Uninitialize(IProgress progress);
    }

    public interface ICodingStandardsSolutionAnalyzer : ISolutionAnalyzer
    {
        bool IsInitializable { get; }
        PerformanceLimits PerformanceLimits { get; }
        ProblemsCollector ProblemsCollector { get; }
        IEnumerable<RuleInfo> EnabledRules { get; }

        // False, with the problems, when the analyzer cannot run on this machine.
        bool RunPrerequisitiesCompleted(out IEnumerable<KeyValuePair<ToolSetupProblemType, string>> reportingIssues);

        void Initialize(IConfiguration configuration, IRulesTestConfig rulesConfig, ICheckerDriverListener listener, ILeveledConsole console, IProgress progress);

        void AnalyzeSolution(ISolutionDefinition solution, ISolutionScopeComputer computer, ISolutionConfigurationDefinition solutionConfiguration,
            ICheckerDriverListener listener, ILeveledConsole console, IProgress progress);
    }

    public interface IExecutionSolutionAnalyzer : ISolutionAnalyzer
    {
        string CoverageScopeFilePath { get; }

        void Initialize(IConfiguration configuration, IRulesTestConfig rulesConfig, IExecutionDriverListener listener, ILeveledConsole console, IProgress progress);

        void AnalyzeSolution(ISolutionDefinition solution, ISolutionScopeComputer computer, ISolutionConfigurationDefinition solutionConfiguration,
            IExecutionDriverListener listener, ILeveledConsole console, ICollection<string> relationTags, ISetupProblemReporter reporter, IProgress progress);
    }

    public sealed class PerformanceLimits
    {
        public bool PerformanceLimitsEnabled { get; set; }
        public int MaxParallelJobsLimit { get; set; }
    }

    // The rules an analyzer turned off because a project in scope does not support them: the
    // stand-in analyzer's one rule supports every project.
    public sealed class ProblemsCollector
    {
        public IEnumerable<string> GetIncompatibleRulesCopy()
        {
            return new string[0];
        }
    }
}
