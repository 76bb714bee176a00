using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.velvevio.dottest.messages.report;
using Ionic.Zip;
using Velvevio.Dottest.Common.Progress;
using Velvevio.Dottest.Tool.App.Coverage;
using Xunit;

namespace Velvevio.Dottest.Tool.App.Tests
{
    [Collection("Engine")]
    public class CoverageTests
    {
        private readonly EngineFixture _engine;
        /// <summary>
        /// A new folder for each test, because xUnit creates a new class instance for every test.
        /// </summary>
        private readonly string _folder = TestFiles.NewFolder();

        public CoverageTests(EngineFixture engine)
        {
            _engine = engine;
            string source = Path.Combine(_folder, "Calc.cs");
            Directory.CreateDirectory(Path.Combine(_folder, "static"));
            File.WriteAllText(Path.Combine(_folder, "static", "static.xml"),
                "<coverage><file path=\"" + source + "\"><line n=\"5\"/><line n=\"7\"/><line n=\"8\"/></file></coverage>");
            Directory.CreateDirectory(Path.Combine(_folder, "runtime"));
            File.WriteAllLines(Path.Combine(_folder, "runtime", "run.txt"), new[] { source + ":5", source + ":8", Path.Combine(_folder, "Other.cs") + ":1" });
            Zip(Path.Combine(_folder, "static.zip"), Path.Combine(_folder, "static", "static.xml"));
            Zip(Path.Combine(_folder, "run.data"), Path.Combine(_folder, "runtime", "run.txt"));
        }

        private static void Zip(string archive, string file)
        {
            using (var zip = new ZipFile())
            {
                // An empty directory path puts the file at the archive root instead of under its
                // full folder path.
                zip.AddFile(file, string.Empty);
                zip.Save(archive);
            }
        }

        private GenerateReportResponseMessage Import(StringWriter console, params string[] switches)
        {
            GenerateReportResponseMessage response = null;
            // response is assigned inside the action, so the importer's own response is returned,
            // not the engine's generated report.
            _engine.Report(() => response = CoverageImporter.RunImportCoverage(_engine.Process, TestCommandLine.Parse(switches.Select(s => s.Replace("DIR", _folder)).ToArray()),
                EngineLinkTests.Console(console), DummyProgress.Instance, true, TimeSpan.FromMinutes(1)));
            return response;
        }

        /// <summary>
        /// Each row combines an XML file, a zip or a folder for static data with a zip or a folder
        /// for runtime data, and all must give 3 coverable and 2 covered lines.
        /// </summary>
        [Theory]
        [InlineData("DIR/static/static.xml", "DIR/run.data")]
        [InlineData("DIR/static.zip", "DIR/runtime")]
        [InlineData("DIR/static", "DIR/run.data")]
        public void StaticAndRuntimeDataGiveTheCoverageFigures(string staticCoverage, string runtimeCoverage)
        {
            var response = Import(new StringWriter(), "-runtimeCoverage", runtimeCoverage, "-staticCoverage", staticCoverage);

            Assert.Equal(3, response.getCoverableLines());
            Assert.Equal(2, response.getCoveredLines());
        }

        [Fact]
        public void InvalidPathsAreReported()
        {
            var noStatic = new StringWriter();
            // A missing static path is reported on the console and leaves nothing coverable; a
            // missing runtime path keeps the 3 static lines but none covered.
            var response = Import(noStatic, "-runtimeCoverage", "DIR/run.data", "-staticCoverage", "DIR/missing.xml");
            Assert.Contains("Invalid static coverage path", noStatic.ToString());
            Assert.Equal(0, response.getCoverableLines());

            var noRuntime = new StringWriter();
            response = Import(noRuntime, "-runtimeCoverage", "DIR/missing.data", "-staticCoverage", "DIR/static/static.xml");
            Assert.Contains("Invalid runtime coverage path", noRuntime.ToString());
            Assert.Equal(3, response.getCoverableLines());
            Assert.Equal(0, response.getCoveredLines());
        }
    }

    public class ExportedStaticCoverageTests
    {
        [Fact]
        public void ExportsToTheGivenFileWithTheScopeFileBesideIt()
        {
            string folder = TestFiles.NewFolder();
            string coverage = Path.Combine(folder, "coverage.xml");
            string scope = Path.Combine(folder, "scope.txt");
            File.WriteAllText(coverage, "<coverage/>");
            File.WriteAllText(scope, "scope");
            string target = Path.Combine(folder, "export", "static.xml");
            var console = new StringWriter();

            // Exporting twice to the same target makes the second call warn that it overwrites the
            // file, and the scope file is copied beside the target.
            new ExportedStaticCoverageReporter().ExportStaticCoverageInformation(coverage, target, new List<string> { scope }, EngineLinkTests.Console(console));
            new ExportedStaticCoverageReporter().ExportStaticCoverageInformation(coverage, target, new List<string> { scope }, EngineLinkTests.Console(console));

            Assert.Equal("<coverage/>", File.ReadAllText(target));
            Assert.True(File.Exists(Path.Combine(folder, "export", "scope.txt")));
            Assert.Contains("already exists and will be overwritten", console.ToString());
        }

        [Fact]
        public void ExportsToTheDefaultFolderWhenNoFileIsGiven()
        {
            string coverage = Path.Combine(TestFiles.NewFolder(), "coverage.xml");
            // A fresh GUID makes the content unique, so Single can pick this test's file out of
            // any others in the shared default folder.
            File.WriteAllText(coverage, "<coverage marker=\"" + Guid.NewGuid() + "\"/>");
            var console = new StringWriter();

            new ExportedStaticCoverageReporter().ExportStaticCoverageInformation(coverage, null, new List<string>(), EngineLinkTests.Console(console));

            string exported = Directory.GetFiles(CoverageImporter.GetDefaultStaticCoverageDir(), "static_coverage_*.xml")
                .Single(f => File.ReadAllText(f) == File.ReadAllText(coverage));
            // The file is deleted before the assertion so the shared folder does not keep it even
            // if the assertion fails.
            File.Delete(exported);
            Assert.Contains(exported, console.ToString());
        }
    }
}
