/*
 * Queries the Java process for individual feature licences. Each public method only chooses a
 * request/response message pair and calls the generic IsFeatureLicensed. That method sends the
 * request under one progress unit, warns when the feature is refused, and copies the licence flag
 * and parallel job cap into a LicenseDetails. Failures are logged and never thrown, so callers
 * always receive a LicenseDetails object.
 */
using Velvevio.Dottest.Common.Api.Console;
using Velvevio.Dottest.Common.Api.Progress;
using Velvevio.Dottest.Logging;
using Velvevio.Dottest.Tool.App.Java;
using Velvevio.Dottest.Tool.App.Resources;
using com.velvevio.dottest.messages.console;
using com.velvevio.dottest.messages.license;

namespace Velvevio.Dottest.Tool.App.License
{
    internal class LicenseValidator : ILicenseValidator
    {
        private static readonly ILog LOG = Log.Get(typeof(LicenseValidator));

        /// <summary>
        /// A single shared instance. The private constructor blocks any other instance from being
        /// created.
        /// </summary>
        internal static LicenseValidator Instance { get; } = new LicenseValidator();

        private LicenseValidator()
        { }

        public LicenseDetails CodingStandardsLicenseDetails(DottestJavaProcess process, ILeveledConsole console, IProgress progress, java.util.Properties localSettings)
        {
            return IsFeatureLicensed<CodingStandardsLicenseRequest, CodingStandardsLicenseResponse>(process, console, progress, localSettings);
        }

        public LicenseDetails FlowAnalysisLicenseDetails(DottestJavaProcess process, ILeveledConsole console, IProgress progress, java.util.Properties localSettings)
        {
            return IsFeatureLicensed<FlowAnalysisLicenseRequest, FlowAnalysisLicenseResponse>(process, console, progress, localSettings);
        }

        public LicenseDetails DotTestLicenseDetails(DottestJavaProcess process, ILeveledConsole console, IProgress progress, java.util.Properties localSettings)
        {
            return IsFeatureLicensed<DotTestLicenseRequest, DotTestLicenseResponse>(process, console, progress, localSettings);
        }

        public LicenseDetails DotTestUnitTestDetails(DottestJavaProcess process, ILeveledConsole console, IProgress progress, java.util.Properties localSettings)
        {
            return IsFeatureLicensed<DotTestUnitTestLicenseRequest, DotTestUnitTestLicenseResponse>(process, console, progress, localSettings);
        }

        public LicenseDetails DotTestCoverageDetails(DottestJavaProcess process, ILeveledConsole console, IProgress progress, java.util.Properties localSettings)
        {
            return IsFeatureLicensed<DotTestCoverageLicenseRequest, DotTestCoverageLicenseResponse>(process, console, progress, localSettings);
        }

        /// <summary>
        /// The rule-category checks take suppressConsoleWarning so that callers checking rules
        /// lazily can skip the console warning.
        /// </summary>
        public LicenseDetails DotTestOwaspRulesDetails(DottestJavaProcess process, ILeveledConsole console, IProgress progress, java.util.Properties localSettings, bool suppressConsoleWarning)
        {
            return IsFeatureLicensed<DotTestOwaspRulesLicenseRequest, DotTestOwaspRulesLicenseResponse>(process, console, progress, localSettings, suppressConsoleWarning);
        }

        public LicenseDetails DotTestPciDssRulesDetails(DottestJavaProcess process, ILeveledConsole console, IProgress progress, java.util.Properties localSettings, bool suppressConsoleWarning)
        {
            return IsFeatureLicensed<DotTestPciDssRulesLicenseRequest, DotTestPciDssRulesLicenseResponse>(process, console, progress, localSettings, suppressConsoleWarning);
        }

        public LicenseDetails DotTestDisaStigRulesDetails(DottestJavaProcess process, ILeveledConsole console, IProgress progress, java.util.Properties localSettings, bool suppressConsoleWarning)
        {
            return IsFeatureLicensed<DotTestDisaStigRulesLicenseRequest, DotTestDisaStigRulesLicenseResponse>(process, console, progress, localSettings, suppressConsoleWarning);
        }

