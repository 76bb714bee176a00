/*
 * Answers rule and setting queries straight from the properties of one test configuration message,
 * with no mapping or cloning between rule ids. A rule or boolean key counts as enabled only when
 * its value, trimmed and lower-cased, equals true. So True and ' TRUE ' are enabled, while a
 * missing, empty or other value is not. The relatives of a rule are only the rule itself, and the
 * extra user and team rules are returned exactly as passed in.
 */
using System;
using System.Collections.Generic;
using com.velvevio.dottest.messages.configuration;
using Velvevio.Dottest.Solutions.Analyzer.Api.TestConfig.Rules;
using Velvevio.Dottest.Rules.Manifest.API;

namespace Velvevio.Dottest.Tool.App.TestConfig.Rules
{
    internal sealed class ToolRulesTestConfig : IRulesTestConfig
    {
        private readonly TestConfigurationMessagePart _configuration;
        private readonly IEnumerable<IRule> _additionalUserRules;
        private readonly IEnumerable<IRule> _additionalTeamRules;
        /// <summary>
        /// Both dictionaries start empty and nothing in this class fills them; they are exposed
        /// through ClonedRules and MappedRules.
        /// </summary>
        public IDictionary<string, string> _clonedRules = new Dictionary<string, string>();
        public IDictionary<string, string> _mappedRules = new Dictionary<string, string>();

        public ToolRulesTestConfig(TestConfigurationMessagePart configuration, IEnumerable<IRule> additionalUserRules, IEnumerable<IRule> additionalTeamRules)
        {
            _configuration = configuration;
            _additionalUserRules = additionalUserRules;
            _additionalTeamRules = additionalTeamRules;
        }

        public bool IsRuleEnabled(string ruleId)
        {
            string ruletValue = _configuration.getProperties().getProperty(ruleId);

            return !string.IsNullOrEmpty(ruletValue) && ruletValue.ToLowerInvariant().Trim() == "true"; 
        }
        public bool IsRuleEnabledWithoutMappings(string ruleId)
        {
            return IsRuleEnabled(ruleId);
        }
        public bool GetBoolValue(string key, bool defaultValue)
        {
            string value = _configuration.getProperties().getProperty(key);
            if (!string.IsNullOrEmpty(value))
            {
                // A present value other than true, such as yes, gives false rather than
                // defaultValue; only a missing or empty value falls back to it.
                return value.ToLowerInvariant().Trim() == "true";
            }
            return defaultValue;
        }

        public string GetValue(string key)
        {
            return _configuration.getProperties().getProperty(key);
        }

        public IEnumerable<string> GetRelativesRuleIDs(string ruleId)
        {
            return new[] { ruleId };
        }

        public IEnumerable<string> GetEnabledRelativesRuleIDs(string ruleId)
        {
            // Gives an empty array rather than null when the rule is off, so callers can enumerate
            // the result directly.
            if (this.IsRuleEnabled(ruleId))
            {
                return new[] { ruleId };
            }
            return new string[] { };
        }

        /// <summary>
        /// Each enumeration calls keys() anew and walks the Java enumeration lazily, casting every
        /// key to string.
        /// </summary>
        public IEnumerable<string> Keys
        {
            get
            {
                var keys = this._configuration.getProperties().keys();
                while (keys.hasMoreElements())
                {
                    yield return (string)keys.nextElement();
                }
            }
        }

        public IEnumerable<IRule> AdditionalUserRules
        {
            get
            {
                return this._additionalUserRules;
            }
        }

        public IEnumerable<IRule> AdditionalTeamRules
        {
            get
            {
                return this._additionalTeamRules;
            }
        }

        public IDictionary<string, string> ClonedRules
        {
            get
            {
                return this._clonedRules;
            }
        }

        public IDictionary<string, string> MappedRules
        {
            get
            {
                return _mappedRules;
            }
        }
    }
}
