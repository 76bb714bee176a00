// Stand-in for the maker's rule providers' settings: where the builtin provider's deprecated rules map is.
using System.Collections.Generic;
using System.IO;

namespace Velvevio.Dottest.Tool.Common.RuleProviders
{
    public sealed class RuleProvidersSettingsUtil
    {
        private readonly string _dottestCliDir;

        public RuleProvidersSettingsUtil(string dottestCliDir)
        {
            _dottestCliDir = dottestCliDir;
        }

        public IEnumerable<KeyValue> GetSettings()
        {
            yield return new KeyValue("rules.provider1.deprecated",
                Path.Combine(_dottestCliDir, "integration", "DTPServer", "dotTEST", "model", "rules", "rules_deprecated.xml"));
        }

        public sealed class KeyValue
        {
            internal KeyValue(string key, string value)
            {
                Key = key;
                Value = value;
            }

            public string Key { get; }
            public string Value { get; }
        }
    }
}
