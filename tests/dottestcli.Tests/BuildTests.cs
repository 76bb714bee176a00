/*
 * Builds copied sample solutions through the shared engine process and checks the report.xml the
 * engine writes for each build. Build resolves the one solution in a container and computes its
 * scope. It then runs SolutionBuildUtil.BuildSolution for the first solution configuration inside
 * EngineFixture.Report, so the engine's reports are initialized before the build and generated
 * after it. Settings are passed as key=value strings.
 */
using System.IO;
using System.Linq;
using Velvevio.Dottest.Common.Progress;
using Velvevio.Dottest.Solutions;
using Velvevio.Dottest.Solutions.Analyzer.Common.Scope;
using Velvevio.Dottest.Solutions.Impl;
using Velvevio.Dottest.Tool.App.Solutions;
using Xunit;

namespace Velvevio.Dottest.Tool.App.Tests
{
    [Collection("Engine")]
    public class BuildTests
    {
        private readonly EngineFixture _engine;

        public BuildTests(EngineFixture engine)
        {
            _engine = engine;
        }

        private System.Xml.Linq.XDocument Build(string solutionPath, params string[] settings)
        {
            // Single throws unless the container built from this one path has exactly one child,
            // and the cast expects that child to be a solution info.
            var info = (ISolutionInfo)SolutionsFactory.CreateContainer(new[] { solutionPath }).Children.Single();
            var solution = info.ResolveSolution(DummyProgress.Instance);
            var computer = new SolutionScopeComputer(solution);
            computer.Initialize(DummyProgress.Instance);
            // Only the first solution configuration is built; if there is none, First throws.
            var configuration = solution.GetSolutionConfigurationInfos().First().Resolve();
            return _engine.Report(() => SolutionBuildUtil.BuildSolution(solution, computer, configuration, ScopeTests.Settings(settings),
                _engine.Process, EngineLinkTests.Console(new StringWriter()), DummyProgress.Instance));
        }

        [Fact]
        public void SampleSolutionBuildsWithTheDotnetBuilder()
        {
            string sample = TestFiles.CopyData("Sample");
            string log = Path.Combine(sample, "logs", "build.log");

            var report = Build(Path.Combine(sample, "Sample.sln"), "dottest.build.output_full_path=" + log);

            // No problem elements means the build passed; the assembly check looks at the Debug
            // net10.0 output, and the log check shows the dotnet builder ran.
            Assert.Empty(report.Descendants("problem"));
            Assert.True(File.Exists(Path.Combine(sample, "ProjA", "bin", "Debug", "net10.0", "ProjA.dll")));
            Assert.Contains("dotnet build", File.ReadAllText(log));
        }

        [Fact]
        public void CompileErrorIsReportedAsABuildProblem()
        {
            var problem = Build(Path.Combine(TestFiles.CopyData("Broken"), "Broken.sln")).Descendants("problem").Single();

            Assert.Equal("BE", problem.Attribute("type").Value);
            Assert.Contains("failed", problem.Attribute("message").Value);
            Assert.Contains(problem.Elements("error"), e => e.Value.Contains("Bad.cs") && e.Value.Contains("missing"));
        }

        [Fact]
        public void BuilderIdThatIsNotRegisteredLeavesNoBuilder()
        {
            string solution = Path.Combine(TestFiles.CopyData("Sample"), "Sample.sln");
            Assert.Empty(Build(solution).Descendants("problem"));

            // The same solution builds cleanly without settings, so the single problem here comes
            // from the builder_id value alone.
            var problem = Build(solution, "dottest.build.builder_id=visualstudio").Descendants("problem").Single();

            Assert.Equal(Resources.Messages.BUILDERS_MISSING, problem.Attribute("message").Value);
        }
    }
}
