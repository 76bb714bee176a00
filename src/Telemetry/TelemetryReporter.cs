/*
 * Forwards each telemetry event to the Java process as a report message, logging a warning instead
 * of throwing when that fails.
 */
using Velvevio.Dottest.Logging;
using Velvevio.Dottest.Tool.Common.Telemetry;
using System;

namespace Velvevio.Dottest.Tool.App.Telemetry
{
	internal class TelemetryReporter
	{
		private DottestJavaProcess _javaProcess;

        private static readonly ILog LOG = Log.Get(typeof(TelemetryReporter));

        public TelemetryReporter(DottestJavaProcess javaProcess)
        {
			_javaProcess = javaProcess;
        }

        public void ReportEvent(IDottestTelemetryEvent telemetryEvent)
		{
			try
			{
                // Nested property maps go in a serializable wrapper, while name, simple properties
                // and metrics go into the message directly.
                var map = new com.velvevio.dottest.messages.results.SerializableMapOfMaps();
                map.setMap(telemetryEvent.getProperties());

                _javaProcess.SendRequestAsync(
					new com.velvevio.dottest.messages.telemetry.ReportTelemetryEventMessage(
						telemetryEvent.getName(),
						telemetryEvent.getSimpleProperties(),
						map,
						telemetryEvent.getMetrics()));
			} 
			catch (Exception e)
			{
                // Exceptions thrown here are logged and swallowed, so they do not reach the
                // caller.
                LOG.Warn("Could not send telemetry data", e);
			}
		}
	}
}
