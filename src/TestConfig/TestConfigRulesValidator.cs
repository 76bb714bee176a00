/*
 * Checks the rules a test configuration turns on and reports configuration problems to the Java
 * process and console. When the dottest.standards.enabled setting is true,
 * TestConfigRulesValidator walks the configuration's keys and records whether any known, enabled
 * rule is licensed. It also collects a deprecation message for each enabled rule whose original id
 * is deprecated, then hands these to the reporting step; its two properties are meaningful only
 * after Verify has run. ConfigurationProblemChecker is a stateless set of static checks over a
 * configuration message. An outdated configuration version is reported as an error and stops the
 * checks; otherwise each enabled feature, duplicate-code rule or prefixed rule group is reported
 * at info severity.
 */
using System.Collections.Generic;
using System.Linq;
using Velvevio.Dottest.Common.Api.Console;
using Velvevio.Dottest.Common.Api.Progress;
using Velvevio.Dottest.Logging;
using Velvevio.Dottest.Tool.App.TestConfig;
using Velvevio.Dottest.Tool.App.License;
using Velvevio.Dottest.Tool.App.SetupProblems;

namespace Velvevio.Dottest.Tool.App.TestConfig
{
    internal partial class TestConfigRulesValidator
    {
        private static readonly ILog LOG = Log.Get(typeof(TestConfigRulesValidator));

        /// <summary>
        /// Holds distinct deprecation messages, so two keys that resolve to the same message report
        /// it once.
        /// </summary>
        private ISet<string> _problemErrors = new HashSet<string>();
        private ISet<string> _unlicensedRuleIds = new HashSet<string>();

        private ISet<string> _allRuleIds;
        /// <summary>
        /// Maps a rule id found in the configuration to the original rule id it stands for; keys
        /// absent here are checked as themselves.
        /// </summary>
        private IDictionary<string, string> _mappedAndClonedRules ;
        private Configuration _testConfig;
        private IRuleLicenseManager _ruleLicenseManager;
        private bool _activeRulesFound;
        private bool _codingStandardEnabled;
        private java.util.Properties _localSettings;

        public TestConfigRulesValidator(ISet<string> allRuleIds, IDictionary<string, string> mappedAndClonedRules, Configuration testConfig, java.util.Properties localSettings)
        {
            _allRuleIds = allRuleIds;
            _mappedAndClonedRules = mappedAndClonedRules;
            _testConfig = testConfig;
            _localSettings = localSettings;
            // Read once here, so Verify and CodingStandardsEnabledButNoActiveRulesFound both see
            // the value the flag had at construction.
            _codingStandardEnabled = _testConfig.GetBool("dottest.standards.enabled", false);
        }

        public void Verify(DottestJavaProcess javaProcess, ILeveledConsole console, IProgress progress)
        {
            if (!_codingStandardEnabled)
            {
                LOG.Info("Coding Standards are not enabled, skipping test configuration verification");
                return;
            }

            // Created only after the enabled check, so LicenseNotGrantedRuleIds stays empty when
            // coding standards are off or Verify has not been called.
            _ruleLicenseManager = new RuleLicenseManager(LicenseValidator.Instance, javaProcess, console, _localSettings, progress);

            //Check one by one whether the chosen test configuration rules (which are not active rules) are deprecated rules and whether they are active
            foreach (var testConfigRuleKey in _testConfig.Keys)
            {
                // A key counts only when it is a known rule id and its value is true; other
                // settings and disabled rules are skipped.
                if (_allRuleIds.Contains(testConfigRuleKey) && _testConfig.GetBool(testConfigRuleKey, false))
                {
                    // An unlicensed rule still goes through the deprecation check below; it just
                    // does not count as an active rule.
                    if (!_ruleLicenseManager.IsRuleUnlicensed(testConfigRuleKey))
                    {
                        _activeRulesFound = true;
                    }

                    var originalRuleId = testConfigRuleKey;
                    string mappedRuleId = null;
                    //mapped rule case
                    if (_mappedAndClonedRules.ContainsKey(testConfigRuleKey))
                    {
                        // Example: if key X maps to Y, Y is checked for deprecation and X is
                        // passed as the mapped id, so the message names both. An unmapped key is
                        // checked as itself with a null mapped id.
                        originalRuleId = _mappedAndClonedRules[testConfigRuleKey];
                        mappedRuleId = testConfigRuleKey;
                    }
                    //cloned rule case
                    string error = DeprecatedRulesValidator.Instance.CheckIfDeprecatedRule(originalRuleId, mappedRuleId);
                    // CheckIfDeprecatedRule returns null for a rule that is not deprecated, so
                    // nothing is added in that case.
                    if (!string.IsNullOrEmpty(error))
                    {
                        _problemErrors.Add(error);
                    }
                }
            }
            // Runs even when no errors were collected.
            ReportSetupProblemsAndPrintWarnings(new SetupProblemReporter(javaProcess), console);
        }

