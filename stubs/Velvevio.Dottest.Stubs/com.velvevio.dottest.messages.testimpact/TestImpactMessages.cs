// Stand-in for the engine protocol's test impact analysis: from a reference coverage and report,
// the tests affected by the changes under the sources root.
using System;
using com.velvevio.dottest.communicator;

namespace com.velvevio.dottest.messages.testimpact
{
    [Serializable]
    public class ImpactedTestsRequestMessage : AbstractMessage
    {
        private string _referenceCoverageFile;
        private string _referenceReportFile;
        private string _sourcesRootDir;

        public void setReferenceCoverageFile(string referenceCoverageFile)
        {
            _referenceCoverageFile = referenceCoverageFile;
        }

        public string getReferenceReportFile()
        {
            return _referenceReportFile;
        }

        public void setReferenceReportFile(string referenceReportFile)
        {
            _referenceReportFile = referenceReportFile;
        }

        public void setSourcesRootDir(string sourcesRootDir)
        {
            _sourcesRootDir = sourcesRootDir;
        }
    }

    // Whether the analysis succeeded, and the paths of the tests to run (string).
    [Serializable]
    public class ImpactedTestsResponseMessage : AbstractMessage
    {
        private bool _isSuccessful;
        private java.util.List _testPathsToExecute = new java.util.ArrayList();

        public bool getIsSuccessful()
        {
            return _isSuccessful;
        }

        public void setIsSuccessful(bool isSuccessful)
        {
            _isSuccessful = isSuccessful;
        }

        public java.util.List getTestPathsToExecute()
        {
            return _testPathsToExecute;
        }
    }
}
