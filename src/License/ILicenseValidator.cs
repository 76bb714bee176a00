/*
 * Declares one license query per feature, and each query returns a LicenseDetails for that
 * feature. All of them receive a DottestJavaProcess, a leveled console, a progress sink, and local
 * settings typed as java.util.Properties, which is a Java collection type rather than a .NET one.
 */
using java.util;
using Velvevio.Dottest.Common.Api.Console;
using Velvevio.Dottest.Common.Api.Progress;

namespace Velvevio.Dottest.Tool.App.License
{
	internal interface ILicenseValidator
	{
		LicenseDetails CodingStandardsLicenseDetails(DottestJavaProcess process, ILeveledConsole console, IProgress progress, Properties localSettings);
		LicenseDetails FlowAnalysisLicenseDetails(DottestJavaProcess process, ILeveledConsole console, IProgress progress, Properties localSettings);
		LicenseDetails DotTestLicenseDetails(DottestJavaProcess process, ILeveledConsole console, IProgress progress, Properties localSettings);
		LicenseDetails DotTestUnitTestDetails(DottestJavaProcess process, ILeveledConsole console, IProgress progress, Properties localSettings);
        LicenseDetails DotTestCoverageDetails(DottestJavaProcess process, ILeveledConsole console, IProgress progress, Properties localSettings);
        /// <summary>
        /// Only the five rule-set queries, from Owasp through Cwe, take the extra
        /// suppressConsoleWarning flag. Keep that flag in the same position when adding another
        /// rule-set query.
        /// </summary>
        LicenseDetails DotTestOwaspRulesDetails(DottestJavaProcess process, ILeveledConsole console, IProgress progress, Properties localSettings, bool suppressConsoleWarning);
        LicenseDetails DotTestPciDssRulesDetails(DottestJavaProcess process, ILeveledConsole console, IProgress progress, Properties localSettings, bool suppressConsoleWarning);
        LicenseDetails DotTestDisaStigRulesDetails(DottestJavaProcess process, ILeveledConsole console, IProgress progress, Properties localSettings, bool suppressConsoleWarning);
        LicenseDetails DotTestSecurityRulesDetails(DottestJavaProcess process, ILeveledConsole console, IProgress progress, Properties localSettings, bool suppressConsoleWarning);
        LicenseDetails DotTestCweRulesDetails(DottestJavaProcess process, ILeveledConsole console, IProgress progress, Properties localSettings, bool suppressConsoleWarning);
		LicenseDetails DotTestAutomationLicenseDetails(DottestJavaProcess process, ILeveledConsole console, IProgress progress, Properties localSettings);
        LicenseDetails DotTestDesktopCommandLineLicenseDetails(DottestJavaProcess process, ILeveledConsole console, IProgress progress, Properties localSettings);
        LicenseDetails DotTestDtpLicenseDetails(DottestJavaProcess process, ILeveledConsole console, IProgress progress, Properties localSettings);
	}
}
