/*
 * Checks CqaTestConfigurationCheckerUtil against two rule maps placed in a new folder at the paths
 * it reads relative to that folder. CreateChecker gives it six known rule ids, one clone of A.ONE
 * and one mapping from A.MAPPED to R.ONE. Config builds a Configuration from key=value strings.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Velvevio.Dottest.Tool.App.Tests
{
    public class CqaTestConfigurationCheckerUtilTests
    {
        private static CqaTestConfigurationCheckerUtil CreateChecker()
        {
            string cliDir = TestFiles.NewFolder();
            TestFiles.Place(TestFiles.Data("rules/rules_builtin.xml"), cliDir, "integration/DTPServer/dotTEST/model/rules/rules_builtin.xml");
            TestFiles.Place(TestFiles.Data("rules/rules_roslyn.xml"), cliDir, "integration/DTPServer/dotTEST/model/rules/rules_roslyn.xml");
            var allRuleIds = new HashSet<string> { "A.ONE", "A.TWO", "A.THREE", "A.CLONE", "A.MAPPED", "R.ONE" };
            var clones = new Dictionary<string, string> { { "A.CLONE", "A.ONE" } };
            var mappings = new Dictionary<string, string> { { "A.MAPPED", "R.ONE" } };
            return new CqaTestConfigurationCheckerUtil(allRuleIds, clones, mappings, cliDir);
        }

        private static Configuration Config(params string[] entries)
        {
            var properties = new java.util.Properties();
            foreach (var entry in entries)
            {
                // The entry is split on every '=', so only entries with a single '=' keep their
                // whole value.
                var parts = entry.Split('=');
                properties.setProperty(parts[0], parts[1]);
            }
            return new Configuration(properties);
        }

        [Fact]
        public void SupportedRulesComeFromBothRuleMapsWithTheirClonesAndMappings()
        {
            // The expected set is what the two rule files, the clone and the mapping give
            // together; A.TWO and A.THREE are absent from it.
            Assert.Equal(new[] { "A.CLONE", "A.MAPPED", "A.ONE", "R.ONE" }, CreateChecker().CqaSupportedRuleIds.OrderBy(id => id));
        }

        [Fact]
        public void ReportsEnabledBlacklistedPropertiesAndUnsupportedRules()
        {
            // Of the enabled keys, only dottest.execution.enabled and the unsupported rule A.TWO
            // are expected. Disabled keys, supported rules and unknown keys such as other.key are
            // not reported.
            var config = Config("dottest.execution.enabled=true", "dottest.metrics.enabled=false", "A.ONE=true",
                "A.TWO=true", "A.THREE=false", "A.CLONE=true", "R.ONE=true", "other.key=true");

            var unsupported = CreateChecker().GetEnabledUnsupportedPropertyKeys(config);

            Assert.Equal(new[] { "A.TWO", "dottest.execution.enabled" }, unsupported.OrderBy(k => k));
        }

        [Fact]
        public void EnabledRulesAndMustHaveProperties()
        {
            var checker = CreateChecker();

            // Only known rule ids set to true count, in either letter case; x=true is ignored.
            Assert.Equal(new[] { "A.ONE", "A.TWO" }, checker.GetEnabledRuleIDs(Config("A.ONE=true", "A.TWO=True", "A.THREE=false", "x=true")).OrderBy(k => k));
            Assert.True(checker.IsMustHavePropertiesEnabled(Config("dottest.standards.enabled=true")));
            Assert.False(checker.IsMustHavePropertiesEnabled(Config("dottest.standards.enabled=false")));
            // An enabled rule alone does not count as a must-have property.
            Assert.False(checker.IsMustHavePropertiesEnabled(Config("A.ONE=true")));
        }
    }
}
