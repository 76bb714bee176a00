/*
 * Builds, once per process, a lookup of deprecated rule ids from the XML file named by the
 * rules.provider1.deprecated setting, and turns a rule id into a deprecation message for the user.
 * The lazily created singleton reads every rule element whose impl attribute is set. A rename
 * entry stores its replacement as category.id, and a delete entry stores null.
 * CheckIfDeprecatedRule then picks one of four formatted messages, based on whether the rule has a
 * replacement and whether the caller passes a mapped rule id. It returns null for rules absent
 * from the lookup.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Velvevio.Dottest.Foundation;
using Velvevio.Dottest.Logging;
using Velvevio.Dottest.Tool.App.TestConfig.Resources;

namespace Velvevio.Dottest.Tool.App.TestConfig
{
    public class DeprecatedRulesValidator
    {
        private static readonly ILog LOG = Log.Get(typeof(DeprecatedRulesValidator));
        
        //Dictionary of deprecated rules for which another rule has been enabled 
        //to keep the same warnings - cloned rules OR are mapped to another rules
        //Rule from deprecated rules is the 'key' for which properties category.id is the 'value'
        private IDictionary<string, string> _deprecatedRules;

        public static DeprecatedRulesValidator Instance
        {
            get
            {
                return NestedThreadSafe.Instance;
            }
        }

        /// <summary>
        /// The explicit static constructor keeps the type from being marked beforefieldinit, so the
        /// instance, and with it the XML read, is created on first access to Instance. The
        /// runtime's type initialization makes that creation happen once across threads.
        /// </summary>
        private class NestedThreadSafe
        {
            static NestedThreadSafe() { }

            internal static readonly DeprecatedRulesValidator Instance = new DeprecatedRulesValidator();
        }

        private DeprecatedRulesValidator() 
        {
            _deprecatedRules = new Dictionary<string, string>();
            string deprecatedXmlFile = DotTestSettingsContext.Context["rules.provider1.deprecated"];
            if (File.Exists(deprecatedXmlFile))
            {
                XDocument deprecatedXml = XDocument.Load(deprecatedXmlFile);
                var rulesMani = deprecatedXml.Descendants("rule");
                foreach (var ruleMani in rulesMani)
                {
                    string sRule = ruleMani.Attribute("impl")?.Value;
                    if (string.IsNullOrEmpty(sRule))
                    {
                        continue;
                    }
                    
                    //get deprecated element
                    XElement deprecatedElement = ruleMani.Element("deprecated");
                    string deprecatedType = deprecatedElement.Attribute("type").Value;
                    if (deprecatedType == "rename")
                    {
                        //cloned rule case
                        string category = deprecatedElement.Attribute("category").Value;
                        string id = deprecatedElement.Attribute("id").Value;
                        string value = category + "." + id;
                        // Example: category A and id B are stored as A.B. A repeated impl value
                        // makes Add throw, and this happens during type initialization, so the
                        // first caller of Instance sees it.
                        _deprecatedRules.Add(sRule, value);
                    }
                    else if (deprecatedType == "delete")
                    {
                        //mapped rule case
                        _deprecatedRules.Add(sRule, null);
                    }
                }
            }
            else
            {
                // With no file the lookup stays empty, so CheckIfDeprecatedRule returns null for
                // every rule.
                LOG.Error("The '" + deprecatedXmlFile + "' file does not exist.");
            }
        }

        /// <summary>
        /// Keys match with the dictionary's default ordinal comparison. An empty stored value
        /// selects the deleted-rule messages; otherwise the replacement is passed as the last
        /// format argument.
        /// </summary>
        public string CheckIfDeprecatedRule(string originalRuleId, string mappedRuleId)
        {
            if (_deprecatedRules.ContainsKey(originalRuleId))
            {
                if(!string.IsNullOrEmpty(mappedRuleId))
                {
                    if (string.IsNullOrEmpty(_deprecatedRules[originalRuleId]))
                    {
                        return string.Format(DeprecatedRulesValidator_Messages.DeletedRuleMapped, originalRuleId, mappedRuleId);
                    }
                    return string.Format(DeprecatedRulesValidator_Messages.ReplacedRuleMapped, originalRuleId, mappedRuleId, _deprecatedRules[originalRuleId]);
                } 
                else
                {
                    if (string.IsNullOrEmpty(_deprecatedRules[originalRuleId]))
                    {
                        return string.Format(DeprecatedRulesValidator_Messages.DeletedRule, originalRuleId);
                    }
                    return string.Format(DeprecatedRulesValidator_Messages.ReplacedRule, originalRuleId, _deprecatedRules[originalRuleId]);
                }
            }
            return null;
        }
    }
}
