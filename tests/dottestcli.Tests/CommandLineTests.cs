/*
 * Checks how the tool's command line is parsed, rejected, wrapped, copied, echoed and described in
 * usage text. Most tests parse through TestCommandLine.Parse, while the nested Program goes
 * through the full Run path to show that a rejected command line never reaches Execute. A parsed
 * ToolCommandLineInterface reports as SchemaId the sub-schema its switches selected.
 * ToolCommandLineInterfaceWrapper then makes paths absolute and empties the values that schema
 * does not use.
 */
using System.IO;
using System.Linq;
using Velvevio.Dottest.CommandLine;
using Velvevio.Dottest.CommandLine.Common;
using Xunit;

namespace Velvevio.Dottest.Tool.App.Tests
{
    public class CommandLineTests
    {
        // Runs as the program does, through the command-line program base.
        private sealed class Program : AbstractCommandLineProgram<ToolCommandLineInterface>
        {
            /// <summary>
            /// Set only when Execute runs, so it stays null when Run rejects the arguments first.
            /// </summary>
            public ToolCommandLineInterface Executed;

            public Program() : base("DotTest_Tests") { }

            protected override int Execute(ToolCommandLineInterface commandLine)
            {
                Executed = commandLine;
                return 0;
            }
        }

        private static ToolCommandLineInterface Parse(params string[] args)
        {
            return TestCommandLine.Parse(args);
        }

        /// <summary>
        /// Each row gives the expected schema id and then the arguments; the bare Help row shows
        /// that an empty command line selects Help.
        /// </summary>
        [Theory]
        [InlineData("Solution", "-solution", "a.sln", "-config", "X")]
        [InlineData("Project", "-project", "p.csproj")]
        [InlineData("WebSite", "-website", "d")]
        [InlineData("Coverage", "-runtimeCoverage", "d")]
        [InlineData("Cqa", "-channelId", "c", "-parentId", "12")]
        [InlineData("EncodePass", "-encodepass", "p")]
        [InlineData("ListConfigs", "-listconfigs")]
        [InlineData("Help", "-help")]
        [InlineData("Help")]
        public void PicksTheSubSchemaOfTheGivenSwitches(string schemaId, params string[] args)
        {
            Assert.Equal(schemaId, Parse(args).SchemaId);
        }

        [Fact]
        public void ReadsValuesOfTheirSwitches()
        {
            // Repeated -solution and -property switches collect into arrays in the order given,
            // while -config keeps a single value.
            var commandLine = Parse("-solution", "a.sln", "-solution", "b.sln", "-config", "X", "-property", "a=1", "-property", "b=2", "-nobuild");

            Assert.Equal(new[] { "a.sln", "b.sln" }, commandLine.Solutions);
            Assert.Equal("X", commandLine.Configurations);
            Assert.Equal(new[] { "a=1", "b=2" }, commandLine.Properties);
            Assert.True(commandLine.NoBuild);
            Assert.False(commandLine.Publish);
            // Switches that were not given read as an empty collection or as null.
            Assert.Empty(commandLine.Includes);
            Assert.Null(commandLine.Report);
            // -parentId is read as an integer, so "12" becomes DriverProcessId 12.
            Assert.Equal(12, Parse("-channelId", "c", "-parentId", "12").DriverProcessId);
        }

        /// <summary>
        /// The rows cover an unknown switch, a switch missing its value, a switch followed directly
        /// by another switch, switches of two schemas mixed, a non-integer -parentId and a bare
        /// argument.
        /// </summary>
        [Theory]
        [InlineData("-solution", "a.sln", "-bogus")]
        [InlineData("-solution")]
        [InlineData("-config", "-solution", "a.sln")]
        [InlineData("-solution", "a.sln", "-encodepass", "p")]
        [InlineData("-channelId", "c", "-parentId", "twelve")]
        [InlineData("stray")]
        public void RejectsAWrongCommandLineBeforeAnythingStarts(params string[] args)
        {
            Assert.Throws<CommandLineException>(() => Parse(args));

            // Run must return non-zero and leave Executed null, which shows the failure stops the
            // program before Execute.
            var program = new Program();
            Assert.NotEqual(0, program.Run(args));
            Assert.Null(program.Executed);
        }

        [Fact]
        public void WrapperResolvesPathsAndDropsWhatTheSchemaDoesNotUse()
        {
            // A -config value that is a file name becomes a full path against the current
            // directory, and so do the -settings and -solution values.
            var withFile = ToolCommandLineInterfaceWrapper.Create(Parse("-solution", "a.sln", "-config", "my.properties", "-settings", "s.properties"));
            Assert.Equal(Path.GetFullPath("my.properties"), withFile.Configurations);
            Assert.Equal(new[] { Path.GetFullPath("s.properties") }, withFile.Settings);
            Assert.Equal(new[] { Path.GetFullPath("a.sln") }, withFile.Solutions);

            Assert.Equal("builtin://Recommended", ToolCommandLineInterfaceWrapper.Create(Parse("-solution", "a.sln", "-config", "builtin://Recommended")).Configurations);

            // The EncodePass schema drops properties and settings; ListConfigs drops includes but
            // keeps properties.
            var encodePass = ToolCommandLineInterfaceWrapper.Create(Parse("-encodepass", "p"));
            Assert.Empty(encodePass.Properties);
            Assert.Empty(encodePass.Settings);

            var listConfigs = ToolCommandLineInterfaceWrapper.Create(Parse("-listconfigs", "-property", "a=b"));
            Assert.Empty(listConfigs.Includes);
            Assert.Equal(new[] { "a=b" }, listConfigs.Properties);
        }

        [Fact]
        public void CopyChangesIndependentlyOfTheOriginal()
        {
            var original = Parse("-solution", "a.sln", "-property", "pass=secret");
            // The copy constructor gives the copy its own values, so replacing the copy's
            // properties leaves the original untouched while the schema id carries over.
            var copy = new ToolCommandLineInterface(original);

            copy.GetValues().SetMultipleValues("property", new object[] { "pass=*****" });

            Assert.Equal(new[] { "pass=*****" }, copy.Properties);
            Assert.Equal(new[] { "pass=secret" }, original.Properties);
            Assert.Equal("Solution", copy.SchemaId);
        }

        [Fact]
        public void InvocationLeavesOutHiddenSwitches()
        {
            var builder = new ParagraphsBuilder();
            // "settings" is passed as hidden, so that switch and its value are left out of the
            // echoed line; a value containing a space is quoted.
            Parse("-solution", "a b.sln", "-settings", "s.properties", "-nobuild").GetValues().AppendCurrentInvocation(builder, new[] { "settings" });

            Assert.Equal("Command line: -solution \"a b.sln\" -nobuild", builder.ToString().Trim());
        }

        [Fact]
        public void UsageShowsVisibleSchemasAndSwitchesOnly()
        {
            // Usage lists visible schemas and switches only. The EncodePass description and the
            // -channelId, -disablescm and -task switches are hidden, and the solutions description
            // comes before the projects one.
            string usage = TestCommandLine.Usage;

            Assert.Contains("Analyzes solutions.", usage);
            Assert.Contains("-solution PATH", usage);
            Assert.Contains("Reports coverage", usage);
            Assert.DoesNotContain("Encrypts a password.", usage);
            Assert.DoesNotContain("-channelId", usage);
            Assert.DoesNotContain("-disablescm", usage);
            Assert.DoesNotContain("-task", usage);
            Assert.True(usage.IndexOf("Analyzes solutions.") < usage.IndexOf("Analyzes projects."));
        }
    }
}
