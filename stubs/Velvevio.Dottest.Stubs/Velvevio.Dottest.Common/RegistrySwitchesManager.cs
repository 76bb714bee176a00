// Stand-in for the maker's registry switches: a value under HKCU\Software\Velvevio\Dottest\KEY
// (Mono keeps this registry in the user's profile), or the default where it is absent or unreadable.
using System;
using Microsoft.Win32;
using Velvevio.Dottest.Logging;

namespace Velvevio.Dottest.Common
{
    public static class RegistrySwitchesManager
    {
        private static readonly ILog LOG = Log.Get(typeof(RegistrySwitchesManager));

        // When logIfSet is true, a value found in the registry is written to the log.
        public static T GetRegistrySwitch<T>(string key, string valueName, bool logIfSet, T defaultValue)
        {
            try
            {
                using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(@"Software\Velvevio\Dottest\" + key))
                {
                    object value = registryKey?.GetValue(valueName);
                    if (value == null)
                    {
                        return defaultValue;
                    }
                    T result = (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture);
                    if (logIfSet)
                    {
                        LOG.Info("Registry switch " + key + "\\" + valueName + " = " + result);
                    }
                    return result;
                }
            }
            catch (Exception e)
            {
                LOG.Warn("Cannot read registry switch " + key + "\\" + valueName + ", using " + defaultValue, e);
                return defaultValue;
            }
        }
    }
}
