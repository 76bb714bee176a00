using System.Linq;
using Velvevio.Dottest.Common.Api.Console;
using Velvevio.Dottest.Tool.App.Resources;
using Velvevio.Dottest.Tool.App.SetupProblems;
using com.velvevio.dottest.messages.problems;

namespace Velvevio.Dottest.Tool.App.TestConfig
{
    internal partial class TestConfigRulesValidator
    {
        private void ReportSetupProblemsAndPrintWarnings(SetupProblemReporter reporter, ILeveledConsole console)
        {
            // The full list goes to the log on one line, while the console gets a heading followed
            // by one indented line per deprecated rule.
            if (_problemErrors.Count > 0)
            {
                LOG.Warn(Messages.DEPRECATED_RULES_DETECTED + " " + string.Join(" ", _problemErrors));
                console.Warn(Messages.DEPRECATED_RULES_DETECTED, MessageSeverity.Warning);
                foreach (var error in _problemErrors)
                {
                    console.Warn("    " + error, MessageSeverity.Warning);
                }
                reporter.ReportGenericProblemWarn(GenericProblemMessage.InvalidSettingsProblemType, Messages.DEPRECATED_RULES_DETECTED, _problemErrors.ToArray());
            }

            var notGrantedRules = _ruleLicenseManager.LicenseNotGrantedRules;
            string features = string.Join(", ", notGrantedRules.Keys);
            // One setup problem is sent per unlicensed feature, listing the rules that feature
            // would have enabled.
            foreach (var feature in notGrantedRules)
            {
                reporter.ReportGenericProblemWarn(Messages.RULE_LICENSE_SETUP_PROBLEM_TYPE,
                    string.Format(Messages.RULE_LICENSE_SETUP_PROBLEM, feature.Key), feature.Value.ToArray());
            }
            if (notGrantedRules.Count > 0)
            {
                // The console wording depends on whether missing licenses left no active rule, in
                // which case analysis cannot continue.
                string warning = CodingStandardsEnabledButNoActiveRulesFound ? Messages.RULE_LICENSE_CONSOLE_FEATURES_BREAK : Messages.RULE_LICENSE_CONSOLE_FEATURES_CONTINUE;
                console.Warn(string.Format(warning, features), MessageSeverity.Warning);
            }

            if (CodingStandardsEnabledButNoActiveRulesFound)
            {
                LOG.Error("No active rules found in the test configuration.");
                console.Error(Messages.NO_RULES_IN_TEST_CONFIG, MessageSeverity.Error);
                // When licensing caused the empty rule set, the error names the unlicensed
                // features instead of the generic message.
                string problem = notGrantedRules.Count > 0 ? string.Format(Messages.RULE_LICENSE_SETUP_PROBLEM_FEATURES, features) : Messages.NO_RULES_IN_TEST_CONFIG;
                reporter.ReportGenericProblemError(Messages.RULE_LICENSE_SETUP_PROBLEM_TYPE, problem, null);
            }
        }
    }
}
