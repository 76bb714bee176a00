/*
 * Holds the shared harness for engine tests: a parser for the real command line, and one engine
 * process reused by every test in the Engine collection. EngineFixture starts the process from a
 * parsed solution command line and then starts the services framework. Report sets the report
 * location to a new folder, initializes reports, runs the action, generates the report and loads
 * report.xml from that folder.
 */
using System;
using System.IO;
using System.Xml.Linq;
using com.velvevio.dottest.messages;
using com.velvevio.dottest.messages.localsettings;
using com.velvevio.dottest.messages.report;
using Velvevio.Dottest.CommandLine.Common;
using Velvevio.Dottest.Common.Progress;
using Xunit;

// The program keeps process-wide state (console, return code, settings context): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Velvevio.Dottest.Tool.App.Tests
{
    // Parses a command line as the program does.
    internal sealed class TestCommandLine : AbstractCommandLineProgram<ToolCommandLineInterface>
    {
        private TestCommandLine() : base("DotTest_Tests") { }

        public static ToolCommandLineInterface Parse(params string[] args)
        {
            // GetCommandLine only parses, so Execute is not reached.
            return new TestCommandLine().GetCommandLine(args);
        }

        public static string Usage => new TestCommandLine().GetUsage();

        protected override int Execute(ToolCommandLineInterface commandLine)
        {
            // Reached only if something runs the program, which the parse and usage helpers do
            // not.
            throw new NotSupportedException();
        }
    }

    // One engine stand-in, started as the program starts it, shared by the tests of the Engine collection.
    public sealed class EngineFixture : IDisposable
    {
        internal readonly DottestJavaProcess Process;

        public EngineFixture()
        {
            // The process is initialized first, and the framework is given to the services
            // provider before Init and Start.
            Process = new DottestJavaProcess(TestCommandLine.Parse("-solution", "a.sln"));
            Process.Initialize();
            var framework = new Velvevio.Osgi.Framework.FrameworkImpl(new[] { "bundles" });
            Velvevio.Dottest.Services.DottestServicesProvider.Framework = framework;
            framework.Init();
            framework.Start();
        }

        /// <summary>
        /// Holds the response of the latest Report call and is replaced on each call.
        /// </summary>
        internal GenerateReportResponseMessage LastReport { get; private set; }

        public void Dispose()
        {
            Process.Dispose();
        }

        // The engine's report.xml of what the action sends it, written into a new folder.
        internal XDocument Report(Action action)
        {
            string folder = TestFiles.NewFolder();
            var settings = new LocalSettingsRequestMessage();
            // report.location is sent as a command-line setting before the reports are
            // initialized, so report.xml lands in this call's folder.
            settings.getCommandLineSettings().add(new StringPair("report.location", folder));
            var timeout = TimeSpan.FromMinutes(1);
            Process.SendRequestWaitForResponse<LocalSettingsRequestMessage, LocalSettingsResponseMessage>(settings, timeout, DummyProgress.Instance);
            Process.SendRequestWaitForResponse<InitializeReportsRequestMessage, InitializeReportsResponseMessage>(new InitializeReportsRequestMessage(), timeout);
            action();
            LastReport = Process.SendRequestWaitForResponse<GenerateReportRequestMessage, GenerateReportResponseMessage>(new GenerateReportRequestMessage(), timeout);
            return XDocument.Load(Path.Combine(folder, "report.xml"));
        }
    }

    /// <summary>
    /// Ties the Engine collection name used by the test classes to EngineFixture, so xUnit creates
    /// one fixture for all of them and disposes it at the end.
    /// </summary>
    [CollectionDefinition("Engine")]
    public sealed class EngineCollection : ICollectionFixture<EngineFixture>
    {
    }
}
