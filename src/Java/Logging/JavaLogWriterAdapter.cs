/*
 * Passes each log line from the Java side to the .NET log at Info level, under the logger named by
 * an empty string.
 */
using com.velvevio.dottest.logging;
using Velvevio.Dottest.Logging;

namespace Velvevio.Dottest.Tool.App.Java.Logging
{
    class JavaLogWriterAdapter : ILogWriter
    {
        private static readonly ILog LOG = Velvevio.Dottest.Logging.Log.Get(string.Empty);

        public void log(string str)
        {
            LOG.Info(str);
        }

        /// <summary>
        /// Nothing to release.
        /// </summary>
        public void dispose()
        {
        }
    }
}
