/*
 * Forwards process sandbox log messages into the application log, writing each one at info level
 * through the ILog supplied at construction.
 */
#region

using Velvevio.Dottest.Logging;
using Dottest.Framework.InterProcess;

#endregion

namespace Velvevio.Dottest.Tool.App
{
    public sealed class ProcessSandboxLog : ProcessSandboxLoggerBase
    {
        private readonly ILog _log;

        public ProcessSandboxLog(ILog log)
        {
            _log = log;
        }

        public override void Log(string message)
        {
            _log.Info(message);
        }
    }
}
