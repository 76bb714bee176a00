// Stand-in for the maker's analysis driver: the listeners an analyzer reports its results to.
using System.Collections.Generic;
using com.velvevio.dottest.messages.results;
using Velvevio.Dottest.CodingStandards.Common.Api;
using Velvevio.Dottest.CodingStandards.Common.Api.Violations;
using Velvevio.Dottest.CodingStandards.Driver.Common.Results;
using Velvevio.Dottest.Common.Api.Console;
using Velvevio.Dottest.Solutions;
using Velvevio.Dottest.UnitTests.Api.Model;

namespace Velvevio.Dottest.CodingStandards.Driver.Common
{
    public interface ICheckerDriverListener
    {
        void AfterExceptionReported(ICollection<CheckerExceptionResult> result);
        void AfterViolationReported(ICollection<IRunnerViolation> violations);
        void AfterConsoleMessagePosted(string message, MessageType type, MessageSeverity severity);
        void AfterFilesChecked(ICollection<DriverFileResource> resources);
        void AfterProgressChanged(int ticks);
        void AfterMetricsResultsReported(string resultsFile);
        void AfterRoslynRulesResultsReported(string resultsFile);
        void AfterMachineLearningAnalysisCompleted(string resultsFile);
        void AfterSetupProblem(string problemType, int problemSeverity, string problemMessage, string[] problemErrors = null);
    }

    public interface IExecutionDriverListener
    {
        void AfterTestsExecuted(IArtifact sln, IEnumerable<TestSuiteDefinition> tests);
        void AfterTestsDiscovered(IEnumerable<SerializableTestSuite> tests, IEnumerable<SerializableExecutionViolation> executionViolations);
        void AfterStaticCoverageComputed(IEnumerable<string> staticCoverageFiles, bool isMergeMode, bool isCollectStaticCoverageMode);
        void ComputeDynamicCoverage(string[] dynamicCoverageDirs);
    }
}
