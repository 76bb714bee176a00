/*
 * Counts the files a coding-standards driver run has checked. Of the listener callbacks, only
 * AfterFilesChecked does any work: it adds each reported batch size to a running total that Files
 * reads back. Every other notification is accepted and discarded.
 */
#region

using System.Collections.Generic;
using Velvevio.Dottest.Common.Api.Console;
using Velvevio.Dottest.CodingStandards.Common.Api; // DriverFileResource
using Velvevio.Dottest.CodingStandards.Common.Api.Violations;
using Velvevio.Dottest.CodingStandards.Driver.Common;
using Velvevio.Dottest.CodingStandards.Driver.Common.Results;

#endregion

namespace Velvevio.Dottest.Tool.App
{
    internal class OverviewCheckerDriverListener : ICheckerDriverListener
    {
        /// <summary>
        /// Exceptions reported during checking have no effect on the counts.
        /// </summary>
        public void AfterExceptionReported(ICollection<CheckerExceptionResult> result)
        {
        }

        public void AfterViolationReported(ICollection<IRunnerViolation> violations)
        {
        }

        public void AfterConsoleMessagePosted(string message, MessageType type, MessageSeverity severity)
        {
        }

        public void AfterFilesChecked(ICollection<DriverFileResource> resources)
        {
            // Each call reports one batch, so sizes add up across calls: batches of 3 and then 5
            // leave Files at 8.
            _files += resources.Count;
        }

        public void AfterProgressChanged(int ticks)
        {
        }

        public void AfterMetricsResultsReported(string resultsFile)
        {
        }

        public void AfterRoslynRulesResultsReported(string resultsFile)
        {
        }

        public void AfterMachineLearningAnalysisCompleted(string resultsFile)
        {
        }

        public void AfterSetupProblem(string problemType, int problemSeverity, string problemMessage,
            string[] problemErrors)
        {
        }

        /// <summary>
        /// Running total since construction, starting from zero and held as a long.
        /// </summary>
        public long Files
        {
            get { return _files; }
        }

        public long Violations
        {
            get { return _violations; }
        }

        private long _violations;
        private long _files;
    }
}
