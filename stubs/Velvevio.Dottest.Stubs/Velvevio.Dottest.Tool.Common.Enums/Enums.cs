// Stand-in for the maker's tool enumerations: Visual Studio and .NET Framework versions, setup problem types.
namespace Velvevio.Dottest.Tool.Common.Enums
{
    public enum VisualStudioVersion
    {
        None,
        Vs08,
        Vs10,
        Vs11,
        Vs12,
        Vs14,
        Vs15,
        Vs16,
        Vs17
    }

    public enum NetFrameworkVersion
    {
        V20,
        V35,
        V40,
        V45,
        V46,
        V47,
        V48
    }

    // The setup problems an analyzer's prerequisites may report.
    public enum ToolSetupProblemType
    {
        BUILD_ERROR,
        CODEREVIEW_ENABLED,
        EXECUTION_ENABLED,
        FXCOP_ENALBED,
        GENERATION_ENABLED,
        METRICS_ENABLED,
        OLD_CONFIG,
        OLD_RULES_ON_64_ASSEMBLY,
        PROJECT_ALREADY_TESTED,
        STYLECOP_ENABLED,
        TESTING_UNIT_INIT,
        DUPCODE_ENABLED
    }

    public static class VisualStudioVersionExtensions
    {
        // The version number the Visual Studio tools use, e.g. "17.0"; empty for None.
        public static string ToVersionString(this VisualStudioVersion version)
        {
            switch (version)
            {
                case VisualStudioVersion.Vs08: return "9.0";
                case VisualStudioVersion.None: return string.Empty;
                default: return version.ToString().Substring(2) + ".0";
            }
        }
    }
}
