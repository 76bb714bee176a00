/*
 * Decides, for each rule id, whether the rule belongs to a category that needs a licence which has
 * not been granted. A rule id prefix maps to a feature name, and each feature name maps to a check
 * that asks the validator only the first time it is needed, with console warnings suppressed.
 * Refused rules are gathered by feature in LicenseNotGrantedRules. Construction only builds the
 * lookup tables and sends no request.
 */
using System;
using System.Collections.Generic;
using Velvevio.Dottest.Common.Api.Console;
using Velvevio.Dottest.Common.Api.Progress;
using Velvevio.Dottest.Logging;
using Velvevio.Dottest.Tool.App.Java;
using Velvevio.Dottest.Tool.App.Resources;

namespace Velvevio.Dottest.Tool.App.License
{
    internal class RuleLicenseManager : IRuleLicenseManager
    {
        private static readonly ILog LOG = Log.Get(typeof(RuleLicenseManager));
        
        private ILicenseValidator _licenseValidator;
        private DottestJavaProcess _javaProcess;
        private ILeveledConsole _console;
        private IProgress _progress;
        private java.util.Properties _localSettings;
        
        /// <summary>
        /// Maps a rule id prefix to a feature name. Several prefixes share one feature; for
        /// example, the three OWASP prefixes all map to "OWASP Rules".
        /// </summary>
        private IDictionary<String, String> _licensedCategories;
        /// <summary>
        /// Every feature name used as a value in _licensedCategories needs an entry here; otherwise
        /// the lookup in IsFeatureLicensed throws KeyNotFoundException.
        /// </summary>
        private IDictionary<String, Func<bool>> _licensedFeatures;

        private LicenseDetails _cweSansRulesLicense;
        private LicenseDetails _owaspRulesLicense;
        private LicenseDetails _pciDssRulesLicense;
        private LicenseDetails _disaStigRulesLicense;
        private LicenseDetails _securityRulesLicense;

        /// <summary>
        /// Maps a feature name to the refused rule ids. A HashSet keeps an id that is checked more
        /// than once from being recorded twice.
        /// </summary>
        public Dictionary<string, HashSet<String>> LicenseNotGrantedRules { get; private set; } = new Dictionary<string, HashSet<string>>();

        public RuleLicenseManager(
            ILicenseValidator licenseValidator,
            DottestJavaProcess javaProcess,
            ILeveledConsole console,
            java.util.Properties localSettings,
            IProgress progress)
        {
            _licenseValidator = licenseValidator;
            _javaProcess = javaProcess;
            _console = console;
            _progress = progress;
            _localSettings = localSettings;

            SetupLicenses();
        }

        private void SetupLicenses()
        {
            _licensedCategories = new Dictionary<string, string> {
                {"CWE", "CWE Rules"},
                {"OWASP2017", "OWASP Rules"},
                {"OWASP2019", "OWASP Rules"},
                {"OWASP2021", "OWASP Rules"},
                {"PCIDSS32", "PCI DSS Rules"},
                {"PCIDSS40", "PCI DSS Rules"},
                {"APSC_DV", "DISA STIG Rules"},
                {"VVSG", "Security Rules"},
                {"BD.SECURITY", "Security Rules"},
                {"CS.SEC", "Security Rules"},
                {"SEC", "Security Rules"},
                {"SPR", "Security Rules"}
            };

            _licensedFeatures = new Dictionary<string, Func<bool>>() {
                {"CWE Rules", () => IsCweLicensed},
                { "OWASP Rules", () => IsOwaspLicensed },
                { "PCI DSS Rules", () => IsPciDssLicensed },
                { "DISA STIG Rules", () => IsDisaStigLicensed },
                { "Security Rules", () => IsSecurityLicensed }
            };
        }

