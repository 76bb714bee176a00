// Stand-in for the maker's analyzer API: the rules view of a test configuration that the analyzers read.
using System.Collections.Generic;
using Velvevio.Dottest.Rules.Manifest.API;

namespace Velvevio.Dottest.Solutions.Analyzer.Api.TestConfig.Rules
{
    public interface IRulesTestConfig
    {
        bool IsRuleEnabled(string ruleId);
        bool IsRuleEnabledWithoutMappings(string ruleId);
        bool GetBoolValue(string key, bool defaultValue);
        string GetValue(string key);
        IEnumerable<string> GetRelativesRuleIDs(string ruleId);
        IEnumerable<string> GetEnabledRelativesRuleIDs(string ruleId);
        IEnumerable<string> Keys { get; }
        IEnumerable<IRule> AdditionalUserRules { get; }
        IEnumerable<IRule> AdditionalTeamRules { get; }
        IDictionary<string, string> ClonedRules { get; }
        IDictionary<string, string> MappedRules { get; }
    }
}
