// Stand-in for the engine protocol's notification of a machine-learning results file for the engine to read.
using System;
using com.velvevio.dottest.communicator;

namespace com.velvevio.dottest.messages.mlearning
{
    [Serializable]
    public class ProcessMachineLearningResultsMessage : AbstractMessage
    {
        private string _resultsPath;

        public void setResultsPath(string resultsPath)
        {
            _resultsPath = resultsPath;
        }
    }
}
