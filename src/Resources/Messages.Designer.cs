namespace Velvevio.Dottest.Tool.App.Resources {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Messages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Messages() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Velvevio.Dottest.Tool.App.Resources.Messages", typeof(Messages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ANALYSIS_SKIPPED_PROJECTID_CLASH {
            get {
                return ResourceManager.GetString("ANALYSIS_SKIPPED_PROJECTID_CLASH", resourceCulture);
            }
        }
        
        internal static string ASSEMBLIES_ANALYZING {
            get {
                return ResourceManager.GetString("ASSEMBLIES_ANALYZING", resourceCulture);
            }
        }
        
        internal static string ASSEMBLIES_SEARCHING {
            get {
                return ResourceManager.GetString("ASSEMBLIES_SEARCHING", resourceCulture);
            }
        }
        
        internal static string ASSEMBLY_ANALYZING {
            get {
                return ResourceManager.GetString("ASSEMBLY_ANALYZING", resourceCulture);
            }
        }
        
        internal static string AVAILABLE_CONFIG_NAMES {
            get {
                return ResourceManager.GetString("AVAILABLE_CONFIG_NAMES", resourceCulture);
            }
        }
        
        internal static string AVAILABLE_FOLLOWING_CONFIG_NAMES {
            get {
                return ResourceManager.GetString("AVAILABLE_FOLLOWING_CONFIG_NAMES", resourceCulture);
            }
        }
        
        internal static string BUILDER_MSBUIL_NOT_FOUND_WEBSITE_NOT_BUILT {
            get {
                return ResourceManager.GetString("BUILDER_MSBUIL_NOT_FOUND_WEBSITE_NOT_BUILT", resourceCulture);
            }
        }
        
        internal static string BUILDERS_MISSING {
            get {
                return ResourceManager.GetString("BUILDERS_MISSING", resourceCulture);
            }
        }
        
        internal static string BUILDERS_NOT_SUPPORT_PROJECTS {
            get {
                return ResourceManager.GetString("BUILDERS_NOT_SUPPORT_PROJECTS", resourceCulture);
            }
        }
        
        internal static string BUILDERS_NOT_SUPPORT_SOLUTION {
            get {
                return ResourceManager.GetString("BUILDERS_NOT_SUPPORT_SOLUTION", resourceCulture);
            }
        }
        
        internal static string BUILDERS_NOT_SUPPORT_WEBSITE {
            get {
                return ResourceManager.GetString("BUILDERS_NOT_SUPPORT_WEBSITE", resourceCulture);
            }
        }
        
        internal static string CODE_REVIEW_ENABLED_WARN {
            get {
                return ResourceManager.GetString("CODE_REVIEW_ENABLED_WARN", resourceCulture);
            }
        }
        
        internal static string COMMAND_LINE_NOT_LICENSED {
            get {
                return ResourceManager.GetString("COMMAND_LINE_NOT_LICENSED", resourceCulture);
            }
        }
        
        internal static string CONFIGURATION_DEFAULT_REMOVE_SWITCHES {
            get {
                return ResourceManager.GetString("CONFIGURATION_DEFAULT_REMOVE_SWITCHES", resourceCulture);
            }
        }
        
        internal static string CONFIGURATION_DEFAULT_SPECIFY_PLATFORM_SWITCH {
            get {
                return ResourceManager.GetString("CONFIGURATION_DEFAULT_SPECIFY_PLATFORM_SWITCH", resourceCulture);
            }
        }
        
        internal static string CONFIGURATION_DEFAULT_SPECIFY_SWITCHES {
            get {
                return ResourceManager.GetString("CONFIGURATION_DEFAULT_SPECIFY_SWITCHES", resourceCulture);
            }
        }
        
        internal static string CONFIGURATION_IN_SETTINGS_INVALID {
            get {
                return ResourceManager.GetString("CONFIGURATION_IN_SETTINGS_INVALID", resourceCulture);
            }
        }
        
        internal static string CONFIGURATION_NO_MATCH_IN_SOLUTION {
            get {
                return ResourceManager.GetString("CONFIGURATION_NO_MATCH_IN_SOLUTION", resourceCulture);
            }
        }
        
        internal static string CONFIGURATION_NOT_EXISTS_IN_PROJECTS {
            get {
                return ResourceManager.GetString("CONFIGURATION_NOT_EXISTS_IN_PROJECTS", resourceCulture);
            }
        }
        
        internal static string CONFIGURATION_NOT_SPECIFIED {
            get {
                return ResourceManager.GetString("CONFIGURATION_NOT_SPECIFIED", resourceCulture);
            }
        }
        
        internal static string CONFIGURATION_PLATFORM_NO_MATCH_IN_SOLUTION {
            get {
                return ResourceManager.GetString("CONFIGURATION_PLATFORM_NO_MATCH_IN_SOLUTION", resourceCulture);
            }
        }
        
        internal static string CONFIGURATION_SPECIFY {
            get {
                return ResourceManager.GetString("CONFIGURATION_SPECIFY", resourceCulture);
            }
        }
        
        internal static string CONFIGURATION_WRONG_VERSION {
            get {
                return ResourceManager.GetString("CONFIGURATION_WRONG_VERSION", resourceCulture);
            }
        }
        
        internal static string COVERAGE_DYNAMIC_INVALID_PATH {
            get {
                return ResourceManager.GetString("COVERAGE_DYNAMIC_INVALID_PATH", resourceCulture);
            }
        }
        
        internal static string COVERAGE_DYNAMIC_REPORTING_FROM_DIR {
            get {
                return ResourceManager.GetString("COVERAGE_DYNAMIC_REPORTING_FROM_DIR", resourceCulture);
            }
        }
        
        internal static string COVERAGE_DYNAMIC_REPORTING_FROM_ZIP {
            get {
                return ResourceManager.GetString("COVERAGE_DYNAMIC_REPORTING_FROM_ZIP", resourceCulture);
            }
        }
        
        internal static string COVERAGE_EXTRACTING_ARCHIVE {
            get {
                return ResourceManager.GetString("COVERAGE_EXTRACTING_ARCHIVE", resourceCulture);
            }
        }
        
        internal static string COVERAGE_EXTRACTING_FAILED {
            get {
                return ResourceManager.GetString("COVERAGE_EXTRACTING_FAILED", resourceCulture);
            }
        }
        
        internal static string COVERAGE_STATIC_INFORMATION_NOT_FOUND {
            get {
                return ResourceManager.GetString("COVERAGE_STATIC_INFORMATION_NOT_FOUND", resourceCulture);
            }
        }
        
        internal static string COVERAGE_STATIC_INVALID_PATH {
            get {
                return ResourceManager.GetString("COVERAGE_STATIC_INVALID_PATH", resourceCulture);
            }
        }
        
        internal static string COVERAGE_STATIC_REPORTING_FROM_DIR {
            get {
                return ResourceManager.GetString("COVERAGE_STATIC_REPORTING_FROM_DIR", resourceCulture);
            }
        }
        
        internal static string COVERAGE_STATIC_REPORTING_FROM_FILE {
            get {
                return ResourceManager.GetString("COVERAGE_STATIC_REPORTING_FROM_FILE", resourceCulture);
            }
        }
        
        internal static string DEPRECATED_RULES_DETECTED {
            get {
                return ResourceManager.GetString("DEPRECATED_RULES_DETECTED", resourceCulture);
            }
        }
        
        internal static string DTP_NOT_REFRESHED {
            get {
                return ResourceManager.GetString("DTP_NOT_REFRESHED", resourceCulture);
            }
        }
        
        internal static string DUP_CODE_RULES_WARNING {
            get {
                return ResourceManager.GetString("DUP_CODE_RULES_WARNING", resourceCulture);
            }
        }
        
        internal static string EMPTY_CONFIG_PROVIDED {
            get {
                return ResourceManager.GetString("EMPTY_CONFIG_PROVIDED", resourceCulture);
            }
        }
        
        internal static string EMPTY_CONFIG_PROVIDED_BY_SETTINGS {
            get {
                return ResourceManager.GetString("EMPTY_CONFIG_PROVIDED_BY_SETTINGS", resourceCulture);
            }
        }
        
        internal static string ENCRYPTED_PASSWORD {
            get {
                return ResourceManager.GetString("ENCRYPTED_PASSWORD", resourceCulture);
            }
        }
        
        internal static string ENGINE_NOT_LICENSED {
            get {
                return ResourceManager.GetString("ENGINE_NOT_LICENSED", resourceCulture);
            }
        }
        
        internal static string ERROR_DURING_RESOLVING {
            get {
                return ResourceManager.GetString("ERROR_DURING_RESOLVING", resourceCulture);
            }
        }
        
        internal static string ERROR_DURING_TEST_CONFIGURATION_INIT {
            get {
                return ResourceManager.GetString("ERROR_DURING_TEST_CONFIGURATION_INIT", resourceCulture);
            }
        }
        
        internal static string ESSENTIAL_FEATURES_NOT_LICENSED {
            get {
                return ResourceManager.GetString("ESSENTIAL_FEATURES_NOT_LICENSED", resourceCulture);
            }
        }
        
        internal static string EXCEPTION_OCCURED {
            get {
                return ResourceManager.GetString("EXCEPTION_OCCURED", resourceCulture);
            }
        }
        
        internal static string EXCEPTION_OCCURED_DURING_STARTUP {
            get {
                return ResourceManager.GetString("EXCEPTION_OCCURED_DURING_STARTUP", resourceCulture);
            }
        }
        
        internal static string EXECUTABLE_FILE_DOES_NOT_EXIST {
            get {
                return ResourceManager.GetString("EXECUTABLE_FILE_DOES_NOT_EXIST", resourceCulture);
            }
        }
        
        internal static string EXTERNAL_EXECUTABLE_ANALYSIS_START {
            get {
                return ResourceManager.GetString("EXTERNAL_EXECUTABLE_ANALYSIS_START", resourceCulture);
            }
        }
        
        internal static string FEATURE_NOT_LICENSED {
            get {
                return ResourceManager.GetString("FEATURE_NOT_LICENSED", resourceCulture);
            }
        }
        
        internal static string FILE_NOT_EXIST {
            get {
                return ResourceManager.GetString("FILE_NOT_EXIST", resourceCulture);
            }
        }
        
        internal static string FILES_SOURCE_MATCHING {
            get {
                return ResourceManager.GetString("FILES_SOURCE_MATCHING", resourceCulture);
            }
        }
        
        internal static string FILES_SOURCE_PARSING {
            get {
                return ResourceManager.GetString("FILES_SOURCE_PARSING", resourceCulture);
            }
        }
        
        internal static string FXCOP_ENABLED_WARN {
            get {
                return ResourceManager.GetString("FXCOP_ENABLED_WARN", resourceCulture);
            }
        }
        
        internal static string GENERATION_ENABLED_WARN {
            get {
                return ResourceManager.GetString("GENERATION_ENABLED_WARN", resourceCulture);
            }
        }
        
        internal static string INCOMPATIBLE_TEST_CONFIG_MESSAGE {
            get {
                return ResourceManager.GetString("INCOMPATIBLE_TEST_CONFIG_MESSAGE", resourceCulture);
            }
        }
        
        internal static string INVALID_TEST_TAG_FILTER_SWITCH {
            get {
                return ResourceManager.GetString("INVALID_TEST_TAG_FILTER_SWITCH", resourceCulture);
            }
        }
        
        internal static string LICENSE_MACHINEID {
            get {
                return ResourceManager.GetString("LICENSE_MACHINEID", resourceCulture);
            }
        }
        
        internal static string LIST_FILE_CANNOT_BE_FOUND {
            get {
                return ResourceManager.GetString("LIST_FILE_CANNOT_BE_FOUND", resourceCulture);
            }
        }
        
        internal static string LIST_FILE_CANNOT_BE_PROCESSED {
            get {
                return ResourceManager.GetString("LIST_FILE_CANNOT_BE_PROCESSED", resourceCulture);
            }
        }
        
        internal static string LIST_FILE_MISSING {
            get {
                return ResourceManager.GetString("LIST_FILE_MISSING", resourceCulture);
            }
        }
        
        internal static string LOCALSETTINGS_FILE_NOT_EXIST {
            get {
                return ResourceManager.GetString("LOCALSETTINGS_FILE_NOT_EXIST", resourceCulture);
            }
        }
        
        internal static string METADATA_READING {
            get {
                return ResourceManager.GetString("METADATA_READING", resourceCulture);
            }
        }
        
        internal static string METADATA_READING_OF {
            get {
                return ResourceManager.GetString("METADATA_READING_OF", resourceCulture);
            }
        }
        
        internal static string METRICS_ENABLED_WARN {
            get {
                return ResourceManager.GetString("METRICS_ENABLED_WARN", resourceCulture);
            }
        }
        
        internal static string MSTEST_ADDIN_CORRUPTED {
            get {
                return ResourceManager.GetString("MSTEST_ADDIN_CORRUPTED", resourceCulture);
            }
        }
        
        internal static string MSTEST_ADDIN_NOT_INSTALLED {
            get {
                return ResourceManager.GetString("MSTEST_ADDIN_NOT_INSTALLED", resourceCulture);
            }
        }
        
        internal static string MSTEST_NOT_INTEGRATED {
            get {
                return ResourceManager.GetString("MSTEST_NOT_INTEGRATED", resourceCulture);
            }
        }
        
        internal static string NAME_AND_COPYRIGHTS {
            get {
                return ResourceManager.GetString("NAME_AND_COPYRIGHTS", resourceCulture);
            }
        }
        
        internal static string NO_LICENSE_FOR_FEATURE_WITH_RULES {
            get {
                return ResourceManager.GetString("NO_LICENSE_FOR_FEATURE_WITH_RULES", resourceCulture);
            }
        }
        
        internal static string NO_RULES_IN_TEST_CONFIG {
            get {
                return ResourceManager.GetString("NO_RULES_IN_TEST_CONFIG", resourceCulture);
            }
        }
        
        internal static string NO_SOLUTION_PLATFORM {
            get {
                return ResourceManager.GetString("NO_SOLUTION_PLATFORM", resourceCulture);
            }
        }
        
        internal static string NO_SOLUTION_PLATFORM_IN_SOLUTION {
            get {
                return ResourceManager.GetString("NO_SOLUTION_PLATFORM_IN_SOLUTION", resourceCulture);
            }
        }
        
        internal static string NOT_SUPPORTED_PROJECTS {
            get {
                return ResourceManager.GetString("NOT_SUPPORTED_PROJECTS", resourceCulture);
            }
        }
        
        internal static string PLATFORM_AUTO_RESOLVE {
            get {
                return ResourceManager.GetString("PLATFORM_AUTO_RESOLVE", resourceCulture);
            }
        }
        
        internal static string PRECISION_ENHANCE {
            get {
                return ResourceManager.GetString("PRECISION_ENHANCE", resourceCulture);
            }
        }
        
        internal static string PROBLEM_DURING_TEST_CONFIGURATION_INITIALIZATION {
            get {
                return ResourceManager.GetString("PROBLEM_DURING_TEST_CONFIGURATION_INITIALIZATION", resourceCulture);
            }
        }
        
        internal static string PROBLEM_LEGACY_MODE_DISABLED {
            get {
                return ResourceManager.GetString("PROBLEM_LEGACY_MODE_DISABLED", resourceCulture);
            }
        }
        
        internal static string PROJECT_FILES_NOT_FOUND {
            get {
                return ResourceManager.GetString("PROJECT_FILES_NOT_FOUND", resourceCulture);
            }
        }
        
        internal static string PROJECTS_CANNOT_RESOLVE {
            get {
                return ResourceManager.GetString("PROJECTS_CANNOT_RESOLVE", resourceCulture);
            }
        }
        
        internal static string REFERENCES_MISSING_NOT_PRECISE_ANALYSIS {
            get {
                return ResourceManager.GetString("REFERENCES_MISSING_NOT_PRECISE_ANALYSIS", resourceCulture);
            }
        }
        
        internal static string REFERENCES_NOT_RESOLVED {
            get {
                return ResourceManager.GetString("REFERENCES_NOT_RESOLVED", resourceCulture);
            }
        }
        
        internal static string REFERENCES_SEARCHING {
            get {
                return ResourceManager.GetString("REFERENCES_SEARCHING", resourceCulture);
            }
        }
        
        internal static string REFERENCES_USED_BY {
            get {
                return ResourceManager.GetString("REFERENCES_USED_BY", resourceCulture);
            }
        }
        
        internal static string RULE_LICENSE_CONSOLE_FEATURES_BREAK {
            get {
                return ResourceManager.GetString("RULE_LICENSE_CONSOLE_FEATURES_BREAK", resourceCulture);
            }
        }
        
        internal static string RULE_LICENSE_CONSOLE_FEATURES_CONTINUE {
            get {
                return ResourceManager.GetString("RULE_LICENSE_CONSOLE_FEATURES_CONTINUE", resourceCulture);
            }
        }
        
        internal static string RULE_LICENSE_SETUP_PROBLEM {
            get {
                return ResourceManager.GetString("RULE_LICENSE_SETUP_PROBLEM", resourceCulture);
            }
        }
        
        internal static string RULE_LICENSE_SETUP_PROBLEM_FEATURES {
            get {
                return ResourceManager.GetString("RULE_LICENSE_SETUP_PROBLEM_FEATURES", resourceCulture);
            }
        }
        
        internal static string RULE_LICENSE_SETUP_PROBLEM_TYPE {
            get {
                return ResourceManager.GetString("RULE_LICENSE_SETUP_PROBLEM_TYPE", resourceCulture);
            }
        }
        
        internal static string RULE_PROVIDERS_MISCONFIGURED {
            get {
                return ResourceManager.GetString("RULE_PROVIDERS_MISCONFIGURED", resourceCulture);
            }
        }
        
        internal static string RULES_NOT_EXECUTED {
            get {
                return ResourceManager.GetString("RULES_NOT_EXECUTED", resourceCulture);
            }
        }
        
        internal static string SCOPE_INSTR_SAVING_FILE {
            get {
                return ResourceManager.GetString("SCOPE_INSTR_SAVING_FILE", resourceCulture);
            }
        }
        
        internal static string SCOPE_LOADING_PROJECTS {
            get {
                return ResourceManager.GetString("SCOPE_LOADING_PROJECTS", resourceCulture);
            }
        }
        
        internal static string SCOPE_LOADING_SOLUTION {
            get {
                return ResourceManager.GetString("SCOPE_LOADING_SOLUTION", resourceCulture);
            }
        }
        
        internal static string SCOPE_SERACHING_SOLUTIONS {
            get {
                return ResourceManager.GetString("SCOPE_SERACHING_SOLUTIONS", resourceCulture);
            }
        }
        
        internal static string SETUP {
            get {
                return ResourceManager.GetString("SETUP", resourceCulture);
            }
        }
        
        internal static string SETUP_CHECKING_TEST_CONFIG {
            get {
                return ResourceManager.GetString("SETUP_CHECKING_TEST_CONFIG", resourceCulture);
            }
        }
        
        internal static string SETUP_LICENSE {
            get {
                return ResourceManager.GetString("SETUP_LICENSE", resourceCulture);
            }
        }
        
        internal static string SETUP_REFRESHING_RULES {
            get {
                return ResourceManager.GetString("SETUP_REFRESHING_RULES", resourceCulture);
            }
        }
        
        internal static string SETUP_SETTINGS {
            get {
                return ResourceManager.GetString("SETUP_SETTINGS", resourceCulture);
            }
        }
        
        internal static string SOLUTION_AUTO_RESOLVE {
            get {
                return ResourceManager.GetString("SOLUTION_AUTO_RESOLVE", resourceCulture);
            }
        }
        
        internal static string SOLUTION_CANNOT_OPEN {
            get {
                return ResourceManager.GetString("SOLUTION_CANNOT_OPEN", resourceCulture);
            }
        }
        
        internal static string SOLUTION_CONFIG_PLATFORM_AUTO_RESOLVE {
            get {
                return ResourceManager.GetString("SOLUTION_CONFIG_PLATFORM_AUTO_RESOLVE", resourceCulture);
            }
        }
        
        internal static string SOLUTION_FILES_NOT_FOUND {
            get {
                return ResourceManager.GetString("SOLUTION_FILES_NOT_FOUND", resourceCulture);
            }
        }
        
        internal static string SOLUTION_INVALID_EXTENSION {
            get {
                return ResourceManager.GetString("SOLUTION_INVALID_EXTENSION", resourceCulture);
            }
        }
        
        internal static string SOURCES_NOT_MATCHED {
            get {
                return ResourceManager.GetString("SOURCES_NOT_MATCHED", resourceCulture);
            }
        }
        
        internal static string SOURCES_NOT_MATCHED_RULES_TRIGGER_IMPROPERLY {
            get {
                return ResourceManager.GetString("SOURCES_NOT_MATCHED_RULES_TRIGGER_IMPROPERLY", resourceCulture);
            }
        }
        
        internal static string SPECIFY_PASSWORD {
            get {
                return ResourceManager.GetString("SPECIFY_PASSWORD", resourceCulture);
            }
        }
        
        internal static string STARTING {
            get {
                return ResourceManager.GetString("STARTING", resourceCulture);
            }
        }
        
        internal static string STATIC_COV_DEFAULT {
            get {
                return ResourceManager.GetString("STATIC_COV_DEFAULT", resourceCulture);
            }
        }
        
        internal static string STATIC_COV_FILE_DELETE_FAIL {
            get {
                return ResourceManager.GetString("STATIC_COV_FILE_DELETE_FAIL", resourceCulture);
            }
        }
        
        internal static string STATIC_COV_FILE_EXISTS {
            get {
                return ResourceManager.GetString("STATIC_COV_FILE_EXISTS", resourceCulture);
            }
        }
        
        internal static string STATIC_COV_FILE_SAVING_FILE {
            get {
                return ResourceManager.GetString("STATIC_COV_FILE_SAVING_FILE", resourceCulture);
            }
        }
        
        internal static string STATIC_COV_NOT_SUPPLIED {
            get {
                return ResourceManager.GetString("STATIC_COV_NOT_SUPPLIED", resourceCulture);
            }
        }
        
        internal static string STYLECOP_ENABLED_WARN {
            get {
                return ResourceManager.GetString("STYLECOP_ENABLED_WARN", resourceCulture);
            }
        }
        
        internal static string SUMMARY_COVERAGE {
            get {
                return ResourceManager.GetString("SUMMARY_COVERAGE", resourceCulture);
            }
        }
        
        internal static string SUMMARY_EXECUTED_TESTCASES {
            get {
                return ResourceManager.GetString("SUMMARY_EXECUTED_TESTCASES", resourceCulture);
            }
        }
        
        internal static string SUMMARY_FILES_IN_SCOPE {
            get {
                return ResourceManager.GetString("SUMMARY_FILES_IN_SCOPE", resourceCulture);
            }
        }
        
        internal static string SUMMARY_METRICS_ENABLED {
            get {
                return ResourceManager.GetString("SUMMARY_METRICS_ENABLED", resourceCulture);
            }
        }
        
        internal static string SUMMARY_RULES_ENABLED {
            get {
                return ResourceManager.GetString("SUMMARY_RULES_ENABLED", resourceCulture);
            }
        }
        
        internal static string SUMMARY_SA_VIOLATIONS {
            get {
                return ResourceManager.GetString("SUMMARY_SA_VIOLATIONS", resourceCulture);
            }
        }
        
        internal static string SUMMARY_SUPPRESSED_VIOLATIONS {
            get {
                return ResourceManager.GetString("SUMMARY_SUPPRESSED_VIOLATIONS", resourceCulture);
            }
        }
        
        internal static string SUMMARY_TESTCASES_FAILED {
            get {
                return ResourceManager.GetString("SUMMARY_TESTCASES_FAILED", resourceCulture);
            }
        }
        
        internal static string SUMMARY_TESTCASES_INCOMPLETE {
            get {
                return ResourceManager.GetString("SUMMARY_TESTCASES_INCOMPLETE", resourceCulture);
            }
        }
        
        internal static string SUMMARY_TESTCASES_PASSED {
            get {
                return ResourceManager.GetString("SUMMARY_TESTCASES_PASSED", resourceCulture);
            }
        }
        
        internal static string TEST_CONFIGURATION_DOES_NOT_EXISTS {
            get {
                return ResourceManager.GetString("TEST_CONFIGURATION_DOES_NOT_EXISTS", resourceCulture);
            }
        }
        
        internal static string TIA_INCOMPATIBLE_CONFIG {
            get {
                return ResourceManager.GetString("TIA_INCOMPATIBLE_CONFIG", resourceCulture);
            }
        }
        
        internal static string TIA_INTERNAL_ERROR {
            get {
                return ResourceManager.GetString("TIA_INTERNAL_ERROR", resourceCulture);
            }
        }
        
        internal static string TIA_MISSING_SWITCH {
            get {
                return ResourceManager.GetString("TIA_MISSING_SWITCH", resourceCulture);
            }
        }
        
        internal static string TIA_NO_TESTS_DECETED {
            get {
                return ResourceManager.GetString("TIA_NO_TESTS_DECETED", resourceCulture);
            }
        }
        
        internal static string TIA_SWITCHES_MISCONFIGURED {
            get {
                return ResourceManager.GetString("TIA_SWITCHES_MISCONFIGURED", resourceCulture);
            }
        }
        
        internal static string UNABLE_TO_ENCRYPT_PASS {
            get {
                return ResourceManager.GetString("UNABLE_TO_ENCRYPT_PASS", resourceCulture);
            }
        }
        
        internal static string UNKNOWN_TAG {
            get {
                return ResourceManager.GetString("UNKNOWN_TAG", resourceCulture);
            }
        }
        
        internal static string USING_DEFAULT_CONFIG {
            get {
                return ResourceManager.GetString("USING_DEFAULT_CONFIG", resourceCulture);
            }
        }
        
        internal static string USING_SOLUTION_PLATFORM {
            get {
                return ResourceManager.GetString("USING_SOLUTION_PLATFORM", resourceCulture);
            }
        }
        
        internal static string WEBSITE_DIRECTORIES_NOT_EXIST {
            get {
                return ResourceManager.GetString("WEBSITE_DIRECTORIES_NOT_EXIST", resourceCulture);
            }
        }
        
        internal static string WEBSITE_DIRECTORIES_NOT_FOUND {
            get {
                return ResourceManager.GetString("WEBSITE_DIRECTORIES_NOT_FOUND", resourceCulture);
            }
        }
        
        internal static string WEBSITE_DIRECTORIES_SOME_NOT_EXIST {
            get {
                return ResourceManager.GetString("WEBSITE_DIRECTORIES_SOME_NOT_EXIST", resourceCulture);
            }
        }
        
        internal static string WEBSITE_FOUND_BUILDING {
            get {
                return ResourceManager.GetString("WEBSITE_FOUND_BUILDING", resourceCulture);
            }
        }
        
        internal static string WINDOWS_UNIVERSAL_APPS_NOT_SUPPORTED {
            get {
                return ResourceManager.GetString("WINDOWS_UNIVERSAL_APPS_NOT_SUPPORTED", resourceCulture);
            }
        }
        
        internal static string WORKING_DIR {
            get {
                return ResourceManager.GetString("WORKING_DIR", resourceCulture);
            }
        }
    }
}
