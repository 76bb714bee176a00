// Stand-in for the engine protocol's notifications of results files for the engine to read:
// metrics results and Roslyn rules results.
using System;
using com.velvevio.dottest.communicator;

namespace com.velvevio.dottest.messages.metrics
{
    [Serializable]
    public class ProcessMetricsResultsMessage : AbstractMessage
    {
        private string _metricsResultsPath;

        public void setMetricsResultsPath(string metricsResultsPath)
        {
            _metricsResultsPath = metricsResultsPath;
        }
    }

    [Serializable]
    public class ProcessRoslynRulesResultsMessage : AbstractMessage
    {
        private string _roslynRulesResultsPath;

        public void setRoslynRulesResultsPath(string roslynRulesResultsPath)
        {
            _roslynRulesResultsPath = roslynRulesResultsPath;
        }
    }
}
