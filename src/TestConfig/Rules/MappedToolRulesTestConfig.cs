using System.Collections.Generic;
using System.Linq;
using Velvevio.Dottest.Rules.Manifest.API;
using Velvevio.Dottest.Solutions.Analyzer.Api.TestConfig.Rules;

namespace Velvevio.Dottest.Tool.App.TestConfig.Rules
{
    /// <summary>
    /// Wraps ToolRulesTestConfig so that a rule also counts as enabled when a rule mapped or cloned
    /// onto it is enabled. All other members pass straight through.
    /// </summary>
    internal sealed class MappedToolRulesTestConfig : IRulesTestConfig
    {
        private ToolRulesTestConfig _basicRulesConfig = null;

        //Dictionary of cloned rules
        //ClonedRuleId is the 'key' for which properties rule.id is the 'value'
        //the 'value' may have suppressor both normally and stand alone
        public IDictionary<string, string> ClonedRules { get; private set; }
        
        //Dictionary of mapped(deprecated) rules
        //OriginalRule is the 'key' for which properties MappedRuleId is the 'value'
        public IDictionary<string, string> MappedRules { get; private set; }

        /// <summary>
        /// Null dictionaries are replaced by empty ones, so the lookups below need no null checks.
        /// </summary>
        public MappedToolRulesTestConfig(ToolRulesTestConfig wrappedConfig, IDictionary<string, string> clonedRules, IDictionary<string, string> mappedRules)
        {
            _basicRulesConfig = wrappedConfig;
            this.ClonedRules = clonedRules;
            if(ClonedRules == null)
            {
                ClonedRules = new Dictionary<string, string>();
            }
            this.MappedRules = mappedRules;
            if (MappedRules == null)
            {
                MappedRules = new Dictionary<string, string>();
            }
        }

        public IEnumerable<IRule> AdditionalTeamRules => _basicRulesConfig.AdditionalTeamRules;

        public IEnumerable<IRule> AdditionalUserRules => _basicRulesConfig.AdditionalUserRules;

        public IEnumerable<string> Keys => _basicRulesConfig.Keys;

        public bool GetBoolValue(string key, bool defaultValue)
        {
            return _basicRulesConfig.GetBoolValue(key, defaultValue);
        }

        /// <summary>
        /// <para> Returns True when the rule is enabled in the properties file </para>
        /// <para> Enabled means either this rule or any of its mapped/cloned rules were set to True within the verified properties</para>
        /// </summary>
        /// <param name="ruleId"></param>
        /// <returns></returns>
        public bool IsRuleEnabled(string ruleId)
        {
            // Mapped sources are checked first, then clones; the first enabled one decides.
            IEnumerable<string> ruleIdsMappedToRuleId = GetMappedRuleIDs(ruleId);
            foreach (string mappedRule in ruleIdsMappedToRuleId)
            {
                if (this._basicRulesConfig.IsRuleEnabled(mappedRule))
                {
                    return true;
                }
            }
            IEnumerable<string> ruleIdsClonedFromRuleId = GetClonedRuleIDs(ruleId);
            foreach (string clonedRule in ruleIdsClonedFromRuleId)
            {
                if (this._basicRulesConfig.IsRuleEnabled(clonedRule))
                {
                    return true;
                }
            }
            //if the first element in ruleIdsMappedToRuleId is full, ie. rule is mapped
            if (!string.IsNullOrEmpty(ruleIdsMappedToRuleId.FirstOrDefault()))
            {
                return false;
            }

            return this._basicRulesConfig.IsRuleEnabled(ruleId);
        }

        public bool IsRuleEnabledWithoutMappings(string ruleId)
        {
            return this._basicRulesConfig.IsRuleEnabled(ruleId);
        }

        /// <summary>
        /// Returns a list of cloned rules from *this* rule
        /// </summary>
        /// <param name="ruleId"></param>
        /// <returns></returns>
        private IEnumerable<string> GetClonedRuleIDs(string ruleId)
        {
            // This is a reverse lookup by value and scans the whole dictionary on every call. The
            // query is deferred, so it reflects the dictionary as it is when enumerated.
            var clonedRules = from clonedRule in this.ClonedRules
                              where clonedRule.Value == ruleId
                              select clonedRule.Key;
            return clonedRules;

        }

        /// <summary>
        /// <para> Returns (potentially empty) list of rules that were mapped into this *rule* </para>
        /// <para> e.g if CS.COM.BCOM was mapped into CS.NM.CT and CD.PC.SZ, to ruleId = "CS.NM.CT", the list will contain mapped "CS.COM.BCOM" rule </para>
        /// </summary>
        /// <param name="ruleId"></param>
        /// <returns></returns>
        private IEnumerable<string> GetMappedRuleIDs(string ruleId)
        {
            var mappedRules = from mappedRule in this.MappedRules
                              where mappedRule.Value == ruleId
                              select mappedRule.Key;
            return mappedRules;

        }

        /// <summary>
        /// <para> For given ruleId, returns list of all the ties rules, both mapped and cloned </para>
        /// <para> If the rule was not mapped, the rule itself is added to the list </para>
        /// </summary>
        /// <param name="ruleId"></param>
        /// <returns></returns>
        public IEnumerable<string> GetRelativesRuleIDs(string ruleId)
        {
            // With MappedRules {"CS.COM.BCOM" -> "CS.NM.CT"}, the result for "CS.NM.CT" is
            // {"CS.COM.BCOM"} plus its clones. For an unmapped rule "X" it is {"X"} plus its
            // clones. Union drops duplicates.
            var mappedRules = GetMappedRuleIDs(ruleId);
            //to have to scheme work we need at least one element in mappedRule
            //if ruleId is not mapped to someone mappedRules is empty
            //after the rules applying algorithm mappedRules without elements would mean ALL rules are disabled
            if (string.IsNullOrEmpty(mappedRules.FirstOrDefault())) 
            {
                mappedRules = mappedRules.Union(new string[] { ruleId });
            }
            return mappedRules.Union(GetClonedRuleIDs(ruleId)); 
        }

        /// <summary>
        /// <para> Returns enabled rules from GetRelativeRuleIDs </para>
        /// </summary>
        /// <param name="originalRuleId"></param>
        /// <returns></returns>
        public IEnumerable<string> GetEnabledRelativesRuleIDs(string originalRuleId)
        {
            // Each relative is tested against the wrapped config by its own key only, so mappings
            // are not applied a second time.
            return GetRelativesRuleIDs(originalRuleId).Where(mappedId => this._basicRulesConfig.IsRuleEnabled(mappedId));
        }

        public string GetValue(string key)
        {
            return this._basicRulesConfig.GetValue(key);
        }
    }
}
