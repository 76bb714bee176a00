/*
 * Tests, without the engine, how MappedToolRulesTestConfig enables rules through mappings and how
 * CommunicationTimeoutsResolver picks a timeout for each request type. Config builds a rules test
 * config in which each named rule is true and OFF.RULE is always false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.velvevio.dottest.messages.configuration;
using com.velvevio.dottest.messages.report;
using Velvevio.Dottest.Tool.App.TestConfig.Rules;
using Xunit;

namespace Velvevio.Dottest.Tool.App.Tests
{
    public class RulesAndTimeoutsTests
    {
        private static ToolRulesTestConfig Config(params string[] enabled)
        {
            var properties = new java.util.Properties();
            foreach (string rule in enabled)
            {
                properties.setProperty(rule, "true");
            }
            properties.setProperty("OFF.RULE", "false");
            return new ToolRulesTestConfig(new TestConfigurationMessagePart("test", properties), null, null);
        }

        [Fact]
        public void MappedRuleIsEnabledThroughTheRulesMappedOrClonedToIt()
        {
            // A rule that others map to counts as enabled when a rule mapped or cloned to it is
            // enabled: NEW.RULE through OLD.RULE and BASE.RULE through CLONE.RULE. DEAD.RULE stays
            // off because GONE.RULE is not enabled.
            var mapped = new MappedToolRulesTestConfig(Config("OLD.RULE", "CLONE.RULE"),
                new Dictionary<string, string> { { "CLONE.RULE", "BASE.RULE" } },
                new Dictionary<string, string> { { "OLD.RULE", "NEW.RULE" }, { "GONE.RULE", "DEAD.RULE" } });

            Assert.True(mapped.IsRuleEnabled("NEW.RULE"));
            Assert.True(mapped.IsRuleEnabled("BASE.RULE"));
            Assert.False(mapped.IsRuleEnabled("DEAD.RULE"));
            // Without mappings, only the rule's own property counts, and NEW.RULE has no property.
            Assert.False(mapped.IsRuleEnabledWithoutMappings("NEW.RULE"));
            // Together, the relatives of OLD.RULE and those of BASE.RULE other than itself are
            // exactly CLONE.RULE and OLD.RULE.
            Assert.Equal(new[] { "CLONE.RULE", "OLD.RULE" }, mapped.GetRelativesRuleIDs("OLD.RULE").Concat(mapped.GetRelativesRuleIDs("BASE.RULE").Where(id => id != "BASE.RULE")).OrderBy(id => id));
            // Only enabled relatives are returned: for NEW.RULE that is OLD.RULE.
            Assert.Equal(new[] { "OLD.RULE" }, mapped.GetEnabledRelativesRuleIDs("NEW.RULE"));
            // A rule with no mapping is its own only relative.
            Assert.Equal(new[] { "UNMAPPED.RULE" }, mapped.GetRelativesRuleIDs("UNMAPPED.RULE"));
        }

        [Fact]
        public void TimeoutComesFromSettingsElseFromTheDefault()
        {
            var settings = new java.util.Properties();
            // Timeouts are read in seconds from dottest.timeouts keys. 42 is used as given, while
            // -5 is not accepted and the request's default of 60 seconds applies.
            settings.setProperty("dottest.timeouts.generatereports", "42");
            settings.setProperty("dottest.timeouts.initializereports", "-5");

            Assert.Equal(TimeSpan.FromSeconds(42), CommunicationTimeoutsResolver.ResolveTimeout(new GenerateReportRequestMessage(), settings));
            Assert.Equal(TimeSpan.FromSeconds(60), CommunicationTimeoutsResolver.ResolveTimeout(new InitializeReportsRequestMessage(), settings));
            // Without a setting, each request type has its own default: 900 s for report
            // generation and 300 s for test configurations. The resolver takes raw properties as
            // well as a Configuration.
            Assert.Equal(TimeSpan.FromSeconds(900), CommunicationTimeoutsResolver.ResolveTimeout(new GenerateReportRequestMessage(), new java.util.Properties()));
            Assert.Equal(TimeSpan.FromSeconds(300), CommunicationTimeoutsResolver.ResolveTimeout(new TestConfigurationsRequestMessage(), new Configuration(new java.util.Properties())));
        }
    }
}
