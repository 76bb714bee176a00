// Stand-in for the maker's telemetry event: a name with simple properties, nested properties and metrics.
namespace Velvevio.Dottest.Tool.Common.Telemetry
{
    public interface IDottestTelemetryEvent
    {
        string getName();
        java.util.Map getSimpleProperties();
        java.util.Map getProperties();
        java.util.Map getMetrics();
    }
}