        public IEnumerable<string> LicenseNotGrantedRuleIds
        {
            get
            {
                if(_ruleLicenseManager != null)
                {
                    // Flattens the per-entry rule id lists and removes ids that appear under more
                    // than one entry.
                    return _ruleLicenseManager.LicenseNotGrantedRules.SelectMany(kvp => kvp.Value).Distinct();
                }
                return Enumerable.Empty<string>();
            }
        }
        public bool CodingStandardsEnabledButNoActiveRulesFound
        {
            get
            {
                // Also true if Verify was never called, because _activeRulesFound keeps its false
                // default.
                return _codingStandardEnabled && !_activeRulesFound;
            }
        }
    }

    internal sealed class ConfigurationProblemChecker
    {
        /// <summary>
        /// The message templates formatted below take the configuration name as their first
        /// argument.
        /// </summary>
        private static readonly string GenerationEnabledWarning = Velvevio.Dottest.Tool.App.Resources.Messages.GENERATION_ENABLED_WARN;
        private const string GenerationEnabledKey = "com.velvevio.xtest.testgen.api.enabled";

        private static readonly string FxCopEnabledWarning = Velvevio.Dottest.Tool.App.Resources.Messages.FXCOP_ENABLED_WARN;
        private const string FxCopRulePrefix = "FxCop";

        private static readonly string StyleCopEnabledWarning = Velvevio.Dottest.Tool.App.Resources.Messages.STYLECOP_ENABLED_WARN;
        private const string StyleCopRulePrefix = "StyleCop";

        private static readonly string CodeReviewEnabledWarning = Velvevio.Dottest.Tool.App.Resources.Messages.CODE_REVIEW_ENABLED_WARN;
        private const string CodeReviewEnabledKey = "com.velvevio.xtest.codereview.enabled";

        private static readonly string MetricsEnabledWarning = Velvevio.Dottest.Tool.App.Resources.Messages.METRICS_ENABLED_WARN;
        private const string MetricsEnabledKey = "com.velvevio.xtest.checker.metrics.enabled";

        /// <summary>
        /// Each of these rule ids is checked individually; any that are enabled are reported
        /// together in one problem.
        /// </summary>
        private static readonly string[] DupCodeRules = new string[] { "CS.CDD.DUPC", "CS.CDD.DUPM", "CS.CDD.DUPS", "CS.CDD.DUPT" };
        private static readonly string DupCodeRulesWarning = Velvevio.Dottest.Tool.App.Resources.Messages.DUP_CODE_RULES_WARNING;

        private static readonly string OldConfigurationError = Velvevio.Dottest.Tool.App.Resources.Messages.CONFIGURATION_WRONG_VERSION;

        private static readonly Velvevio.Dottest.Logging.ILog LOG
            = Velvevio.Dottest.Logging.Log.Get(typeof(ConfigurationProblemChecker));


        /// <summary>
        /// Returns true only when the configuration version is too old, and in that case skips
        /// every other check. With null properties nothing is checked and false is returned.
        /// Otherwise each check runs independently, so several info problems can be reported for
        /// one configuration.
        /// </summary>
        public static bool CheckForProblems(com.velvevio.dottest.messages.configuration.TestConfigurationMessagePart config, DottestJavaProcess javaProcess, ILeveledConsole console)
        {
            if (config.getProperties() != null)
            {
                if (CheckConfigurationVersion(config, javaProcess, console))
                {
                    return true;
                }

                string name = config.getName();
                var codeReviewWarn = string.Format(CodeReviewEnabledWarning, name);
                CheckFeatureEnabled(config, CodeReviewEnabledKey, codeReviewWarn, 
                    com.velvevio.dottest.messages.problems.GenericProblemMessage.CodeReviewEnabledProblemType, 
                    com.velvevio.dottest.messages.problems.GenericProblemMessage.SEVERITY_INFO, javaProcess, console);

                var generationEnabledWarn = string.Format(GenerationEnabledWarning, name);
                CheckFeatureEnabled(config, GenerationEnabledKey, generationEnabledWarn,
                    com.velvevio.dottest.messages.problems.GenericProblemMessage.GenerationEnabledProblemType,
                    com.velvevio.dottest.messages.problems.GenericProblemMessage.SEVERITY_INFO, javaProcess, console);

                CheckFeatureEnabled(config, MetricsEnabledKey, Velvevio.Dottest.Tool.App.Resources.Messages.METRICS_ENABLED_WARN,
                    com.velvevio.dottest.messages.problems.GenericProblemMessage.OldMetricsEnabledProblemType,
                    com.velvevio.dottest.messages.problems.GenericProblemMessage.SEVERITY_INFO, javaProcess, console);

                var dupCodeRulesWarn = string.Format(DupCodeRulesWarning, name);
                CheckRulesEnabled(config, DupCodeRules, dupCodeRulesWarn, com.velvevio.dottest.messages.problems.GenericProblemMessage.DupCodeEnabledProblemType,
                    com.velvevio.dottest.messages.problems.GenericProblemMessage.SEVERITY_INFO, javaProcess, console);

                var styleCopWarn = string.Format(StyleCopEnabledWarning, config.getName());
                CheckPrefixedRulesEnabled(config, StyleCopRulePrefix, styleCopWarn, com.velvevio.dottest.messages.problems.GenericProblemMessage.StyleCopEnabledProblemType,
                    com.velvevio.dottest.messages.problems.GenericProblemMessage.SEVERITY_INFO, javaProcess, console);
                var fxCopWarn = string.Format(FxCopEnabledWarning, config.getName());
                CheckPrefixedRulesEnabled(config, FxCopRulePrefix, fxCopWarn, com.velvevio.dottest.messages.problems.GenericProblemMessage.FxCopEnabledProblemType, 
                    com.velvevio.dottest.messages.problems.GenericProblemMessage.SEVERITY_INFO, javaProcess, console);
            }
            return false;
        }

