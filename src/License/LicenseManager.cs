/*
 * Runs the licence checks at startup through the Java process and sets flags for each licensed
 * feature. CheckForLicense asks for seven kinds of licence in a fixed order and refuses the run
 * when command-line mode or the essential features are missing. After that it applies performance
 * limits to every registered coding standards analyzer. CheckEulaAcceptance separately asks the
 * Java process whether the EULA is accepted for an install directory.
 */
using System;
using Velvevio.Dottest.Common.Api.Progress;
using Velvevio.Dottest.Logging;
using Velvevio.Dottest.Solutions;
using Velvevio.Dottest.Solutions.Analyzer.Api;
using Velvevio.Dottest.Solutions.Analyzer.CodingStandards;
using Velvevio.Dottest.Solutions.Analyzer.FlowAnalysis;
using Velvevio.Dottest.Tool.Common.Exceptions;
using Velvevio.Dottest.Tool.App.Exceptions;
using Velvevio.Dottest.Tool.App.Exceptions.Critical;
using Velvevio.Dottest.Tool.App.Java;
using Velvevio.Dottest.Tool.App.UI;
using Velvevio.Dottest.Services;
using com.velvevio.dottest.logging;

namespace Velvevio.Dottest.Tool.App.License
{
    internal class LicenseManager
    {
        private static readonly Velvevio.Dottest.Logging.ILog LOG = Velvevio.Dottest.Logging.Log.Get(typeof(LicenseManager));

        private java.util.Properties _localSettings;
        private DottestJavaProcess _javaProcess;
        private PresentationLayer _uiController;
        private bool _isCliRun;
        private bool _isCqa;
        /// <summary>
        /// Set only when command-line mode was granted through the desktop command-line fallback.
        /// SetPerformanceLimits then uses it to turn the limits on.
        /// </summary>
        private bool _isLimitedRun;

        /// <summary>
        /// These fields stay null until CheckForLicense has run, so the properties that read them
        /// are meant to be used only after that call.
        /// </summary>
        private LicenseDetails _mainDottestLicense;
        private LicenseDetails _codingStandardsLicense;
        private LicenseDetails _flowAnalysisLicense;

        public bool IsCommandLineLicensed { get; private set; }
        public bool IsCoverageLicensed { get; private set; }
        public bool IsUnitTestingLicensed { get; private set; }

        public bool IsDottestLicensed
        {
            get { return _mainDottestLicense.IsLicensed; }
        }

        public bool IsCodingStandardsLicensed
        {
            get { return _codingStandardsLicense.IsLicensed; }
        }

        public bool IsFlowAnalysisLicensed
        {
            get { return _flowAnalysisLicense.IsLicensed; }
        }

        internal LicenseManager(DottestJavaProcess javaProcess, PresentationLayer uiController, bool isCliRun, bool isCqa, java.util.Properties localSettings)
        {
            _javaProcess = javaProcess;
            _uiController = uiController;
            _isCliRun = isCliRun;
            _isCqa = isCqa;
            _localSettings = localSettings;
        }

