// Stand-in for the maker's process-wide settings context: the settings in force, by key.
using System.Collections.Generic;

namespace Velvevio.Dottest.Foundation
{
    public sealed class DotTestSettingsContext
    {
        private readonly Dictionary<string, string> _settings = new Dictionary<string, string>();

        public static DotTestSettingsContext Context { get; } = new DotTestSettingsContext();

        public string this[string key]
        {
            get
            {
                lock (_settings)
                {
                    return _settings.TryGetValue(key, out string value) ? value : null;
                }
            }
        }

        // An existing setting is replaced only when override is true.
        public void AddSetting(string key, string value, bool @override)
        {
            lock (_settings)
            {
                if (@override || !_settings.ContainsKey(key))
                {
                    _settings[key] = value;
                }
            }
        }

        public void Clear()
        {
            lock (_settings)
            {
                _settings.Clear();
            }
        }
    }
}
