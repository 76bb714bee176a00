// Stand-in for the engine protocol's report messages: preparing the reports before the analysis,
// and generating them after it, with the run's summary counts.
using System;
using com.velvevio.dottest.communicator;

namespace com.velvevio.dottest.messages.report
{
    [Serializable]
    public class InitializeReportsRequestMessage : AbstractProgressMessage
    {
    }

    [Serializable]
    public class InitializeReportsResponseMessage : AbstractMessage
    {
    }

    [Serializable]
    public class GenerateReportRequestMessage : AbstractProgressMessage
    {
    }

    // The summary of the reported run.
    [Serializable]
    public class GenerateReportResponseMessage : AbstractMessage
    {
        private int _filesInScope;
        private int _reportedStaticAnalysisViolations;
        private int _suppressedViolationsCount;
        private int _testCasesCount;
        private int _passedTestCasesCount;
        private int _failedTestCasesCount;
        private int _incompleteTestCasesCount;
        private int _coveredLines;
        private int _coverableLines;

        public int getFilesInScope()
        {
            return _filesInScope;
        }

        public void setFilesInScope(int filesInScope)
        {
            _filesInScope = filesInScope;
        }

        public int getReportedStaticAnalysisViolations()
        {
            return _reportedStaticAnalysisViolations;
        }

        public void setReportedStaticAnalysisViolations(int reportedStaticAnalysisViolations)
        {
            _reportedStaticAnalysisViolations = reportedStaticAnalysisViolations;
        }

        public int getSuppressedViolationsCount()
        {
            return _suppressedViolationsCount;
        }

        public void setSuppressedViolationsCount(int suppressedViolationsCount)
        {
            _suppressedViolationsCount = suppressedViolationsCount;
        }

        public int getTestCasesCount()
        {
            return _testCasesCount;
        }

        public void setTestCasesCount(int testCasesCount)
        {
            _testCasesCount = testCasesCount;
        }

        public int getPassedTestCasesCount()
        {
            return _passedTestCasesCount;
        }

        public void setPassedTestCasesCount(int passedTestCasesCount)
        {
            _passedTestCasesCount = passedTestCasesCount;
        }

        public int getFailedTestCasesCount()
        {
            return _failedTestCasesCount;
        }

        public void setFailedTestCasesCount(int failedTestCasesCount)
        {
            _failedTestCasesCount = failedTestCasesCount;
        }

        public int getIncompleteTestCasesCount()
        {
            return _incompleteTestCasesCount;
        }

        public void setIncompleteTestCasesCount(int incompleteTestCasesCount)
        {
            _incompleteTestCasesCount = incompleteTestCasesCount;
        }

        public int getCoveredLines()
        {
            return _coveredLines;
        }

        public void setCoveredLines(int coveredLines)
        {
            _coveredLines = coveredLines;
        }

        public int getCoverableLines()
        {
            return _coverableLines;
        }

        public void setCoverableLines(int coverableLines)
        {
            _coverableLines = coverableLines;
        }
    }
}
