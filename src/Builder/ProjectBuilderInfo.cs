/*
 * Adapts an IProjectInfo to the IProjectBuilderInfo interface. Name, location and resource path
 * pass straight through, while the CLR, C++, version and configuration queries resolve the project
 * definition. Each of those queries resolves the project again with a no-op progress rather than
 * keeping an earlier result.
 */
using Velvevio.Dottest.Common.Progress;
using Velvevio.Dottest.Logging;
using Velvevio.Dottest.Solutions;
using Velvevio.Dottest.Solutions.Builder.Api;
using Velvevio.Dottest.Tool.Common.Enums;

namespace Velvevio.Dottest.Tool.App.Builder
{
  internal sealed class ProjectBuilderInfo : IProjectBuilderInfo
  {
    private static readonly ILog LOG = Log.Get(typeof(ProjectBuilderInfo));

    private readonly IProjectInfo _info;

    internal ProjectBuilderInfo(IProjectInfo info)
    {
      _info = info;
    }

    public bool IsCLR2Project
    {
      get
      {
        return BuilderInfoUtil.IsCLR2Project(_info);
      }
    }

    public bool IsCppProject
    {
      get
      {
        return BuilderInfoUtil.IsCppProject(_info);
      }
    }

    public string Location
    {
      get { return _info.Location; }
    }

    public string ResourcePath
    {
      get { return _info.FullResourcePath; }
    }

    public string Name
    {
      get { return _info.Name; }
    }

    public string VsVersionSuffix
    {
      get
      {
        // When the project cannot be resolved, an empty suffix is returned instead of a version
        // string.
        var projDef = _info.ResolveProject(DummyProgress.Instance);
        if (projDef != null)
        {
          return projDef.VsVersion.ToVersionString();
        }
        return string.Empty;
      }
    }

    public string ToolsVersion
    {
      get
      {
        var projDef = _info.ResolveProject(DummyProgress.Instance);
        if (projDef != null)
        {
          return projDef.ToolsVersion;
        }

        // Fallback tools version used when the project definition cannot be resolved.
        return "2.0";
      }
    }

    public string GetPreferredConfiguration(string preferredConfiguration, out string message)
    {
      var projDef = _info.ResolveProject(DummyProgress.Instance);
      if (projDef != null)
      {
        return projDef.GetPreferredConfiguration(preferredConfiguration, out message);
      }
      else
      {
        // For an unresolved project the failure is logged, message is set to null to satisfy the
        // out parameter, and an empty configuration name is returned, so callers must treat empty
        // as no choice.
        LOG.Error(string.Format("Cannot resolve project '{0}' configuration '{1}'", Name, preferredConfiguration));
        message = null;
        return string.Empty;
      }
    }

    public string GetPreferredPlatform(string config, string preferredPlatform, out string message)
    {
      var projDef = _info.ResolveProject(DummyProgress.Instance);
      if (projDef != null)
      {
        return projDef.GetPreferredPlatform(config, preferredPlatform, out message);
      }
      else
      {
        // Same fallback as for configuration: a logged error, a null message and an empty
        // platform.
        LOG.Error(string.Format("Cannot resolve project '{0}' configuration '{1}' and target platform '{2}'", Name, config, preferredPlatform));
        message = null;
        return string.Empty;
      }
    }

    public bool IsWebSite
    {
      get
      {
        // Decided by the runtime type of the wrapped info alone, without resolving the project.
        return _info is IWebSiteProjectInfo;
      }
    }
  }
}
