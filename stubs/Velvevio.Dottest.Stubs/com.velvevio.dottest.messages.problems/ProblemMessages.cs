// Stand-in for the engine protocol's setup-problem messages: a problem of a type, with a severity,
// a message and its details, reported to the engine for the report.
using System;
using com.velvevio.dottest.communicator;

namespace com.velvevio.dottest.messages.problems
{
    [Serializable]
    public class GenericProblemMessage : AbstractMessage
    {
        public const int SEVERITY_INFO = 0;
        public const int SEVERITY_WARN = 1;
        public const int SEVERITY_ERROR = 2;

        public const string BuildErrorProblemType = "BE";
        public const string CodeReviewEnabledProblemType = "CRE";
        public const string DupCodeEnabledProblemType = "DCE";
        public const string ExecutionEnabledProblemType = "EE";
        public const string FxCopEnabledProblemType = "FCE";
        public const string GenerationEnabledProblemType = "GE";
        public const string InvalidSettingsProblemType = "IS";
        public const string MetricsEnabledProblemType = "ME";
        public const string OldConfigurationProblemType = "OC";
        public const string OldMetricsEnabledProblemType = "OME";
        public const string OldRulesOn64BitAssemblyProblemType = "OR64";
        public const string ProjectAlreadyTestedProblemType = "PAT";
        public const string ProjectNotSupportedProblemType = "PNS";
        public const string StyleCopEnabledProblemType = "SCE";
        public const string TestImpactAnalysisProblemType = "TIA";
        public const string TestingUnitInitializationProblemType = "TUI";

        private readonly string _problemType;
        private readonly string _message;
        private readonly int _severity;
        private readonly string[] _errors;

        public GenericProblemMessage(string problemType, string message, int severity, string[] errors)
        {
            _problemType = problemType;
            _message = message;
            _severity = severity;
            _errors = errors;
        }

        public string getProblemType()
        {
            return _problemType;
        }

        public string getMessage()
        {
            return _message;
        }

        public int getSeverity()
        {
            return _severity;
        }

        // The details (such as build errors or rule ids); may be null.
        public string[] getErrors()
        {
            return _errors;
        }
    }

    // A Universal Windows app project, which is not analyzed.
    [Serializable]
    public class UniversalWindowsAppProjectMessage : AbstractMessage
    {
        private string _project;

        public void setProject(string project)
        {
            _project = project;
        }
    }
}
