/*
 * Answers two yes-or-no questions about a project by resolving its definition with a no-op
 * progress: whether it targets a .NET Framework version below 4.0, and whether its file extension
 * marks it as a C++ project. A project that cannot be resolved yields false for both.
 */
using System.IO;
using Velvevio.Dottest.Common;
using Velvevio.Dottest.Common.Progress;
using Velvevio.Dottest.Solutions;
using Velvevio.Dottest.Tool.Common.RuntimeInfo;
using Velvevio.Dottest.Tool.Common.Enums;

namespace Velvevio.Dottest.Tool.App.Builder
{
  internal static class BuilderInfoUtil
  {
    public static bool IsCLR2Project(IProjectInfo projectInfo)
    {
      var projDef = projectInfo.ResolveProject(DummyProgress.Instance);
      if (projDef != null)
      {
        var netInfo = projDef.RuntimeFrameworkInfo as NetFrameworkRuntimeInfo;
        if (netInfo != null)
        {
          var version = netInfo.VersionInfo.VersionAsEnum;
          return version < NetFrameworkVersion.V40;
        }
      }

      return false;
    }

    public static bool IsCppProject(IProjectInfo projectInfo)
    {
      var projDef = projectInfo.ResolveProject(DummyProgress.Instance);
      if (projDef != null)
      {
        var extension = Path.GetExtension(projDef.Location);
        // The comparison is ordinal and case-sensitive, so a path ending in ".VCXPROJ" gives
        // false.
        return extension.Equals(".vcxproj") ||
                extension.Equals(".vcproj");
      }
      return false;
    }
  }
}
