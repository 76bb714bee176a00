// Stand-in for the engine protocol's coverage messages: the static coverage files, and the
// folders of dynamic (runtime) coverage data, for the engine to process.
using System;
using com.velvevio.dottest.communicator;

namespace com.velvevio.dottest.messages.coverage
{
    [Serializable]
    public class ProcessStaticCoverageMessage : AbstractMessage
    {
        private bool _isCollectStaticCoverageMode;
        private bool _isMergeCoverageMode;
        private string[] _coverageFiles;

        public void setIsCollectStaticCoverageMode(bool isCollectStaticCoverageMode)
        {
            _isCollectStaticCoverageMode = isCollectStaticCoverageMode;
        }

        public void setIsMergeCoverageMode(bool isMergeCoverageMode)
        {
            _isMergeCoverageMode = isMergeCoverageMode;
        }

        public string[] getCoverageFiles()
        {
            return _coverageFiles;
        }

        public void setCoverageFiles(string[] coverageFiles)
        {
            _coverageFiles = coverageFiles;
        }
    }

    [Serializable]
    public class ProcessDynamicCoverageRequestMessage : AbstractMessage
    {
        private string[] _coverageDirs;

        public string[] getCoverageDirs()
        {
            return _coverageDirs;
        }

        public void setCoverageDirs(string[] coverageDirs)
        {
            _coverageDirs = coverageDirs;
        }
    }

    [Serializable]
    public class ProcessDynamicCoverageResponseMessage : AbstractMessage
    {
    }
}
