/*
 * Answers whether a rule ID is unlicensed and exposes the ungranted rule IDs grouped by key.
 */
using System.Collections.Generic;

namespace Velvevio.Dottest.Tool.App.License
{
    internal interface IRuleLicenseManager
    {
        bool IsRuleUnlicensed(string ruleId);
        Dictionary<string, HashSet<string>> LicenseNotGrantedRules { get; }
    }
}
