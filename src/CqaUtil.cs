using Velvevio.Dottest.Common.Api;

namespace Velvevio.Dottest.Tool.App
{
  /// <summary>
  /// The values are written into the given configuration, so they apply to everything that later
  /// reads it.
  /// </summary>
  internal static class CqaUtil
  {
    // A run the IDE starts on save analyzes what is in the editor: nothing is built or published.
    public static void UpdateConfigurationForFdaOrOnSave(IConfiguration configuration)
    {
      configuration.SetProperty("dottest.build.nobuild", "true");
      configuration.SetProperty("report.dtp.publish", "false");
    }
  }
}
