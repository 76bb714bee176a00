using System;
using Velvevio.Dottest.CommandLine.Common;
using Xunit;

namespace Velvevio.Dottest.Tool.App.Tests
{
    // Parses a command line as the program does.
    internal sealed class TestCommandLine : AbstractCommandLineProgram<ToolCommandLineInterface>
    {
        private TestCommandLine() : base("DotTest_Tests") { }

        public static ToolCommandLineInterface Parse(params string[] args)
        {
            return new TestCommandLine().GetCommandLine(args);
        }

        public static string Usage => new TestCommandLine().GetUsage();

        protected override int Execute(ToolCommandLineInterface commandLine)
        {
            throw new NotSupportedException();
        }
    }

    // One engine stand-in, started as the program starts it, shared by the tests of the Engine collection.
    public sealed class EngineFixture : IDisposable
    {
        internal readonly DottestJavaProcess Process;

        public EngineFixture()
        {
            Process = new DottestJavaProcess(TestCommandLine.Parse("-solution", "a.sln"));
            Process.Initialize();
        }

        public void Dispose()
        {
            Process.Dispose();
        }
    }

    [CollectionDefinition("Engine")]
    public sealed class EngineCollection : ICollectionFixture<EngineFixture>
    {
    }
}
