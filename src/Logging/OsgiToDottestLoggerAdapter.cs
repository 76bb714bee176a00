using Velvevio.Dottest.Logging;
using Velvevio.Osgi.Framework;

namespace Velvevio.Dottest.Tool.App.Logging
{
  // Writes the OSGi framework's log into the program's log.
  internal class OsgiToDottestLoggerAdapter : ILogAdapter
  {
    /// <summary>
    /// Every framework message goes to the "Osgi" logger at Info level.
    /// </summary>
    private static readonly ILog LOG = Velvevio.Dottest.Logging.Log.Get("Osgi");

    public void Log(string message) => OsgiToDottestLoggerAdapter.LOG.Info(message);
  }
}
