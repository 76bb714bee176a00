/*
 * Checks a test configuration against what CQA supports. It finds enabled keys that are
 * blacklisted or are rules lacking CQA support, whether the required keys are on, and which known
 * rules are on. The set of supported rule IDs is loaded once, on first use, from two rule XML
 * files under the CLI directory. Clone and mapping IDs whose original rule is supported are added
 * to that set.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace Velvevio.Dottest.Tool.App
{
    public class CqaTestConfigurationCheckerUtil
    {
        /// <summary>
        /// Every key here must read as boolean true, or IsMustHavePropertiesEnabled reports false.
        /// </summary>
        private static string[] MUST_HAVE_PROPERTIES =
        {
            "dottest.standards.enabled"
        };

        /// <summary>
        /// These keys are reported as unsupported whenever they are enabled, whether or not they
        /// are rule IDs.
        /// </summary>
        public static string[] BLACKLIST_PROPERTIES =
        {
            "dottest.execution.enabled",
            "dottest.metrics.enabled",
            "dottest.execution.calculate_line_coverage",
            "dottest.coverage.static.export"
        };

        /// <summary>
        /// Null until the first CqaSupportedRuleIds access, then cached for the instance's
        /// lifetime.
        /// </summary>
        private IEnumerable<string> _cqaSupportedRuleIds;
        private readonly HashSet<string> _allRuleIDs;
        private readonly IDictionary<string, string> _clones;
        private readonly IDictionary<string, string> _mappings;
        private readonly string _dottestCliDir; 
        
        public CqaTestConfigurationCheckerUtil (HashSet<string> allRuleIDs, IDictionary<string, string> clonesNewIdToOriginalId, IDictionary<string, string> mappingsNewIdToOriginalId, string dottestCliDir)
        {
            _allRuleIDs = allRuleIDs;
            _clones = clonesNewIdToOriginalId;
            _mappings = mappingsNewIdToOriginalId;
            _dottestCliDir = dottestCliDir;
        }

        /// <summary>
        /// A key counts only when GetBool returns true. A missing or non-boolean value is treated
        /// as disabled. Blacklist entries are tested first, so a blacklisted key never reaches the
        /// rule check.
        /// </summary>
        public IEnumerable<string> GetEnabledUnsupportedPropertyKeys (Configuration tcConfig)
        {
            ICollection<string> enabledUnsupported = new HashSet<string>();
            foreach (var key in tcConfig.Keys)
            {
                bool isUnsupported = BLACKLIST_PROPERTIES.Contains(key);
                if (isUnsupported)
                {
                    bool? isEnabled = tcConfig.GetBool(key);
                    if (isEnabled != null && (bool) isEnabled)
                    {
                        enabledUnsupported.Add(key);
                    }
                }
                else if (_allRuleIDs.Contains(key) && !CqaSupportedRuleIds.Contains(key))
                {
                    bool? isEnabled = tcConfig.GetBool(key);
                    if (isEnabled != null && (bool) isEnabled)
                    {
                        enabledUnsupported.Add(key);
                    }
                }
            }

            return enabledUnsupported;
        }

        /// <summary>
        /// If the XML load throws, the field stays null and the next access tries again.
        /// </summary>
        public IEnumerable<string> CqaSupportedRuleIds
        {
            get
            {
                if (_cqaSupportedRuleIds == null)
                {
                    _cqaSupportedRuleIds = GetCqaSupportedRuleIds();
                }

                return _cqaSupportedRuleIds;
            }
        }

        /// <summary>
        /// A must-have key that is missing or not parseable as a boolean counts as off.
        /// </summary>
        public bool IsMustHavePropertiesEnabled (Configuration tcConfig)
        {
            foreach (var mustHave in MUST_HAVE_PROPERTIES)
            {
                bool? isEnabled = tcConfig.GetBool(mustHave);
                if (isEnabled == null || !(bool) isEnabled)
                {
                    return false;
                }
            }

            return true;
        }

        public IEnumerable<string> GetEnabledRuleIDs(Configuration tcConfig)
        {
            ICollection<string> enabled = new HashSet<string>();

            foreach (var key in tcConfig.Keys)
            {
                if (_allRuleIDs.Contains(key))
                {
                    bool? isEnabled = tcConfig.GetBool(key);
                    if (isEnabled != null && (bool) isEnabled)
                    {
                        enabled.Add(key);
                    }
                }
            }

            return enabled;
        }

        /// <summary>
        /// Adds a clone or mapped ID only when its original is directly in the input. Example:
        /// input {"A"} with clones {"A2"→"A"} and mappings {"M"→"A2"} gives {"A","A2"}. "M" is left
        /// out, because "A2" wasn't in the input.
        /// </summary>
        IEnumerable<string> AddMappedClonedIDs(IEnumerable<string> ruleIDs)
        {
            var allMappedIds = new HashSet<string>(ruleIDs);

            foreach (var clonedId in _clones.Keys)
            {
                var originalId = _clones[clonedId];
                if (ruleIDs.Contains(originalId))
                {
                    allMappedIds.Add(clonedId);
                }
            }
            
            foreach (var mappedId in _mappings.Keys)
            {
                var originalId = _mappings[mappedId];
                if (ruleIDs.Contains(originalId))
                {
                    allMappedIds.Add(mappedId);
                }
            }

            return allMappedIds;
        }

        /// <summary>
        /// The cqaSupported attribute must equal exactly "true", compared case-sensitively. The
        /// impl attribute supplies the ID, so every such rule is expected to carry one.
        /// </summary>
        private IEnumerable<string> GetCqaSupportedRuleIds(XmlDocument doc)
        {
            IEnumerable<XmlNode> rules = GetRules(doc);

            List<string> cqaSupportedRules = new List<string>();
            foreach (var rule in rules.Where(rule => (rule.Attributes["cqaSupported"]?.Value) == "true"))
            {
                cqaSupportedRules.Add(rule.Attributes["impl"].Value);
            }
            return cqaSupportedRules;
        }

        private IEnumerable<XmlNode> GetRules(XmlDocument doc)
        {
            var rules = new List<XmlNode>();

            var nodes = GetNodes(doc);

            // Matches "rule" elements at any depth, not only direct children of the root.
            rules.AddRange(nodes.Where(node => node.Name.Equals("rule")));
            return rules;
        }

        private IEnumerable<XmlNode> GetNodes(XmlDocument doc)
        {
            var nodes = new List<XmlNode>();
            foreach (XmlNode rootChild in doc.ChildNodes)
            {
                nodes.AddRange(GetChildren(rootChild));
            }

            return nodes;
        }

        /// <summary>
        /// Depth-first, listing the parent before its descendants. Every node type is included, so
        /// the Name filter in GetRules does the selecting.
        /// </summary>
        private IEnumerable<XmlNode> GetChildren(XmlNode parent)
        {
            var children = new List<XmlNode>{parent};
            foreach (XmlNode child in parent.ChildNodes)
            {
                children.AddRange(GetChildren(child));
            }

            return children;
        }
        private IEnumerable<string> GetCqaSupportedRuleIds()
        {
            List<string> cqaSupportedRuleIds = new List<string>();
            var rulemapsPath = new List<string>();
            // Both files must exist. XmlDocument.Load throws otherwise, and the exception passes
            // out through CqaSupportedRuleIds uncaught.
            rulemapsPath.Add(Path.Combine(_dottestCliDir, "integration\\DTPServer\\dotTEST\\model\\rules\\rules_builtin.xml"));
            rulemapsPath.Add(Path.Combine(_dottestCliDir, "integration\\DTPServer\\dotTEST\\model\\rules\\rules_roslyn.xml"));

            foreach (var path in rulemapsPath)
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(path);
                var supportedIds = GetCqaSupportedRuleIds(doc);
                // Results from the two files are appended to a list, so an ID present in both
                // appears twice.
                cqaSupportedRuleIds.AddRange(AddMappedClonedIDs(supportedIds));
            }
            return cqaSupportedRuleIds;
        }
    }
}
