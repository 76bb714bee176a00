/*
 * End-to-end tests that either run the tool app in-process with console output captured or start
 * the built exe under mono as a child process. Main runs the full Initialize, Run and Close
 * sequence and returns Run's exit code. BehindLicenceCheck runs the steps up to the licence check,
 * asserts that the check fails, then calls the licensed job directly and reads the result from the
 * shared return-code object. Tests work in a fresh copy of the Sample data, so files they write
 * leave the shipped data untouched.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Ionic.Zip;
using Velvevio.Dottest.Foundation.ReturnCodes;
using Xunit;

namespace Velvevio.Dottest.Tool.App.Tests
{
    // Each job of the program, started as Main starts it; the analyses and the coverage import
    // start behind the licence check, which the engine stand-in always refuses.
    [Collection("Engine")]
    public class ProgramTests
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets its own copy of the
        /// sample folder.
        /// </summary>
        private readonly string _sample = TestFiles.CopyData("Sample");

        /// <summary>
        /// Both Console.Out and Console.Error go into one writer, so the returned text keeps normal
        /// and error output in the order written. The finally block restores the real writers even
        /// if run throws; otherwise later tests would keep writing into this writer.
        /// </summary>
        private static string Captured(Func<int> run, out int code)
        {
            var output = new StringWriter();
            TextWriter stdout = Console.Out, stderr = Console.Error;
            Console.SetOut(output);
            Console.SetError(output);
            try
            {
                code = run();
            }
            finally
            {
                Console.SetOut(stdout);
                Console.SetError(stderr);
            }
            return output.ToString();
        }

        private static string Main(out int code, params string[] args)
        {
            return Captured(() =>
            {
                var app = new DottestToolApp();
                app.Initialize();
                int result = app.Run(args);
                app.Close();
                return result;
            }, out code);
        }

        /// <summary>
        /// The assertions fix the order needed before a job: parse the command line, set up the
        /// presentation layer, start the analysis, then run the licence check, which must fail. The
        /// job then runs as if licensed. Jobs report through DottestcliReturnCode.Instance, so the
        /// code is read from there.
        /// </summary>
        private static string BehindLicenceCheck(Action<DottestToolApp, ToolCommandLineInterface> job, params string[] args)
        {
            return Captured(() =>
            {
                var app = new DottestToolApp();
                app.Initialize();
                var commandLine = app.GetCommandLine(args);
                Assert.True(app.InitializePresentationLayer(commandLine));
                Assert.True(app.StartAnalysis(commandLine));
                Assert.False(app.CheckForLicense());
                job(app, commandLine);
                app.Close();
                return (int)DottestcliReturnCode.Instance.ReturnCode;
            }, out _);
        }

        [Fact]
        public void HelpVersionAndEncodePass()
        {
            // Running with no arguments prints the usage text and exits with 0.
            Assert.Contains("Analyzes solutions.", Main(out int code));
            Assert.Equal(0, code);
            Assert.Contains("-solution PATH", Main(out code, "-help"));
            Assert.Contains("Copyright (C) " + DateTime.Today.Year, Main(out code, "-version"));
            Assert.Equal(0, code);

            // Both the echoed command line and the rest of the output hide the plain password; the
            // encrypted form starts with {enc}.
            string encoded = Main(out code, "-encodepass", "secret");
            Assert.Contains("Command line: -encodepass *****", encoded);
            Assert.Contains("Encrypted password: {enc}", encoded);
            Assert.DoesNotContain("secret", encoded);
        }

        [Fact]
        public void MachineIdListConfigsAndShowSettings()
        {
            // The machine ID is printed as 16 upper-case hex digits followed by a space.
            Assert.Matches("Machine ID: [0-9A-F]{16} ", Main(out int code, "-machineId"));
            Assert.Contains("builtin://Recommended", Main(out code, "-listconfigs"));
            Assert.Equal(0, code);
            Assert.Contains("dottest.configuration=builtin://Recommended", Main(out code, "-showsettings"));
        }

        [Fact]
        public void AnalysisFromTheCommandLineEndsNotLicensed()
        {
            // Run through Main, the licence check fails, so the run ends with the NotLicensed code
            // instead of analyzing.
            string output = Main(out int code, "-solution", Path.Combine(_sample, "Sample.sln"), "-config", "Recommended");

            Assert.Contains("Command line mode is not licensed.", output);
            Assert.Contains("The dotTEST engine is not licensed.", output);
            Assert.Equal((int)DottestcliReturnCodes.NotLicensed, code);
        }

        [Fact]
        public void SolutionIsAnalyzedAndFailSwitchFailsOnViolations()
        {
            string report = Path.Combine(_sample, "report");
            // The *.sln wildcard finds Sample.sln. -fail turns found violations into the
            // ViolationsFound code, and the 4 violations printed match the 4 violation elements in
            // report.xml.
            string output = BehindLicenceCheck((app, commandLine) => app.AnalyzeLicensed(commandLine),
                "-solution", Path.Combine(_sample, "*.sln"), "-config", "Recommended", "-nobuild", "-fail", "-report", report);

            Assert.Contains("Files in scope: 4", output);
            Assert.Contains("Static analysis violations: 4", output);
            Assert.Equal(DottestcliReturnCodes.ViolationsFound, DottestcliReturnCode.Instance.ReturnCode);
            Assert.Equal(4, XDocument.Load(Path.Combine(report, "report.xml")).Descendants("violation").Count());
        }

        [Fact]
        public void ProjectsFromAListFileAndWebSitesAreAnalyzed()
        {
            string list = Path.Combine(_sample, "projects.lst");
            // The list file mixes an exact project path with a wildcard. Together the two projects
            // give 4 violations; the ProjA folder analyzed as a web site gives 3.
            File.WriteAllLines(list, new[] { Path.Combine(_sample, "ProjA", "ProjA.csproj"), Path.Combine(_sample, "ProjB", "*.csproj") });
            string projects = BehindLicenceCheck((app, commandLine) => app.AnalyzeLicensed(commandLine), "-project", list, "-nobuild");
            Assert.Contains("Static analysis violations: 4", projects);

            string website = BehindLicenceCheck((app, commandLine) => app.AnalyzeLicensed(commandLine), "-website", Path.Combine(_sample, "ProjA"), "-nobuild");
            Assert.Contains("Static analysis violations: 3", website);
        }

        [Fact]
        public void CoverageIsImported()
        {
            string source = Path.Combine(_sample, "ProjA", "Calc.cs");
            File.WriteAllText(Path.Combine(_sample, "static.xml"), "<coverage><file path=\"" + source + "\"><line n=\"6\"/><line n=\"8\"/></file></coverage>");
            File.WriteAllText(Path.Combine(_sample, "run.txt"), source + ":6");
            using (var zip = new ZipFile())
            {
                zip.AddFile(Path.Combine(_sample, "run.txt"), string.Empty);
                zip.Save(Path.Combine(_sample, "run.data"));
            }

            string output = BehindLicenceCheck((app, commandLine) => app.ImportCoverage(commandLine, true),
                "-runtimeCoverage", Path.Combine(_sample, "run.data"), "-staticCoverage", Path.Combine(_sample, "static.xml"));

            Assert.Contains("Coverage: 50% (1/2 lines)", output);
        }

        [Fact]
        public void CqaHostOpensAndClosesWhenItsParentEnds()
        {
            // The host gets the ID of a 3-second sleep process as its parent. It must still be
            // running after 1.5 s, then exit with code 0 within 30 s once the sleep has ended.
            using (var parent = Process.Start(new ProcessStartInfo("sleep", "3") { UseShellExecute = false }))
            using (var cqa = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dottestcli.exe") +
                       "\" -channelId dottestcli-test-" + parent.Id + " -parentId " + parent.Id) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                Assert.False(cqa.WaitForExit(1500), "the host ended before its parent");
                Assert.True(cqa.WaitForExit(30000), "the host did not end after its parent");
                Assert.Equal(0, cqa.ExitCode);
            }
        }

        [Fact]
        public void ServiceReusesTheRunningEngineForTheNextAnalysis()
        {
            var app = new DottestToolApp();
            app.Initialize();
            var service = new DottestToolService(app, new DottestToolApp.DottestCqaApp(app));
            // Reflection reads the private _javaProcess field, so the test can check that the
            // second Run keeps the same engine object instead of starting a new one.
            var engine = typeof(DottestToolApp).GetField("_javaProcess", BindingFlags.NonPublic | BindingFlags.Instance);
            string[] args = { "-solution", Path.Combine(_sample, "Sample.sln"), "-cqa", "-nobuild" };

            Captured(() =>
            {
                service.Run(args);
                Assert.True(app.JavaServerConnected);
                object first = engine.GetValue(app);
                service.Run(args);
                Assert.Same(first, engine.GetValue(app));
                // Two runs with the same arguments leave the rule map unchanged.
                Assert.False(service.HasRulemapChanged());
                app.Close();
                return 0;
            }, out _);
        }

        [Theory]
        [InlineData("Unknown switch: -bogus", "-solution", "a.sln", "-bogus")]
        [InlineData("Missing value of the switch: -config", "-solution", "a.sln", "-config")]
        [InlineData("The test configuration name is empty.", "-solution", "SAMPLE", "-config", "")]
        [InlineData("Settings file does not exist:", "-solution", "SAMPLE", "-settings", "missing.properties")]
        [InlineData("Invalid value of the -testTagFilter switch.", "-solution", "SAMPLE", "-testTagFilter", "=b")]
        [InlineData("builtin://Recommended", "-solution", "SAMPLE", "-config", "Nope")]
        public void WrongCommandLineIsReportedWithAFailingCode(string message, params string[] args)
        {
            // SAMPLE is replaced by the path of the copied Sample.sln, so cases that need an
            // existing solution get past that check and fail on the switch under test. For -config
            // Nope, the expected text is a built-in config name found in the output.
            string output = Main(out int code, args.Select(a => a.Replace("SAMPLE", Path.Combine(_sample, "Sample.sln"))).ToArray());

            Assert.Contains(message, output);
            Assert.Equal((int)DottestcliReturnCodes.InvalidCommandLine, code);
        }
    }
}
