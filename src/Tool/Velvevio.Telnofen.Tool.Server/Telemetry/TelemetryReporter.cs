using Velvevio.Telnofen.Logging;
using Velvevio.Telnofen.Tool.Common.Customization.Build.Logging.HintReporting;
using Velvevio.Telnofen.Tool.Common.Services.ConfigurationService;
using Velvevio.Telnofen.Tool.Common.Telemetry;
using System;

namespace Velvevio.Telnofen.Tool.App.Telemetry
{
	internal class TelemetryReporter
	{
		private TelnofenJavaProcess _javaProcess;

        private static readonly ILog LOG = Log.Get(typeof(TelemetryReporter));

        public TelemetryReporter(TelnofenJavaProcess javaProcess)
        {
			_javaProcess = javaProcess;
        }

        public void ReportEvent(ITelnofenTelemetryEvent telemetryEvent)
		{
			try
			{
                var map = new com.velvevio.telnofen.messages.results.SerializableMapOfMaps();
                map.setMap(telemetryEvent.getProperties());

                _javaProcess.SendRequestAsync(
					new com.velvevio.telnofen.messages.telemetry.ReportTelemetryEventMessage(
						telemetryEvent.getName(),
						telemetryEvent.getSimpleProperties(),
						map,
						telemetryEvent.getMetrics()));
			} 
			catch (Exception e)
			{
                LOG.Warn("Could not send telemetry data", e);
			}
		}
	}
}
