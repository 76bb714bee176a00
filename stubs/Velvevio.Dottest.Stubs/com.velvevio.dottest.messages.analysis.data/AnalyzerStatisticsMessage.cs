// Stand-in for the engine protocol's analyzer statistics: how long an analysis type ran.
using System;
using com.velvevio.dottest.communicator;

namespace com.velvevio.dottest.messages.analysis.data
{
    [Serializable]
    public class AnalyzerStatisticsMessage : AbstractMessage
    {
        private readonly int _analysisType;
        private readonly long _milliseconds;

        public AnalyzerStatisticsMessage(int analysisType, long milliseconds)
        {
            _analysisType = analysisType;
            _milliseconds = milliseconds;
        }
    }
}
