// Stand-in for the engine protocol's telemetry event: a name with simple properties, nested properties and metrics.
using System;
using com.velvevio.dottest.communicator;
using com.velvevio.dottest.messages.results;

namespace com.velvevio.dottest.messages.telemetry
{
    /// <summary>
    /// Stores the name and three maps by reference, exactly as passed, and returns them unchanged;
    /// nothing is checked.
    /// </summary>
    [Serializable]
    public class ReportTelemetryEventMessage : AbstractMessage
    {
        private readonly string _name;
        private readonly java.util.Map _simpleProperties;
        private readonly SerializableMapOfMaps _properties;
        private readonly java.util.Map _metrics;

        public ReportTelemetryEventMessage(string name, java.util.Map simpleProperties, SerializableMapOfMaps properties, java.util.Map metrics)
        {
            _name = name;
            _simpleProperties = simpleProperties;
            _properties = properties;
            _metrics = metrics;
        }

        public string getName()
        {
            return _name;
        }

        public java.util.Map getSimpleProperties()
        {
            return _simpleProperties;
        }

        public SerializableMapOfMaps getProperties()
        {
            return _properties;
        }

        public java.util.Map getMetrics()
        {
            return _metrics;
        }
    }
}
