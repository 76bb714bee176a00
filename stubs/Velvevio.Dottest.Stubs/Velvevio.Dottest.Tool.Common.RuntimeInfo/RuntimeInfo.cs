// Stand-in for the maker's runtime information of a project: the .NET Framework (TargetFrameworkVersion
// or net4x) or another .NET (netX, netcoreappX, netstandardX).
using Velvevio.Dottest.Tool.Common.Enums;

namespace Velvevio.Dottest.Tool.Common.RuntimeInfo
{
    public abstract class RuntimeFrameworkInfo
    {
        protected RuntimeFrameworkInfo(string name, string version)
        {
            Name = name;
            Version = version;
        }

        public string Name { get; }
        public string Version { get; }

        // "v4.8" or "net48" is the .NET Framework; any other framework moniker is not.
        public static RuntimeFrameworkInfo Parse(string framework)
        {
            string text = (framework ?? "v4.0").Trim().ToLowerInvariant();
            if (text.StartsWith("v"))
            {
                return new NetFrameworkRuntimeInfo(text.Substring(1));
            }
            if (text.StartsWith("net") && !text.Contains(".") && text.Length > 3 && char.IsDigit(text[3]) && text[3] < '5')
            {
                return new NetFrameworkRuntimeInfo(string.Join(".", text.Substring(3).ToCharArray()));
            }
            return new NetCoreRuntimeInfo(text);
        }
    }

    public sealed class NetFrameworkRuntimeInfo : RuntimeFrameworkInfo
    {
        public NetFrameworkRuntimeInfo(string version)
            : base(".NETFramework", version)
        {
            VersionInfo = new NetFrameworkVersionInfo(version);
        }

        public NetFrameworkVersionInfo VersionInfo { get; }
    }

    public sealed class NetCoreRuntimeInfo : RuntimeFrameworkInfo
    {
        public NetCoreRuntimeInfo(string moniker)
            : base(".NET", moniker)
        {
        }
    }

    public sealed class NetFrameworkVersionInfo
    {
        internal NetFrameworkVersionInfo(string version)
        {
            switch ((version.Replace(".", string.Empty) + "00").Substring(0, 2))
            {
                case "20": VersionAsEnum = NetFrameworkVersion.V20; break;
                case "30": case "35": VersionAsEnum = NetFrameworkVersion.V35; break;
                case "40": VersionAsEnum = NetFrameworkVersion.V40; break;
                case "45": VersionAsEnum = NetFrameworkVersion.V45; break;
                case "46": VersionAsEnum = NetFrameworkVersion.V46; break;
                case "47": VersionAsEnum = NetFrameworkVersion.V47; break;
                default: VersionAsEnum = NetFrameworkVersion.V48; break;
            }
        }

        public NetFrameworkVersion VersionAsEnum { get; }
    }
}