        public LicenseDetails DotTestSecurityRulesDetails(DottestJavaProcess process, ILeveledConsole console, IProgress progress, java.util.Properties localSettings, bool suppressConsoleWarning)
        {
            return IsFeatureLicensed<DotTestSecurityRulesLicenseRequest, DotTestSecurityRulesLicenseResponse>(process, console, progress, localSettings, suppressConsoleWarning);
        }

        public LicenseDetails DotTestCweRulesDetails(DottestJavaProcess process, ILeveledConsole console, IProgress progress, java.util.Properties localSettings, bool suppressConsoleWarning)
        {
            return IsFeatureLicensed<DotTestCweRulesLicenseRequest, DotTestCweRulesLicenseResponse>(process, console, progress, localSettings, suppressConsoleWarning);
        }

        public LicenseDetails DotTestAutomationLicenseDetails(DottestJavaProcess process, ILeveledConsole console, IProgress progress, java.util.Properties localSettings)
        {
            return IsFeatureLicensed<DotTestAutomationLicenseRequest, DotTestAutomationLicenseResponse>(process, console, progress, localSettings);
        }

        public LicenseDetails DotTestDesktopCommandLineLicenseDetails(DottestJavaProcess process, ILeveledConsole console, IProgress progress, java.util.Properties localSettings)
        {
            return IsFeatureLicensed<DotTestDesktopCommandLineLicenseRequest, DotTestDesktopCommandLineLicenseResponse>(process, console, progress, localSettings);
        }

        public LicenseDetails DotTestDtpLicenseDetails(DottestJavaProcess process, ILeveledConsole console, IProgress progress, java.util.Properties localSettings)
        {
            return IsFeatureLicensed<DotTestDtpLicenseRequest, DotTestDtpLicenseResponse>(process, console, progress, localSettings);
        }

        private LicenseDetails IsFeatureLicensed<TRequest, TResponse>(DottestJavaProcess process, ILeveledConsole console, IProgress progress, java.util.Properties localSettings, bool suppressConsoleWarning = false)
            where TRequest : AbstractLicenseRequest, new()
            where TResponse : AbstractLicenseResponse
        {
            // This object is returned with its defaults when there is no response or the request
            // fails.
            LicenseDetails featureLicenseDetails = new LicenseDetails();

            TRequest featureRequest = new TRequest();
            // The feature name comes from the request itself. It is used in the progress title and
            // in the warnings.
            string featureName = featureRequest.getRequestedLicensedFeatureName();

            progress.BeginTask(Messages.SETUP_LICENSE + featureName, 1);
            try
            {
                // The timeout is resolved per request type from the local settings.
                var timeout = CommunicationTimeoutsResolver.ResolveTimeout(featureRequest, localSettings);

                TResponse featureResponse = process
                    .SendRequestWaitForResponse<TRequest, TResponse>(featureRequest, timeout, progress: progress.Sub(1));

                // A null response leaves the default details unchanged.
                if (featureResponse != null)
                {
                    // A refused feature is reported on the console and in the log, unless the
                    // caller suppressed the warning.
                    if (!featureResponse.isLicensed() && !suppressConsoleWarning)
                    {
                        console.Warn(featureName + " feature is not licensed.", MessageSeverity.INFO);
                        LOG.Warn(featureName + Messages.FEATURE_NOT_LICENSED);
                    }
                    featureLicenseDetails.IsLicensed = featureResponse.isLicensed();
                    featureLicenseDetails.MaxParallelJobsLimit = featureResponse.getMaxParallelJobsLimit();
                }
            }
            catch (System.Exception e)
            {
                LOG.Error("Problem was encountered during license check: ", e);
            }
            finally
            {
                // Progress is finished on every path, including after an exception.
                progress.Done();
            }

            return featureLicenseDetails;
        }
    }
}
