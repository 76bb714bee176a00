using System;
using com.velvevio.dottest.messages.problems;

namespace Velvevio.Dottest.Tool.App.SetupProblems {

    internal partial class SetupProblemReporter {

        /// <summary>
        ///  Sends the setup problem to the java part and records it in the log
        /// </summary>
        public void ReportGenericProblem(string problemType, string problemMessage, int problemSeverity, string[] problemErrors = null) {
            // An unknown severity becomes error before logging and sending, so the log level and
            // the sent message agree.
            FixSeverity(ref problemSeverity);
            RecordInLog(problemMessage, problemSeverity, problemErrors);
            try {
                // A failed send is only logged; reporting never throws from here.
                _javaServer.sendMessage(new GenericProblemMessage(problemType, problemMessage, problemSeverity, problemErrors));
            } catch (Exception e) {
                LOG.Error("Could not send setup problem: " + problemMessage, e);
            }
        }

        /// <summary>
        /// Anything other than info or warn logs as error. FixSeverity has already mapped unknown
        /// values to error.
        /// </summary>
        private LogMethodDelegate ChooseLogMethod(int problemSeverity) {
            if (problemSeverity == GenericProblemMessage.SEVERITY_INFO) {
                return LOG.Info;
            }
            if (problemSeverity == GenericProblemMessage.SEVERITY_WARN) {
                return LOG.Warn;
            }
            return LOG.Error;
        }
    }
}