        /// <summary>
        /// Asks the java part for the licences of this run; false, with the reason on the console, when it may not run.
        /// </summary>
        internal bool CheckForLicense(IProgress progress)
        {
            var validator = LicenseValidator.Instance;
            var console = _uiController.Console;
            // Seven progress units, one for each Sub(1) call. The seventh unit is used only when
            // the desktop command-line fallback is queried.
            progress.BeginTask(7);
            try
            {
                _mainDottestLicense = validator.DotTestLicenseDetails(_javaProcess, console, progress.Sub(1), _localSettings);
                _codingStandardsLicense = validator.CodingStandardsLicenseDetails(_javaProcess, console, progress.Sub(1), _localSettings);
                _flowAnalysisLicense = validator.FlowAnalysisLicenseDetails(_javaProcess, console, progress.Sub(1), _localSettings);
                IsCoverageLicensed = validator.DotTestCoverageDetails(_javaProcess, console, progress.Sub(1), _localSettings).IsLicensed;
                IsUnitTestingLicensed = validator.DotTestUnitTestDetails(_javaProcess, console, progress.Sub(1), _localSettings).IsLicensed;
                // Short-circuit: a non-CLI run or a CQA run counts as command-line licensed
                // without sending the automation request.
                IsCommandLineLicensed = !_isCliRun || _isCqa || validator.DotTestAutomationLicenseDetails(_javaProcess, console, progress.Sub(1), _localSettings).IsLicensed;
                if (!IsCommandLineLicensed)
                {
                    // If the automation licence is refused, the desktop command-line licence can
                    // still allow the run. In that case the run is marked as limited.
                    _isLimitedRun = IsCommandLineLicensed = validator.DotTestDesktopCommandLineLicenseDetails(_javaProcess, console, progress.Sub(1), _localSettings).IsLicensed;
                }
            }
            finally
            {
                // Progress is finished even when a validator call throws.
                progress.Done();
            }

            if (!IsCommandLineLicensed)
            {
                LOG.Error("Command line mode is not licensed.");
                console.Error(Resources.Messages.COMMAND_LINE_NOT_LICENSED);
                return false;
            }
            // The run needs the main licence and at least one of coding standards, flow analysis
            // or unit testing. For example, main licensed but all three refused gives false.
            if (!IsDottestLicensed || !(IsCodingStandardsLicensed || IsFlowAnalysisLicensed || IsUnitTestingLicensed))
            {
                LOG.Error("Essential features are not licensed.");
                console.Error(Resources.Messages.ESSENTIAL_FEATURES_NOT_LICENSED);
                return false;
            }
            // Runs only after both checks pass. Each registered coding standards analyzer gets
            // limits taken from its own licence.
            foreach (DottestServiceReference reference in DottestServicesProvider.GetServiceReferences<ICodingStandardsSolutionAnalyzer>(GetType()))
            {
                SetPerformanceLimits(DottestServicesProvider.GetService<ICodingStandardsSolutionAnalyzer>(GetType(), reference));
            }
            return true;
        }

        //CONFIGURE PERFORMANCE SETTINGS
        private void SetPerformanceLimits(ICodingStandardsSolutionAnalyzer analyzer)
        {
            var licence = GetLicenseDetails(analyzer);
            if (licence != null)
            {
                // Limits are enabled only for a limited run. The parallel job cap always comes
                // from the licence that matches the analyzer.
                analyzer.PerformanceLimits.PerformanceLimitsEnabled = _isLimitedRun;
                analyzer.PerformanceLimits.MaxParallelJobsLimit = licence.MaxParallelJobsLimit;
            }
        }

        /// <summary>
        /// Any analyzer other than the two known types throws NotImplementedException, and that
        /// exception escapes CheckForLicense.
        /// </summary>
        private LicenseDetails GetLicenseDetails(ICodingStandardsSolutionAnalyzer analyzer)
        {
            if (analyzer is CodingStandardsAnalyzer)
            {
                return _codingStandardsLicense;
            }
            else if (analyzer is FlowAnalysisAnalyzer)
            {
                return _flowAnalysisLicense;
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        internal bool CheckEulaAcceptance(string installDir,
                                          Velvevio.Dottest.Common.Api.IConfiguration localSettings,
                                          Velvevio.Dottest.Common.Api.Progress.IProgress progress)
        {
            try
            {
                var request = new com.velvevio.dottest.messages.license.EulaStatusRequest();
                request.setInstallDir(installDir);

                // The timeout depends on the request type and the local settings.
                var timeout = CommunicationTimeoutsResolver.ResolveTimeout(request, localSettings);

                // Exceptions from the request are not caught here, and the finally block still
                // finishes progress.
                return _javaProcess.SendRequestWaitForResponse<com.velvevio.dottest.messages.license.EulaStatusRequest,
                                                                 com.velvevio.dottest.messages.license.EulaStatusResponse>(request, timeout).getIsEulaAccepted();
            }
            finally
            {
                progress.Done();
            }
        }
    }
}
