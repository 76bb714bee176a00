/*
 * Runs dottestcli's solution analysis and unit-test path against one shared engine process, then
 * checks what reaches the engine's report. Each test wraps its work in _engine.Report and checks
 * both the XML that call returns and the counts in _engine.LastReport. Analyze builds a
 * SolutionsAnalyzer and captures its console text. RunTests instead walks the unit-testing path
 * step by step, reaching the analyzer's non-public methods through reflection. RulesConfig asks
 * the engine for a test configuration first, so every run uses the configuration file the engine
 * resolves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using com.velvevio.dottest.messages.configuration;
using Velvevio.Dottest.Common.Progress;
using Velvevio.Dottest.Foundation.ReturnCodes;
using Velvevio.Dottest.Parser;
using Velvevio.Dottest.Rules.Manifest.API;
using Velvevio.Dottest.Solutions;
using Velvevio.Dottest.Solutions.Analyzer.VSTest;
using Velvevio.Dottest.Solutions.Impl;
using Velvevio.Dottest.Symbols.Localizers;
using Velvevio.Dottest.Tool.App.CommandLine;
using Velvevio.Dottest.Tool.App.SetupProblems;
using Velvevio.Dottest.Tool.App.Solutions;
using Velvevio.Dottest.Tool.App.TestConfig.Rules;
using Velvevio.Dottest.Tool.Common.Exceptions;
using Velvevio.Dottest.UnitTests.Api.Model;
using Xunit;

namespace Velvevio.Dottest.Tool.App.Tests
{
    /// <summary>
    /// Being in the xUnit collection named Engine makes these tests run one at a time and share a
    /// single EngineFixture, so every test talks to the same engine.
    /// </summary>
    [Collection("Engine")]
    public class AnalysisTests
    {
        private readonly EngineFixture _engine;
        /// <summary>
        /// Written by Analyze from the run summary and read by the same test right after; xUnit
        /// makes a new AnalysisTests instance per test, so the value never carries between tests.
        /// </summary>
        private int _rulesEnabled;

        public AnalysisTests(EngineFixture engine)
        {
            _engine = engine;
        }

        // A test configuration (the builtin one unless named), as the engine finds it.
        private ToolRulesTestConfig RulesConfig(string url = "builtin://Recommended")
        {
            var request = new TestConfigurationsRequestMessage();
            request.setBuiltinConfigsDir(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "configs", "builtin"));
            request.getConfigurationUrls().add(url);
            var response = _engine.Process.SendRequestWaitForResponse<TestConfigurationsRequestMessage, TestConfigurationsResponseMessage>(
                request, TimeSpan.FromMinutes(1), DummyProgress.Instance);
            // When the engine finds no file for the URL, it lists only the available names and
            // leaves getConfigurations empty, so there is nothing for get(0) to return.
            return new ToolRulesTestConfig((TestConfigurationMessagePart)response.getConfigurations().get(0), new IRule[0], new IRule[0]);
        }

        // Analyzes the solution with an analyzer made as DottestToolApp.CreateAnalyzer makes it; returns the console text.
        private string Analyze(string solution, string[] switches, params string[] settings)
        {
            var text = new StringWriter();
            var commandLine = TestCommandLine.Parse(new[] { "-solution", solution }.Concat(switches).ToArray());
            using (var analyzer = new SolutionsAnalyzer(commandLine, _engine.Process, ScopeTests.Settings(settings), RulesConfig(),
                       EngineLinkTests.Console(text), AppDomain.CurrentDomain.BaseDirectory, false))
            {
                analyzer.AnalyzeSolutionsContainer(SolutionsFactory.CreateContainer(new[] { solution }), DummyProgress.Instance);
                // Read before the using block disposes the analyzer.
                _rulesEnabled = analyzer.RunSummary.StandardsRulesEnabled;
            }
            return text.ToString();
        }

        [Fact]
        public void TodoViolationsReachTheReportWithTheFilesInScope()
        {
            string sample = TestFiles.CopyData("Sample");

            // The returned report is read as XML below; -nobuild analyzes without building, as
            // NoBuildSwitchAndSettingSkipTheBuild checks.
            var report = _engine.Report(() => Analyze(Path.Combine(sample, "Sample.sln"), new[] { "-nobuild" }));

            Assert.Equal(1, _rulesEnabled);
            Assert.Equal(4, _engine.LastReport.getFilesInScope());
            Assert.Equal(4, _engine.LastReport.getReportedStaticAnalysisViolations());
            var calc = report.Descendants("violation").Where(v => v.Attribute("file").Value.EndsWith("Calc.cs")).ToList();
            Assert.Equal(new[] { "5", "8" }, calc.Select(v => v.Attribute("line").Value));
            Assert.All(calc, v => Assert.Equal("STANDIN.TODO", v.Attribute("rule").Value));
            Assert.All(calc, v => Assert.Equal("ProjA", v.Attribute("project").Value));
            Assert.Contains("overflow", calc[0].Value);
            // Scope paths are written as the scope request gave them, so the expected path is
            // built with Path.Combine on the copied folder.
            Assert.Contains(report.Descendants("file"), f => f.Attribute("path").Value == Path.Combine(sample, "ProjB", "Util.cs"));
        }

        [Theory]
        [InlineData(4, "Using solution configuration \"Release\" with target platform \"Any CPU\".", "-solutionConfig", "release", "-targetPlatform", "Any CPU")]
        [InlineData(0, "'Debug' 'Any CPU'", "-solutionConfig", "Nope")]
        [InlineData(0, "Target platform was specified without a solution configuration.", "-targetPlatform", "x64")]
        [InlineData(4, "Using solution configuration \"Debug\" with target platform \"Any CPU\".", "-property", "unused=1")]
        public void SolutionConfigurationIsChosenFromTheSwitches(int violations, string message, params string[] switches)
        {
            string console = null;
            // The console text is assigned inside the lambda, so it is set once Report returns;
            // -nobuild is appended to every case's switches.
            _engine.Report(() => console = Analyze(TestFiles.Data("Sample/Sample.sln"), switches.Concat(new[] { "-nobuild" }).ToArray()));

            Assert.Contains(message, console);
            Assert.Equal(violations, _engine.LastReport.getReportedStaticAnalysisViolations());
        }

        [Fact]
        public void NoBuildSwitchAndSettingSkipTheBuild()
        {
            string sample = TestFiles.CopyData("Sample");
            string solution = Path.Combine(sample, "Sample.sln");
            // ProjA's Debug net10.0 assembly marks whether a build ran: it must be absent after
            // both no-build runs and present after the run without either.
            string assembly = Path.Combine(sample, "ProjA", "bin", "Debug", "net10.0", "ProjA.dll");

            _engine.Report(() => Analyze(solution, new[] { "-nobuild" }));
            // The setting dottest.build.nobuild=true, given with no switch, must skip the build
            // just as -nobuild does.
            _engine.Report(() => Analyze(solution, new string[0], "dottest.build.nobuild=true"));
            Assert.False(File.Exists(assembly));

            _engine.Report(() => Analyze(solution, new string[0]));
            Assert.True(File.Exists(assembly));
        }

        // Behind the unit-testing licence check: the solution resolved, its configuration and scope computed as
        // AbstractSolutionAnalyzer.AnalyzeSolution does, the VSTest session configured and the test impact and the VSTest
        // analyzer run as AnalyzeSolutionDefinition does; the console writes to text.
        private void RunTests(StringWriter text, string solution, params string[] switches)
        {
            var console = EngineLinkTests.Console(text);
            var commandLine = TestCommandLine.Parse(new[] { "-solution", solution }.Concat(switches).ToArray());
            var settings = ScopeTests.Settings();
            var rulesConfig = RulesConfig(TestFiles.Data("UnitTests/UnitTests.properties"));
            using (var analyzer = new SolutionsAnalyzer(commandLine, _engine.Process, settings, rulesConfig, console, AppDomain.CurrentDomain.BaseDirectory, false))
            {
                // Single throws unless the container has exactly one child; that child is resolved
                // to the solution definition the later calls take.
                var definition = ((ISolutionInfo)SolutionsFactory.CreateContainer(new[] { solution }).Children.Single()).ResolveSolution(DummyProgress.Instance);
                // The configuration comes first because ComputeSolutionScope takes it as an
                // argument.
                object configuration = Call(typeof(AbstractSolutionAnalyzer), analyzer, "InitializeConfiguration", definition, console);
                object scope = Call(typeof(AbstractSolutionAnalyzer), analyzer, "ComputeSolutionScope", definition, configuration, DummyProgress.Instance);
                VSTestAnalyzerService.Instance.ConfigureSession(settings, rulesConfig, console, new SetupProblemReporter(_engine.Process),
                    AppDomain.CurrentDomain.BaseDirectory, new TestTagFilterParser().GetRelationTagsFilter(commandLine));
                Assert.True(VSTestAnalyzerService.Instance.IsEnabled);
                // The engine answers every licence request with setLicensed(false) in
                // RefuseLicense, so VSTest is enabled while unit testing stays unlicensed.
                Assert.False(VSTestAnalyzerService.Instance.IsUnitTestingLicensed);

                // Test impact runs only when a reference report path was given; otherwise null
                // goes to RunVSTestAnalyzer in its place.
                object tiaScope = commandLine.TiaReferenceReportPath == null ? null : Call(typeof(SolutionsAnalyzer), analyzer, "RunTestImpact", definition);
                Call(typeof(SolutionsAnalyzer), analyzer, "RunVSTestAnalyzer", definition, scope, configuration, tiaScope, Call(typeof(SolutionsAnalyzer), analyzer, "GetRelationTags", DummyProgress.Instance), DummyProgress.Instance);
            }
        }

        /// <summary>
        /// Invokes a non-public instance method declared on declaringType. An exception thrown
        /// inside arrives wrapped in TargetInvocationException, which the last case of
        /// UnitTestsRunNarrowedByTagsAndTestImpact unwraps. A name that matches nothing makes
        /// GetMethod return null and the call fail.
        /// </summary>
        private static object Call(Type declaringType, SolutionsAnalyzer analyzer, string method, params object[] args)
        {
            return declaringType.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(analyzer, args);
        }

        [Fact]
        public void UnitTestsRunNarrowedByTagsAndTestImpact()
        {
            string tests = TestFiles.CopyData("UnitTests");
            string solution = Path.Combine(tests, "UnitTests.sln");
            string coverage = Path.Combine(tests, "coverage.xml");
            // An empty coverage document serves as -referenceCoverageFile for the test impact runs
            // below.
            File.WriteAllText(coverage, "<coverage/>");

            // With no filter all three tests run: two pass and one fails. The failure message,
            // looked up by test id, becomes the text of the failing test's element.
            var report = _engine.Report(() => RunTests(new StringWriter(), solution));
            Assert.Equal(3, _engine.LastReport.getTestCasesCount());
            Assert.Equal(2, _engine.LastReport.getPassedTestCasesCount());
            Assert.Equal(1, _engine.LastReport.getFailedTestCasesCount());
            Assert.Contains("Expected: 5", report.Descendants("test").Single(t => t.Attribute("id").Value == "ProjT.CalcTests.FailsOnPurpose").Value);

            // -testTagFilter pr=12 leaves only the test tagged with that pull request.
            report = _engine.Report(() => RunTests(new StringWriter(), solution, "-testTagFilter", "pr=12"));
            Assert.Equal(new[] { "ProjT.CalcTests.TaggedWithPullRequest" }, report.Descendants("test").Select(t => t.Attribute("id").Value));

            string reference = Path.Combine(tests, "reference.xml");
            // The engine lists every <test id> in the reference report as a test to execute, so
            // this reference narrows the run to AddsTwoNumbers.
            new XElement("report", new XElement("tests", new XElement("test", new XAttribute("id", "ProjT.CalcTests.AddsTwoNumbers")))).Save(reference);
            report = _engine.Report(() => RunTests(new StringWriter(), solution, "-referenceReportFile", reference, "-referenceCoverageFile", coverage));
            Assert.Equal(new[] { "ProjT.CalcTests.AddsTwoNumbers" }, report.Descendants("test").Select(t => t.Attribute("id").Value));

            var console = new StringWriter();
            // The .sln file is not XML, so the engine cannot load it as a reference report and
            // answers with isSuccessful left unset. The run must then fail with the critical test
            // impact exception, its console message and its return code.
            var error = Assert.Throws<TargetInvocationException>(() => RunTests(console, solution, "-referenceReportFile", solution, "-referenceCoverageFile", coverage));
            Assert.IsType<DotTestTiaCriticalException>(error.InnerException);
            Assert.Contains("Test Impact Analysis encountered an internal error.", console.ToString());
            Assert.Equal(DottestcliReturnCodes.DOTTESTCLI_TEST_IMPACT_CRITICAL_ERROR, DottestcliReturnCode.Instance.ReturnCode);
        }

        // The results listener sends executed xUnit suites to the engine: when the explorer knows no location
        // of a suite or of a parameterized test, and when the same fixture is reported again.
        [Fact]
        public void ExecutedSuitesWithoutLocationsAndRepeatedFixturesReachTheReport()
        {
            var locations = new Dictionary<string, KeyValuePair<AssemblyLocalizer, LocalizerExplorer>>
            {
                ["ProjT"] = new KeyValuePair<AssemblyLocalizer, LocalizerExplorer>(new AssemblyLocalizer("ProjT"), new LocalizerExplorer())
            };
            var listener = new JavaCheckerDriverListener(_engine.Process, null, locations);
            var solution = SolutionsFactory.CreateContainer(new[] { TestFiles.Data("UnitTests/UnitTests.sln") }).Children.Single();
            // Each call builds a new ProjT.CalcTests suite holding one passed test with the same
            // id; only IsParameterizedSuite differs.
            Func<bool, TestSuiteDefinition> suite = parameterized =>
            {
                var definition = new TestSuiteDefinition { Name = "ProjT.CalcTests", Assembly = "ProjT.dll", TestingFramework = UnitTestingFramework.XUnit, IsParameterizedSuite = parameterized };
                definition.Tests.Add(new TestDefinition { ParentSuite = definition, Id = "ProjT.CalcTests.Adds", Name = "Adds", MethodName = "Adds", Status = Status.PASSED });
                return definition;
            };

            // The same non-parameterized fixture twice, then a parameterized one, all handed over
            // in one AfterTestsExecuted call.
            var report = _engine.Report(() => listener.AfterTestsExecuted(solution, new[] { suite(false), suite(false), suite(true) }));

            var tests = report.Descendants("test").ToList();
            // Three copies of one test id must give three distinct ids, so the repeated fixture is
            // kept apart rather than merged. The test written last, from the parameterized suite,
            // must carry the suite's name.
            Assert.Equal(3, tests.Select(t => t.Attribute("id").Value).Distinct().Count());
            Assert.Equal("ProjT.CalcTests", tests.Last().Attribute("name").Value);
        }
    }
}
