// Stand-in for the maker's VSTest analyzer service: enabled by dottest.execution.enabled in the test
// configuration; unit testing is never licensed here. Behind its caller's licence check it runs the
// tests of the projects in scope with `dotnet test` and reads their TRX results.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using com.velvevio.dottest.messages.results;
using Velvevio.Dottest.Common.Api;
using Velvevio.Dottest.Common.Api.Console;
using Velvevio.Dottest.Common.Api.Progress;
using Velvevio.Dottest.Solutions.Analyzer.Api;
using Velvevio.Dottest.Solutions.Analyzer.Api.Scope;
using Velvevio.Dottest.Solutions.Analyzer.Api.TestConfig.Rules;
using Velvevio.Dottest.Solutions.Builder;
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
        private static readonly XNamespace Trx = "http://microsoft.com/schemas/VisualStudio/TeamTest/2010";

        private IDictionary<string, ISet<string>> _relationTagsFilter;
        private ILeveledConsole _console;

        public static VSTestAnalyzerService Instance { get; } = new VSTestAnalyzerService();

        public event EventHandler<StaticCoverageCollectedEventArgs> StaticCoverageCollectedEvent;

        public bool IsEnabled { get; private set; }
        public bool IsUnitTestingLicensed => false;
        public AnalysisType AnalysisType => AnalysisType.UnitTesting;
        public TimeSpan AnalysisTime { get; private set; }

        public void ConfigureSession(IConfiguration configuration, IRulesTestConfig rulesConfig, ILeveledConsole console, ISetupProblemReporter reporter,
            string dottestCliDir, IDictionary<string, ISet<string>> relationTagsFilter)
        {
            IsEnabled = rulesConfig.GetBoolValue("dottest.execution.enabled", false);
            _relationTagsFilter = relationTagsFilter;
            _console = console;
        }

        // `dotnet test` on each project in scope, with a TRX logger into a temporary folder: only the tests of
        // tiaScope when it is given, and only those with a trait of the -testTagFilter tags when they are given.
        public VSTestAnalyzer.AnalysisResults AnalyzeSolution(ISolutionDefinition solution, ISolutionScopeComputer computer,
            ISolutionConfigurationDefinition solutionConfiguration, IEnumerable<string> tiaScope, ICollection<string> relationTags, IProgress progress)
        {
            var watch = Stopwatch.StartNew();
            var suites = new List<SerializableTestSuite>();
            var violations = new List<SerializableExecutionViolation>();
            string filter = string.Join("&", new[] { tiaScope?.Select(id => "FullyQualifiedName=" + id),
                    _relationTagsFilter?.SelectMany(tag => tag.Value.Select(value => tag.Key + "=" + value)) }
                .Where(group => group != null && group.Any()).Select(group => "(" + string.Join("|", group) + ")"));
            foreach (var project in computer.GetIncludedArtifacts().OfType<IProjectInfo>())
            {
                string trxFolder = Path.Combine(Path.GetTempPath(), "dottest-vstest", Guid.NewGuid().ToString("N"));
                string configuration = solutionConfiguration?.GetProjectConfiguration(project)?.ConfigurationName;
                _console.WriteLine("Running the tests of " + project.Location + " with dotnet test");
                DotnetCommandBuilder.Run("test \"" + project.Location + "\" -nologo" + (configuration == null ? string.Empty : " -c \"" + configuration + "\"") +
                    " --logger \"trx;LogFileName=results.trx\" --results-directory \"" + trxFolder + "\"" + (filter.Length == 0 ? string.Empty : " --filter \"" + filter + "\""), null);
                if (Directory.Exists(trxFolder))
                {
                    foreach (string trx in Directory.GetFiles(trxFolder, "*.trx"))
                    {
                        ReadTrx(XDocument.Load(trx), suites, violations);
                    }
                    Directory.Delete(trxFolder, true);
                }
            }
            AnalysisTime += watch.Elapsed;
            return new VSTestAnalyzer.AnalysisResults { Tests = suites, Violations = violations };
        }

        // A suite a test class, a test a test (id: its fully qualified name), a violation a failed test.
        private static void ReadTrx(XDocument trx, List<SerializableTestSuite> suites, List<SerializableExecutionViolation> violations)
        {
            var methods = trx.Descendants(Trx + "UnitTest").ToDictionary(test => (string)test.Attribute("id"), test => test.Element(Trx + "TestMethod"));
            foreach (var testClass in trx.Descendants(Trx + "UnitTestResult").Select(result => (Result: result, Method: methods[(string)result.Attribute("testId")]))
                         .GroupBy(run => (string)run.Method.Attribute("className")))
            {
                var suite = new SerializableTestSuite();
                suite.setId(testClass.Key);
                suite.setName(testClass.Key);
                var tests = new List<SerializableTest>();
                foreach (var (result, testMethod) in testClass)
                {
                    var test = new SerializableTest();
                    string method = (string)testMethod.Attribute("name");
                    test.setId(testClass.Key + "." + method);
                    test.setName(method);
                    test.setStatus((string)result.Attribute("outcome"));
                    test.setExecutionTime(TimeSpan.TryParse((string)result.Attribute("duration"), out TimeSpan time) ? (long)time.TotalMilliseconds : 0);
                    test.setParent(suite);
                    tests.Add(test);
                    if (test.getStatus() == "Failed")
                    {
                        var violation = new SerializableExecutionViolation();
                        violation.setTestCaseId(test.getId());
                        violation.setTestStatus(test.getStatus());
                        violation.setMessage((string)result.Descendants(Trx + "Message").FirstOrDefault());
                        violations.Add(violation);
                    }
                }
                suite.setChildren(tests.ToArray());
                suites.Add(suite);
            }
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
