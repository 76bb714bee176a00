// Stand-in for the maker's telemetry cache: events recorded during a run, handed on to the engine.
using System.Collections.Generic;

namespace Velvevio.Dottest.Tool.Common.Telemetry
{
    public sealed class TelemetryCache
    {
        private readonly List<IDottestTelemetryEvent> _events = new List<IDottestTelemetryEvent>();

        public static TelemetryCache Instance { get; } = new TelemetryCache();

        public void RecordBuilderData(string builderName, string builderVersion)
        {
            Add(new TelemetryEvent("builder", "name", builderName, "version", builderVersion));
        }

        public void RecordProjectData(bool hasCSharpSources, bool hasVisualBasicSources, bool isWeb, string frameworkName, string frameworkVersion)
        {
            Add(new TelemetryEvent("project", "csharp", hasCSharpSources.ToString(), "visualbasic", hasVisualBasicSources.ToString(),
                "web", isWeb.ToString(), "framework", frameworkName, "frameworkVersion", frameworkVersion));
        }

        public IEnumerable<IDottestTelemetryEvent> GetAndClearEvents()
        {
            lock (_events)
            {
                var events = _events.ToArray();
                _events.Clear();
                return events;
            }
        }

        private void Add(IDottestTelemetryEvent telemetryEvent)
        {
            lock (_events)
            {
                _events.Add(telemetryEvent);
            }
        }

        private sealed class TelemetryEvent : IDottestTelemetryEvent
        {
            private readonly string _name;
            private readonly java.util.Map _simpleProperties = new java.util.HashMap();

            internal TelemetryEvent(string name, params string[] keysAndValues)
            {
                _name = name;
                for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
                {
                    _simpleProperties.put(keysAndValues[i], keysAndValues[i + 1] ?? string.Empty);
                }
            }

            public string getName() => _name;
            public java.util.Map getSimpleProperties() => _simpleProperties;
            public java.util.Map getProperties() => new java.util.HashMap();
            public java.util.Map getMetrics() => new java.util.HashMap();
        }
    }
}
