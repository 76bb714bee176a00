using System;
using System.IO;
using System.Linq;
using com.velvevio.dottest.messages.configuration;
using Velvevio.Dottest.Common.Progress;
using Velvevio.Dottest.Rules.Manifest.API;
using Velvevio.Dottest.Solutions.Impl;
using Velvevio.Dottest.Tool.App.Solutions;
using Velvevio.Dottest.Tool.App.TestConfig.Rules;
using Xunit;

namespace Velvevio.Dottest.Tool.App.Tests
{
    [Collection("Engine")]
    public class AnalysisTests
    {
        private readonly EngineFixture _engine;
        private int _rulesEnabled;

        public AnalysisTests(EngineFixture engine)
        {
            _engine = engine;
        }

        // The builtin test configuration, as the engine finds it.
        private ToolRulesTestConfig RulesConfig()
        {
            var request = new TestConfigurationsRequestMessage();
            request.setBuiltinConfigsDir(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "configs", "builtin"));
            request.getConfigurationUrls().add("builtin://Recommended");
            var response = _engine.Process.SendRequestWaitForResponse<TestConfigurationsRequestMessage, TestConfigurationsResponseMessage>(
                request, TimeSpan.FromMinutes(1), DummyProgress.Instance);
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
                _rulesEnabled = analyzer.RunSummary.StandardsRulesEnabled;
            }
            return text.ToString();
        }

        [Fact]
        public void TodoViolationsReachTheReportWithTheFilesInScope()
        {
            string sample = TestFiles.CopyData("Sample");

            var report = _engine.Report(() => Analyze(Path.Combine(sample, "Sample.sln"), new[] { "-nobuild" }));

            Assert.Equal(1, _rulesEnabled);
            Assert.Equal(4, _engine.LastReport.getFilesInScope());
            Assert.Equal(4, _engine.LastReport.getReportedStaticAnalysisViolations());
            var calc = report.Descendants("violation").Where(v => v.Attribute("file").Value.EndsWith("Calc.cs")).ToList();
            Assert.Equal(new[] { "5", "8" }, calc.Select(v => v.Attribute("line").Value));
            Assert.All(calc, v => Assert.Equal("STANDIN.TODO", v.Attribute("rule").Value));
            Assert.All(calc, v => Assert.Equal("ProjA", v.Attribute("project").Value));
            Assert.Contains("overflow", calc[0].Value);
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
            _engine.Report(() => console = Analyze(TestFiles.Data("Sample/Sample.sln"), switches.Concat(new[] { "-nobuild" }).ToArray()));

            Assert.Contains(message, console);
            Assert.Equal(violations, _engine.LastReport.getReportedStaticAnalysisViolations());
        }

        [Fact]
        public void NoBuildSwitchAndSettingSkipTheBuild()
        {
            EngineFixture.ResetBuilders();
            string sample = TestFiles.CopyData("Sample");
            string solution = Path.Combine(sample, "Sample.sln");
            string assembly = Path.Combine(sample, "ProjA", "bin", "Debug", "net10.0", "ProjA.dll");

            _engine.Report(() => Analyze(solution, new[] { "-nobuild" }));
            _engine.Report(() => Analyze(solution, new string[0], "dottest.build.nobuild=true"));
            Assert.False(File.Exists(assembly));

            _engine.Report(() => Analyze(solution, new string[0]));
            Assert.True(File.Exists(assembly));
        }
    }
}
