// Stand-in for the maker's profiler: what the run cost, written to the log.
using System.Diagnostics;
using Velvevio.Dottest.Logging;

namespace Velvevio.Dottest.Tool.Common.Profiling
{
    public sealed class Profiler
    {
        private static readonly ILog LOG = Log.Get(typeof(Profiler));

        public static Profiler Default { get; } = new Profiler();

        public void DumpResults()
        {
            using (var process = Process.GetCurrentProcess())
            {
                LOG.Info("Processor time: " + process.TotalProcessorTime + ", peak working set: " + process.PeakWorkingSet64 / (1024 * 1024) + " MB");
            }
        }
    }
}
