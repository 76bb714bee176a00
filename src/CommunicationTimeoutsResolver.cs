/*
 * Works out how many seconds to wait for a reply to a communicator message. The message type picks
 * a registry switch name, a settings key and a default. The value comes from local Properties or
 * from an IConfiguration, whichever the caller supplies. If that value is missing or not positive,
 * the registry switch is read, falling back to the type's default.
 */
using com.velvevio.dottest.communicator;
using com.velvevio.dottest.messages;
using com.velvevio.dottest.messages.configuration;
using com.velvevio.dottest.messages.license;
using com.velvevio.dottest.messages.report;
using com.velvevio.dottest.messages.scope;
using Velvevio.Dottest.Common;
using Velvevio.Dottest.Common.Api;
using Velvevio.Dottest.Logging;
using System;
using java.util;

namespace Velvevio.Dottest.Tool.App
{
    internal static class CommunicationTimeoutsResolver
    {
        private static ILog _log = Log.Get(typeof(CommunicationTimeoutsResolver));

        /// <summary>
        /// Overload for callers holding an IConfiguration; local Properties are passed as null.
        /// </summary>
        internal static TimeSpan ResolveTimeout(AbstractMessage message, IConfiguration configuration)
        {
            return ResolveTimeout(message, null, configuration);
        }

        /// <summary>
        /// Overload for callers holding java.util.Properties; the IConfiguration is passed as null.
        /// </summary>
        internal static TimeSpan ResolveTimeout(AbstractMessage message, Properties localSettings)
        {
            return ResolveTimeout(message, localSettings, null);
        }

        private static TimeSpan ResolveTimeout(AbstractMessage message, Properties localSettings, IConfiguration configuration)
        {
            TimeSpan result = TimeSpan.FromSeconds(ResolveTimeout(GetDataForMessage(message, localSettings, configuration)));

            _log.Debug(String.Format("Timeout for {0} set to {1}", message, result));
            return result;
        }

        /// <summary>
        /// A string counts only if it parses to a positive integer, and a boxed Int32 only if it is
        /// positive. Example: "120" gives 120; "0", "-5" or "abc" fall through to the registry.
        /// Configuration.GetInt returns 0 for a missing key, so that also falls through.
        /// </summary>
        private static Int32 ResolveTimeout((String key, Object configurationValue, Int32 defaultValue) data)
        {
            if (data.configurationValue is String str && Int32.TryParse(str, out Int32 intValue) && (intValue > 0))
            {
                return intValue;
            }
            else if (data.configurationValue is Int32 asInt && asInt > 0)
            {
                return asInt;
            }
            return RegistrySwitchesManager.GetRegistrySwitch("DotTest_Dtp", data.key, true, data.defaultValue);
        }
        /// <summary>
        /// The order of the type checks matters only if a message derives from more than one of
        /// these types. The first match wins.
        /// </summary>
        private static (String key, Object configurationValue, Int32 defaultValue) GetDataForMessage(AbstractMessage message, Properties properties, IConfiguration config)
        {
            if (message is TestConfigurationsRequestMessage)
            {
                return ("TestConfigurationRequestTimeoutSec", GetValueFromSettings(properties, config, "dottest.timeouts.testconfiguration"), 300);
            }
            else if (message is InitializeReportsRequestMessage)
            {
                return ("InitializeReportsRequestTimeoutSec", GetValueFromSettings(properties, config, "dottest.timeouts.initializereports"), 60);
            }
            else if (message is GenerateReportRequestMessage)
            {
                return ("GenerateReportRequestTimeoutSec", GetValueFromSettings(properties, config, "dottest.timeouts.generatereports"), 900);
            }
            else if (message is ProcessScopeRequestMessage)
            {
                return ("ProcessScopeRequestTimeoutSec", GetValueFromSettings(properties, config, "dottest.timeouts.processcope"), 7200);
            }
            else if (message is AbstractLicenseRequest)
            {
                return ("LicenseRequestTimeoutSec", GetValueFromSettings(properties, config, "dottest.timeouts.license"), 600);
            }
            // Other message types have no settings key and no value, so the registry call decides,
            // with a default of 60 seconds.
            return (String.Empty, null, 60);
        }

        private static Object GetValueFromSettings(Properties properties, IConfiguration config, String key)
        {
            // Properties are checked first. The IConfiguration is read only when the key is absent
            // there, so a local setting wins over the shared configuration.
            Object value = properties?.get(key);
            if (value == null)
            {
                // GetInt yields a boxed int, 0 when the key is missing or unparseable. If config
                // is null, this yields null.
                value = config?.GetInt(key);
            }
            return value;
        }
    }
}
