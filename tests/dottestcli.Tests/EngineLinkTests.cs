/*
 * Tests that talk to the engine process held by EngineFixture. Each test either sends a request
 * over the fixture's DottestJavaProcess or passes that process to a tool component, then checks
 * the component's results and the text it printed. Printed text is captured by wrapping a
 * StringWriter in a leveled console, so assertions can search it. Tests in one xUnit collection do
 * not run in parallel with each other, and the classes in the Engine collection share a single
 * engine process. For that reason, a test that adds a server listener removes it in a finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using com.velvevio.dottest.messages;
using com.velvevio.dottest.messages.configuration;
using com.velvevio.dottest.messages.license;
using com.velvevio.dottest.messages.localsettings;
using com.velvevio.dottest.messages.problems;
using com.velvevio.dottest.messages.report;
using Velvevio.Dottest.Common.Api.Console;
using Velvevio.Dottest.Common.Console;
using Velvevio.Dottest.Common.Progress;
using Velvevio.Dottest.Tool.App.CommandLine;
using Velvevio.Dottest.Tool.App.Java;
using Velvevio.Dottest.Tool.App.License;
using Velvevio.Dottest.Tool.App.SetupProblems;
using Velvevio.Dottest.Tool.App.TestConfig;
using Xunit;

namespace Velvevio.Dottest.Tool.App.Tests
{
    [Collection("Engine")]
    public class EngineLinkTests
    {
        /// <summary>
        /// Wait limit for each request sent to the engine in this class; only the shutdown test
        /// uses a deliberately short wait for one request.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(60);
        private readonly EngineFixture _engine;
        /// <summary>
        /// Taken from the fixture once, so these tests talk to the shared engine process instead of
        /// starting their own.
        /// </summary>
        private readonly DottestJavaProcess _process;

        public EngineLinkTests(EngineFixture engine)
        {
            _engine = engine;
            _process = engine.Process;
        }

        /// <summary>
        /// Wraps the writer so that whatever a component prints can be read back with ToString.
        /// </summary>
        internal static ILeveledConsole Console(StringWriter text)
        {
            return new LeveledConsole(new StreamConsole(text));
        }

        /// <summary>
        /// Builds a local-settings request from the -settings files in their order and each
        /// -property split at its first '=' only, so "a=b=c" gives key a and value b=c. A property
        /// with no '=' makes pair[1] throw IndexOutOfRangeException. A -report value is sent as the
        /// report.location setting. The engine answers with the merged settings as bytes in Java
        /// properties format, which are loaded into a java.util.Properties.
        /// </summary>
        private java.util.Properties LocalSettings(IToolCommandLineInterface commandLine)
        {
            var request = new LocalSettingsRequestMessage();
            foreach (string file in commandLine.Settings)
            {
                request.getLocalSettingsFiles().add(file);
            }
            foreach (string property in commandLine.Properties)
            {
                var pair = property.Split(new[] { '=' }, 2);
                request.getCommandLineProperties().add(new StringPair(pair[0], pair[1]));
            }
            if (commandLine.Report != null)
            {
                request.getCommandLineSettings().add(new StringPair("report.location", commandLine.Report));
            }
            // Waits up to Timeout for the matching response.
            var response = _process.SendRequestWaitForResponse<LocalSettingsRequestMessage, LocalSettingsResponseMessage>(request, Timeout, DummyProgress.Instance);
            var properties = new java.util.Properties();
            using (var input = new java.io.ByteArrayInputStream(response.getLocalSettings()))
            {
                properties.load(input);
            }
            return properties;
        }

        [Fact]
        public void StartsTheEngineAndEndsItOnDispose()
        {
            // Starts a separate process because this test disposes it at the end, and the
            // fixture's process must stay alive for the other tests.
            var process = new DottestJavaProcess(TestCommandLine.Parse("-solution", "a.sln"));
            process.Initialize();

            // A plain command-line start is expected to report that it is not an IDE run.
            var answer = process.SendRequestWaitForResponse<RuntimeModeRequestMessage, RuntimeModeResponseMessage>(new RuntimeModeRequestMessage(), Timeout);
            Assert.False(answer.getIsIdeRun());
            // No RuntimeModeResponseMessage answers an AnalysisStartedMessage, so after the short
            // 500 ms wait the call is expected to return null rather than throw.
            Assert.Null(process.SendRequestWaitForResponse<AnalysisStartedMessage, RuntimeModeResponseMessage>(
                new AnalysisStartedMessage(), TimeSpan.FromMilliseconds(500)));

            // Dispose is expected to make the engine end; the stopwatch limits that shutdown to 30
            // seconds.
            var watch = Stopwatch.StartNew();
            process.Dispose();
            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30), "the engine did not end after ExitMessage");
        }

        [Fact]
        public void MergesSettingsFilesThenPropertiesLaterWinning()
        {
            string folder = TestFiles.NewFolder();
            // Turning on showsettings makes the engine send the merged settings back as a
            // ShowsettingsContentMessage, which the listener below collects.
            File.WriteAllText(Path.Combine(folder, "first.properties"), "a=1\nb=1\ndottest.showsettings=true\n");
            File.WriteAllText(Path.Combine(folder, "second.properties"), "b=2\nc=2\n");
            var showsettings = new ShowsettingsContentMessageListener();
            // Registered before the request, so the content message sent while the engine answers
            // is caught.
            _process.Server.addMessageReceivedEventListener(typeof(ShowsettingsContentMessage), showsettings);
            try
            {
                var commandLine = ToolCommandLineInterfaceWrapper.Create(TestCommandLine.Parse("-solution", "a.sln",
                    "-settings", Path.Combine(folder, "first.properties"), "-settings", Path.Combine(folder, "second.properties"), "-property", "c=3"));

                // Traced: a=1 comes only from first.properties. b=1 from first is overridden by
                // b=2 from the later second file. c=2 from second is overridden by the -property
                // c=3, so command-line properties win over every settings file.
                var settings = new Configuration(LocalSettings(commandLine));

                Assert.Equal("1", settings.GetString("a"));
                Assert.Equal("2", settings.GetString("b"));
                Assert.Equal("3", settings.GetString("c"));
                // The show-settings text holds one key=value per line, joined with
                // Environment.NewLine and ordered by key.
                Assert.Equal(new[] { "a=1", "b=2", "c=3", "dottest.showsettings=true" }, showsettings.Content.Split(new[] { Environment.NewLine }, StringSplitOptions.None));
            }
            finally
            {
                // The server belongs to the shared process, so a listener left registered would
                // keep collecting messages during later tests.
                _process.Server.removeMessageReceivedEventListener(typeof(ShowsettingsContentMessage), showsettings);
            }
        }

        [Fact]
        public void AnonymizerMasksSecretsInTheCopyOnly()
        {
            var anonymizer = new CommandLineAnonymizer(_process);

            var original = TestCommandLine.Parse("-solution", "a.sln", "-property", "dtp.password=secret", "-property", "dtp.user=me");
            // Only the password value is replaced, by five asterisks, and the user property is
            // kept. The original command line is checked unchanged, so the method returns a masked
            // copy.
            var masked = anonymizer.AnonymizeSensitiveSettings(original);
            Assert.Equal(new[] { "dtp.password=*****", "dtp.user=me" }, masked.Properties);
            Assert.Equal(new[] { "dtp.password=secret", "dtp.user=me" }, original.Properties);

            // With -encodepass, the password value is masked in the copy as well, so it no longer
            // equals the plain text.
            var encodePass = anonymizer.AnonymizeSensitiveSettings(TestCommandLine.Parse("-encodepass", "secret"));
            Assert.NotEqual("secret", encodePass.EncodePass);
        }

        [Fact]
        public void LicenseValidatorReportsAFeatureAsNotLicensed()
        {
            var text = new StringWriter();

            // With empty settings, the engine answer makes the validator return IsLicensed false
            // and also print the reason to the given console.
            var details = LicenseValidator.Instance.CodingStandardsLicenseDetails(_process, Console(text), DummyProgress.Instance, new java.util.Properties());

            Assert.False(details.IsLicensed);
            Assert.Contains("Coding Standards feature is not licensed.", text.ToString());
        }

        [Fact]
        public void RuleLicenseManagerLeavesOutSecurityRulesOnly()
        {
            var manager = new RuleLicenseManager(LicenseValidator.Instance, _process, Console(new StringWriter()), new java.util.Properties(), DummyProgress.Instance);

            // SEC, CWE and OWASP2021 rules count as unlicensed and CS rules do not. SECURE.LOOKING
            // being licensed shows that the match is not a plain string prefix on "SEC".
            Assert.True(manager.IsRuleUnlicensed("SEC.AUTH.X"));
            Assert.True(manager.IsRuleUnlicensed("CWE.79.Y"));
            Assert.True(manager.IsRuleUnlicensed("OWASP2021.A1.Z"));
            Assert.False(manager.IsRuleUnlicensed("CS.NAMING.A"));
            Assert.False(manager.IsRuleUnlicensed("SECURE.LOOKING"));
            // Unlicensed rules are collected under a category name, and the Security Rules list
            // holds only the one SEC rule queried above.
            Assert.Equal(new[] { "CWE Rules", "OWASP Rules", "Security Rules" }, manager.LicenseNotGrantedRules.Keys.OrderBy(k => k));
            Assert.Equal(new[] { "SEC.AUTH.X" }, manager.LicenseNotGrantedRules["Security Rules"]);
        }

        [Fact]
        public void ValidatorStopsWhenOnlyUnlicensedRulesAreEnabled()
        {
            // Standards are on, two enabled rules fall in unlicensed categories, and the only
            // licensed rule is switched off, so no licensed rule is left to run.
            var testConfig = new java.util.Properties();
            testConfig.setProperty("dottest.standards.enabled", "true");
            testConfig.setProperty("SEC.ONE", "true");
            testConfig.setProperty("CWE.TWO", "true");
            testConfig.setProperty("CS.OFF", "false");
            var text = new StringWriter();
            var validator = new TestConfigRulesValidator(new HashSet<string> { "SEC.ONE", "CWE.TWO", "CS.OFF" },
                new Dictionary<string, string>(), new Configuration(testConfig), new java.util.Properties());

            // Verify is expected to record SEC.ONE and CWE.TWO as not licensed, set the
            // no-active-rules flag and print that the analysis stopped.
            validator.Verify(_process, Console(text), DummyProgress.Instance);

            Assert.True(validator.CodingStandardsEnabledButNoActiveRulesFound);
            Assert.Equal(new[] { "CWE.TWO", "SEC.ONE" }, validator.LicenseNotGrantedRuleIds.OrderBy(id => id));
            Assert.Contains("Analysis stopped", text.ToString());

            // The same properties with CS.OFF now true leave one licensed rule active, so the flag
            // stays false even though SEC.ONE is still unlicensed.
            testConfig.setProperty("CS.OFF", "true");
            var withLicensedRule = new TestConfigRulesValidator(new HashSet<string> { "SEC.ONE", "CS.OFF" },
                new Dictionary<string, string>(), new Configuration(testConfig), new java.util.Properties());
            withLicensedRule.Verify(_process, Console(new StringWriter()), DummyProgress.Instance);
            Assert.False(withLicensedRule.CodingStandardsEnabledButNoActiveRulesFound);
        }

        [Fact]
        public void SetupProblemWithInvalidSeverityIsReportedAsError()
        {
            var report = _engine.Report(() =>
            {
                // Severity 7 is out of range and is expected to appear in the report as severity
                // 2. The second reporter is built from the server rather than the process and
                // sends plain info at severity 0 with no error details.
                new SetupProblemReporter(_process).ReportGenericProblem(GenericProblemMessage.BuildErrorProblemType, "odd severity", 7, new[] { "detail" });
                new SetupProblemReporter(_process.Server).ReportGenericProblemInfo(GenericProblemMessage.BuildErrorProblemType, "plain info");
            });

            var problems = report.Descendants("problem").ToList();
            // Each problem is flattened to message:severity:joined error texts, e.g. "odd
            // severity:2:detail"; the trailing colon in the second entry means it has no error
            // elements.
            Assert.Equal(new[] { "odd severity:2:detail", "plain info:0:" },
                problems.Select(p => p.Attribute("message").Value + ":" + p.Attribute("severity").Value + ":" + string.Concat(p.Elements("error").Select(e => e.Value))));
        }

        [Fact]
        public void CommandLineValidatorRejectsBadTagFiltersAndHalfTiaSwitches()
        {
            // "req=1,2" passes. An empty value ("a="), an empty key ("=b") or a second '='
            // ("a=b=c") each fail, and the printed message names the switch.
            Assert.True(new CommandLineValidator(TestCommandLine.Parse("-solution", "a.sln", "-testTagFilter", "req=1,2"), _process, Console(new StringWriter())).VerifyTestTagFilters());
            foreach (string filter in new[] { "a=", "=b", "a=b=c" })
            {
                var text = new StringWriter();
                Assert.False(new CommandLineValidator(TestCommandLine.Parse("-solution", "a.sln", "-testTagFilter", filter), _process, Console(text)).VerifyTestTagFilters());
                Assert.Contains("-testTagFilter", text.ToString());
            }

            var tiaText = new StringWriter();
            // -referenceReportFile on its own fails, and the message names its partner switch
            // -referenceCoverageFile; giving neither switch passes.
            Assert.False(new CommandLineValidator(TestCommandLine.Parse("-solution", "a.sln", "-referenceReportFile", "report.xml"), _process, Console(tiaText)).VerifyTiaReferenceSwitches());
            Assert.Contains("-referenceCoverageFile", tiaText.ToString());
            Assert.True(new CommandLineValidator(TestCommandLine.Parse("-solution", "a.sln"), _process, Console(new StringWriter())).VerifyTiaReferenceSwitches());
        }
    }
}
