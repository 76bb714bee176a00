// Stand-in for the maker's VSTest analyzer service: enabled by dottest.execution.enabled in the test
// configuration; unit testing is never licensed here, so it runs no tests.
using System;
using System.Collections.Generic;
using com.velvevio.dottest.messages.results;
using Velvevio.Dottest.Common.Api;
using Velvevio.Dottest.Common.Api.Console;
using Velvevio.Dottest.Common.Api.Progress;
using Velvevio.Dottest.Solutions.Analyzer.Api;
using Velvevio.Dottest.Solutions.Analyzer.Api.Scope;
using Velvevio.Dottest.Solutions.Analyzer.Api.TestConfig.Rules;
using Velvevio.Dottest.Tool.Common.SetupProblems;

namespace Velvevio.Dottest.Solutions.Analyzer.VSTest
{
    public sealed class StaticCoverageCollectedEventArgs : EventArgs
    {
        public StaticCoverageCollectedEventArgs(string coverageFilePath)
        {
            CoverageFilePath = coverageFilePath;
        }

        public string CoverageFilePath { get; }
    }

    public static class VSTestAnalyzer
    {
        public sealed class AnalysisResults
        {
            public IEnumerable<SerializableTestSuite> Tests { get; set; } = new List<SerializableTestSuite>();
            public IEnumerable<SerializableExecutionViolation> Violations { get; set; } = new List<SerializableExecutionViolation>();
            public string DynamicCoverageDirectory { get; set; }
        }
    }

    public sealed class VSTestAnalyzerService : ISolutionAnalyzer
    {
        public static VSTestAnalyzerService Instance { get; } = new VSTestAnalyzerService();

        public event EventHandler<StaticCoverageCollectedEventArgs> StaticCoverageCollectedEvent;

        public bool IsEnabled { get; private set; }
        public bool IsUnitTestingLicensed => false;
        public AnalysisType AnalysisType => AnalysisType.UnitTesting;
        public TimeSpan AnalysisTime => TimeSpan.Zero;

        public void ConfigureSession(IConfiguration configuration, IRulesTestConfig rulesConfig, ILeveledConsole console, ISetupProblemReporter reporter,
            string dottestCliDir, IDictionary<string, ISet<string>> relationTagsFilter)
        {
            IsEnabled = rulesConfig.GetBoolValue("dottest.execution.enabled", false);
        }

        // No tests run without a unit-testing licence.
        public VSTestAnalyzer.AnalysisResults AnalyzeSolution(ISolutionDefinition solution, ISolutionScopeComputer computer,
            ISolutionConfigurationDefinition solutionConfiguration, IEnumerable<string> tiaScope, ICollection<string> relationTags, IProgress progress)
        {
            return IsUnitTestingLicensed ? new VSTestAnalyzer.AnalysisResults() : null;
        }

        public void Uninitialize(IProgress progress)
        {
            IsEnabled = false;
        }

        public void Dispose()
        {
        }
    }
}
