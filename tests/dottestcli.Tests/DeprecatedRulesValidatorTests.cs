/*
 * Checks the messages DeprecatedRulesValidator gives for renamed, deleted and current rules, read
 * from a test map of deprecated rules. Each test registers that map in the settings context and
 * creates its own validator through a constructor that is not public.
 */
using System;
using Velvevio.Dottest.Foundation;
using Velvevio.Dottest.Tool.App.TestConfig;
using Xunit;

namespace Velvevio.Dottest.Tool.App.Tests
{
    public class DeprecatedRulesValidatorTests
    {
        // A fresh validator reading the test's map: the shared Instance keeps the first map it read.
        private static DeprecatedRulesValidator CreateValidator()
        {
            DotTestSettingsContext.Context.AddSetting("rules.provider1.deprecated", TestFiles.Data("rules/deprecated.xml"), true);
            // Activator with nonPublic set to true reaches a constructor that is not public.
            return (DeprecatedRulesValidator)Activator.CreateInstance(typeof(DeprecatedRulesValidator), true);
        }

        [Fact]
        public void RenamedRuleNamesItsReplacement()
        {
            var validator = CreateValidator();

            // A null mapped rule gives the plain message; passing a mapped rule id changes the
            // text and names that rule as well.
            string plain = validator.CheckIfDeprecatedRule("OLD.RENAMED", null);
            Assert.Contains("OLD.RENAMED", plain);
            Assert.Contains("NEW.NAME", plain);

            string mapped = validator.CheckIfDeprecatedRule("OLD.RENAMED", "MAP.RULE");
            Assert.Contains("MAP.RULE", mapped);
            Assert.Contains("NEW.NAME", mapped);
            Assert.NotEqual(plain, mapped);
        }

        [Fact]
        public void DeletedRuleSaysSoAndNamesTheRuleMappedInstead()
        {
            var validator = CreateValidator();

            string plain = validator.CheckIfDeprecatedRule("OLD.DELETED", null);
            Assert.Contains("OLD.DELETED", plain);
            Assert.Contains("deleted", plain);

            string mapped = validator.CheckIfDeprecatedRule("OLD.DELETED", "MAP.RULE");
            Assert.Contains("OLD.DELETED", mapped);
            Assert.Contains("MAP.RULE", mapped);

            // A rule missing from the map gives null instead of a message.
            Assert.Null(validator.CheckIfDeprecatedRule("CURRENT.RULE", null));
        }
    }
}
