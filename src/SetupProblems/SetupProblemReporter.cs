/*
 * Sends setup problems to a communicator and records them in the log. The three public Report
 * methods set the severity to info, warning or error and pass the type, message and optional
 * detail strings to ReportGenericProblem. FixSeverity replaces any severity outside the three
 * known values with error. RecordInLog writes the message and each detail through the log method
 * chosen for the severity.
 */
using System;
using Velvevio.Dottest.Logging;
using com.velvevio.dottest.messages.problems;
using System.Linq;
using com.velvevio.dottest.communicator;
using Velvevio.Dottest.Tool.Common.SetupProblems;

namespace Velvevio.Dottest.Tool.App.SetupProblems {

    /// <summary>
    /// This class reports setup problems, also recording them in the log
    /// </summary>
    internal partial class SetupProblemReporter : ISetupProblemReporter {

        private delegate void LogMethodDelegate(string message);

        private static readonly ILog LOG = Log.Get(typeof(SetupProblemReporter));
        /// <summary>
        /// The only severities treated as valid; FixSeverity checks against this array.
        /// </summary>
        private static int[] ValidProblemSeverities = new [] {
                        GenericProblemMessage.SEVERITY_INFO, GenericProblemMessage.SEVERITY_WARN, GenericProblemMessage.SEVERITY_ERROR
                                                             };

        private bool _enabledSetupProblemsExitCode;
        /// <summary>
        /// Target for problem messages, taken from the process's Server or passed in directly.
        /// </summary>
        private AbstractCommunicator _javaServer;

        /// <summary>
        ///  Creates a SetupProblemReporter instance for the passed javaProcess
        /// </summary>
        public SetupProblemReporter(DottestJavaProcess javaProcess) {
            _javaServer = javaProcess.Server;
        }

        /// <summary>
        ///  Creates a SetupProblemReporter instance for the passed javaServer
        ///  PRECONDITION: javaServer != null
        /// </summary>
        public SetupProblemReporter(AbstractCommunicator javaServer) {
            _javaServer = javaServer;
        }

        public void ReportGenericProblemInfo(string problemType, string problemMessage, string[] problemErrors = null) {
            ReportGenericProblem(problemType, problemMessage, GenericProblemMessage.SEVERITY_INFO, problemErrors);
        }

        public void ReportGenericProblemWarn(string problemType, string problemMessage, string[] problemErrors = null) {
            ReportGenericProblem(problemType, problemMessage, GenericProblemMessage.SEVERITY_WARN, problemErrors);
        }

        public void ReportGenericProblemError(string problemType, string problemMessage, string[] problemErrors = null) {
            ReportGenericProblem(problemType, problemMessage, GenericProblemMessage.SEVERITY_ERROR, problemErrors);
        }

        /// <summary>
        /// The severity is passed by ref, so the caller's value is overwritten. A value not in
        /// ValidProblemSeverities is logged as an error and becomes SEVERITY_ERROR.
        /// </summary>
        private void FixSeverity(ref int problemSeverity) {
            if (! (ValidProblemSeverities.Contains(problemSeverity))) {
                LOG.Error(string.Format("Invalid Setup Problem severity '{0}' - will use SEVERITY_ERROR '{1}'", problemSeverity, GenericProblemMessage.SEVERITY_ERROR));
                problemSeverity = GenericProblemMessage.SEVERITY_ERROR;
            }
        }

        /// <summary>
        /// Writes the message first, then each detail string on its own line at the same log level.
        /// Null details mean only the message is logged.
        /// </summary>
        private void RecordInLog(String problemMessage, int problemSeverity, String[] problemErrors = null) {
            LogMethodDelegate logMethod = ChooseLogMethod(problemSeverity);
            logMethod(problemMessage);
            if (problemErrors != null) {
                foreach (String error in problemErrors) {
                    logMethod(error);
                }
            }
        }
    }
}
