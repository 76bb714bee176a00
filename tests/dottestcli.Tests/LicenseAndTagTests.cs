/*
 * Two groups of tests. The first checks that LicenseManager refuses a run when the shared engine
 * grants no licence, with console text sent to a file through PresentationLayer. The second checks
 * that repeated -testTagFilter switches are parsed into one tag-to-values map.
 */
using System.IO;
using System.Linq;
using Velvevio.Dottest.Common.Progress;
using Velvevio.Dottest.Tool.App.CommandLine;
using Velvevio.Dottest.Tool.App.License;
using Velvevio.Dottest.Tool.App.UI;
using Xunit;

namespace Velvevio.Dottest.Tool.App.Tests
{
    [Collection("Engine")]
    public class LicenseManagerTests
    {
        private readonly EngineFixture _engine;

        public LicenseManagerTests(EngineFixture engine)
        {
            _engine = engine;
        }

        /// <summary>
        /// The refusal message depends on isCqa: false prints the command-line mode message, true
        /// prints the features message. Coverage stays unlicensed in both cases.
        /// </summary>
        [Theory]
        [InlineData(false, "Command line mode is not licensed.")]
        [InlineData(true, "Features required to run the analysis are not licensed.")]
        public void CheckForLicenseRefusesWithTheEngineStandIn(bool isCqa, string message)
        {
            string output = Path.Combine(TestFiles.NewFolder(), "console.txt");
            using (var layer = new PresentationLayer(output))
            {
                layer.Reinitialize();
                var manager = new LicenseManager(_engine.Process, layer, true, isCqa, new java.util.Properties());

                Assert.False(manager.CheckForLicense(DummyProgress.Instance));
                Assert.False(manager.IsCoverageLicensed);
            }
            Assert.Contains(message, File.ReadAllText(output));
        }
    }

    public class TestTagFilterParserTests
    {
        [Fact]
        public void RepeatedTagsAreMergedAndWrongOnesRejected()
        {
            // Tag keys are merged without regard to case and stored lower-cased: Req=1,2 and req=3
            // become req with 1, 2 and 3, beside task with T.
            var filter = new TestTagFilterParser().GetRelationTagsFilter(ToolCommandLineInterfaceWrapper.Create(
                TestCommandLine.Parse("-solution", "a.sln", "-testTagFilter", "Req=1,2", "-testTagFilter", "req=3", "-testTagFilter", "task=T")));

            Assert.Equal(new[] { "req", "task" }, filter.Keys.OrderBy(k => k));
            Assert.Equal(new[] { "1", "2", "3" }, filter["req"].OrderBy(v => v));
            // With no filter switch the result is null, not an empty map. A value without '='
            // throws TestTagFilterSyntaxException.
            Assert.Null(new TestTagFilterParser().GetRelationTagsFilter(ToolCommandLineInterfaceWrapper.Create(TestCommandLine.Parse("-solution", "a.sln"))));
            Assert.Throws<TestTagFilterSyntaxException>(() => new TestTagFilterParser().GetRelationTagsFilter(
                ToolCommandLineInterfaceWrapper.Create(TestCommandLine.Parse("-solution", "a.sln", "-testTagFilter", "req"))));
        }
    }
}
