using System;
using Velvevio.Dottest.Common.Api.Progress;
using Velvevio.Dottest.Common.Api.Types;
using Velvevio.Dottest.Common.Config.Util.Progress;
using Velvevio.Dottest.Common.Util.IO;
using Velvevio.Dottest.Logging;
using Velvevio.Dottest.Solutions;
using Velvevio.Dottest.Solutions.Analyzer.Api;
using Velvevio.Dottest.Solutions.Analyzer.CodingStandards;
using Velvevio.Dottest.Solutions.Analyzer.FlowAnalysis;
using Velvevio.Dottest.Tool.Common.Exceptions;
using Velvevio.Dottest.Tool.App.Exceptions;
using Velvevio.Dottest.Tool.App.Exceptions.Critical;
using Velvevio.Dottest.Tool.App.Exceptions.Error;
using Velvevio.Dottest.Tool.App.Java;
using Velvevio.Dottest.Tool.App.Util;
using Velvevio.Dottest.Tool.App.UI;
using Velvevio.Dottest.Tool.Common.Protocol;
using Velvevio.Dottest.Tool.Common.Util;
using Velvevio.Dottest.Tool.App.Exceptions.Warning;
using ExecutionContext = Velvevio.Dottest.Tool.App.Context.ExecutionContext;
using Control = Velvevio.Dottest.Net20.Wrappers.ControlWrapper.Control;
using Velvevio.Dottest.Common.Log.Api;
using Velvevio.Dottest.Common.Util.TypeConversion;
using Velvevio.Dottest.Common.Util.Validation;
using Velvevio.Dottest.Logging.Osgi;
using Velvevio.Dottest.Services;
using Velvevio.Dottest.Services.Util;
using Velvevio.Dottest.Common.Config.Util;
using com.velvevio.dottest.logging;
using Velvevio.Dottest.Version.Api;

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
        private bool _isLimitedRun;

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

        //CONFIGURE PERFORMANCE SETTINGS
        private void SetPerformanceLimits(ICodingStandardsSolutionAnalyzer analyzer)
        {
            var licence = GetLicenseDetails(analyzer);
            if (licence != null)
            {
                analyzer.PerformanceLimits.PerformanceLimitsEnabled = _isLimitedRun;
                analyzer.PerformanceLimits.MaxParallelJobsLimit = licence.MaxParallelJobsLimit;
            }
        }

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

                var timeout = CommunicationTimeoutsResolver.ResolveTimeout(request, localSettings);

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