        public bool IsRuleUnlicensed(String ruleId)
        {
            // Because a dot is appended to each prefix, a rule id matches at most one of these
            // prefixes.
            foreach (var category in _licensedCategories)
            {
                var ruleCategory = category.Key;
                var feature = category.Value;

                // With the dot, "SEC" matches "SEC.X" but not "SECURITY.X", and "CWE.79" maps to
                // "CWE Rules".
                if (ruleId.StartsWith($"{ruleCategory}."))
                {
                    // The first check for a feature may send a request to the Java process. Later
                    // checks reuse the cached answer.
                    if (!IsFeatureLicensed(feature))
                    {
                        if (!LicenseNotGrantedRules.ContainsKey(feature))
                        {
                            LicenseNotGrantedRules[feature] = new HashSet<string>();
                        }

                        // Each refused rule is recorded under its feature before true is returned,
                        // and the set is created on first use.
                        LicenseNotGrantedRules[feature].Add(ruleId);

                        LOG.Debug($"Rule {ruleId} is NOT licensed.");
                        return true;
                    }

                    LOG.Debug($"Rule {ruleId} is licensed.");
                    return false;
                }
            }

            // An id that matches no prefix needs no licence and is never recorded.
            LOG.Debug($"Rule {ruleId} does not need a license.");
            return false;
        }

        private bool IsFeatureLicensed(String featureName)
        {
            return _licensedFeatures[featureName]();
        }

        private bool IsCweLicensed
        {
            get
            {
                // A null field means the feature has not been asked yet. After the first query the
                // stored details are reused for every later rule.
                if (_cweSansRulesLicense == null)
                {
                    LOG.Debug("Checking if CWE Rules feature is licensed...");
                    // suppressConsoleWarning is true, so a refused category adds no console
                    // warning here. The refused rules are collected in LicenseNotGrantedRules
                    // instead.
                    _cweSansRulesLicense = _licenseValidator.DotTestCweRulesDetails(_javaProcess, _console, _progress, _localSettings, suppressConsoleWarning: true);
                    LOG.Debug($"CWE feature licensed: ${_cweSansRulesLicense}");
                }
                return _cweSansRulesLicense.IsLicensed;
            }
        }

        private bool IsOwaspLicensed
        {
            get
            {
                if (_owaspRulesLicense == null)
                {
                    LOG.Debug("Checking if OWASP Rules feature is licensed...");
                    // The same single lazy query, with no console warning, is used for the other
                    // four features below.
                    _owaspRulesLicense = _licenseValidator.DotTestOwaspRulesDetails(_javaProcess, _console, _progress, _localSettings, suppressConsoleWarning: true);
                    LOG.Debug($"OWASP feature licensed: ${_owaspRulesLicense}");
                }
                return _owaspRulesLicense.IsLicensed;
            }
        }

        private bool IsPciDssLicensed
        {
            get
            {
                if (_pciDssRulesLicense == null)
                {
                    LOG.Debug("Checking if PCI DSS Rules feature is licensed...");
                    _pciDssRulesLicense = _licenseValidator.DotTestPciDssRulesDetails(_javaProcess, _console, _progress, _localSettings, suppressConsoleWarning: true);
                    LOG.Debug($"PCI DSS feature licensed: ${_pciDssRulesLicense}");
                }
                return _pciDssRulesLicense.IsLicensed;
            }
        }

        private bool IsDisaStigLicensed
        {
            get
            {
                if (_disaStigRulesLicense == null)
                {
                    LOG.Debug("Checking if DISA STIG Rules feature is licensed...");
                    _disaStigRulesLicense = _licenseValidator.DotTestDisaStigRulesDetails(_javaProcess, _console, _progress, _localSettings, suppressConsoleWarning: true);
                    LOG.Debug($"DISA STIG feature licensed: ${_disaStigRulesLicense}");
                }
                return _disaStigRulesLicense.IsLicensed;
            }
        }

        private bool IsSecurityLicensed
        {
            get
            {
                if (_securityRulesLicense == null)
                {
                    LOG.Debug("Checking if Security Rules feature is licensed...");
                    _securityRulesLicense = _licenseValidator.DotTestSecurityRulesDetails(_javaProcess, _console, _progress, _localSettings, suppressConsoleWarning: true);
                    LOG.Debug($"Security Rules feature licensed: ${_securityRulesLicense}");
                }
                return _securityRulesLicense.IsLicensed;
            }
        }


    }
}