        private static bool CheckConfigurationVersion(com.velvevio.dottest.messages.configuration.TestConfigurationMessagePart config, DottestJavaProcess javaProcess, ILeveledConsole console)
        {
            string configVersion = config.getProperties().getProperty("com.velvevio.xtest.checkers.api.config.version");
            if (configVersion != null)
            {
                var configVer = com.velvevio.xtest.common.VersionInfo.get(configVersion);
                // Any version that compares below the VersionInfo built from 9, 5, 0, 0 is
                // rejected; a configuration without the version property passes.
                var configOldestSupportedVer = new com.velvevio.xtest.common.VersionInfo(new int[] { 9, 5, 0, 0 });
                if (configVer.compareTo(configOldestSupportedVer) < 0)
                {
                    var error = string.Format(OldConfigurationError, config.getName(), configVer, configOldestSupportedVer);
                    SetupProblemReporter setupProblemReporter = new SetupProblemReporter(javaProcess);
                    // Reported as an error through a new reporter; the console is not written
                    // here.
                    setupProblemReporter.ReportGenericProblemError(com.velvevio.dottest.messages.problems.GenericProblemMessage.OldConfigurationProblemType, error, null);
                    return true;
                }
            }
            return false;
        }

        private static void CheckFeatureEnabled(com.velvevio.dottest.messages.configuration.TestConfigurationMessagePart config, string featureId, string message, string problemType, int problemSeverity,
                                                DottestJavaProcess javaProcess, ILeveledConsole console)
        {
            // Reports only through the setup problem reporter, with no console or log output, and
            // only when the feature's value parses as true.
            if (CheckEnabled(config.getProperties(), featureId))
            {
                var setupProblemReporter = new SetupProblemReporter(javaProcess);
                setupProblemReporter.ReportGenericProblem(problemType, message, problemSeverity, null);
            }
        }

        private static void CheckRulesEnabled(com.velvevio.dottest.messages.configuration.TestConfigurationMessagePart config, string[] rules, string warning, string problemType, int problemSeverity,
            DottestJavaProcess javaProcess, ILeveledConsole console)
        {
            // Example: if only CS.CDD.DUPM is true, one problem is sent carrying that single rule,
            // and the console lists it under the warning.
            var enabledRules = rules.Where(rule => CheckEnabled(config.getProperties(), rule)).ToArray();
            if (enabledRules.Length > 0)
            {
                var message = new com.velvevio.dottest.messages.problems.GenericProblemMessage(
                    problemType, warning, problemSeverity, enabledRules);
                LOG.Warn(warning);
                console.Warn(warning, MessageSeverity.Normal);
                foreach (var rule in enabledRules)
                {
                    console.Warn("    " + rule, MessageSeverity.Normal);
                }
                // Sent without waiting for the Java process to answer.
                javaProcess.SendRequestAsync(message);
            }
        }

        private static void CheckPrefixedRulesEnabled(com.velvevio.dottest.messages.configuration.TestConfigurationMessagePart config, string prefix, string warning, string problemType, int problemSeverity,
            DottestJavaProcess javaProcess, ILeveledConsole console)
        {
            // Takes every property key that starts with the prefix, matched case-sensitively, then
            // keeps those whose value parses as true.
            var enabledRules = config.getProperties().keySet().toArray().Where(key => key.ToString().StartsWith(prefix)).Cast<string>().Where(copKey => CheckEnabled(config.getProperties(), copKey)).ToArray();
            if (enabledRules.Length > 0)
            {
                var message = new com.velvevio.dottest.messages.problems.GenericProblemMessage(
                    problemType, warning, problemSeverity, enabledRules);
                LOG.Warn(warning);
                console.Warn(warning, MessageSeverity.Normal);
                foreach (var rule in enabledRules)
                {
                    console.Warn("    " + rule, MessageSeverity.Normal);
                }
                javaProcess.SendRequestAsync(message);
            }
        }

        /// <summary>
        /// Uses bool.TryParse, so True or true with surrounding whitespace counts as enabled, while
        /// a missing key or any non-boolean text counts as disabled.
        /// </summary>
        private static bool CheckEnabled(java.util.Properties properties, string key)
        {
            string maybeBooleanStr = properties.getProperty(key);
            bool enabled;
            if(maybeBooleanStr != null && bool.TryParse(maybeBooleanStr, out enabled))
            {
                return enabled;
            }
            return false;
        }
    }
}
