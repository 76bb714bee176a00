/*
 * Describes the tool's command line declaratively. Each read-only property is one switch: its
 * name, value placeholder, help-text key, display priority and whether it is obligatory come from
 * its CommandLineSwitch attribute. Its CommandLineSubSchema attributes decide which modes accept
 * it: solution, project, website, coverage, help, or one of several hidden utility modes. The
 * class-level attributes register each mode with its description key and priority, using the same
 * string constants the switches refer to. Every getter passes its own accessor's MethodInfo to a
 * helper inherited from AbstractCommandLine, so the class itself holds no parsed state.
 */
using Velvevio.Dottest.CommandLine;
using Velvevio.Dottest.CommandLine.Attributes;
using Velvevio.Dottest.Tool.App.Resources;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velvevio.Dottest.Tool.App
{
    /// <summary>
    /// Represents dotTEST tool command options interface
    /// </summary>
    [CommandLineSubSchemaDetails(SolutionSchemaId, "SOLUTION_SCHEMA_DESC", Priority = 0,
        ResourceManagerType = typeof(CmdSchemaRes))]
    [CommandLineSubSchemaDetails(ProjectSchemaId, "PROJECT_SCHEMA_DESC", Priority = 10,
        ResourceManagerType = typeof(CmdSchemaRes))]
    [CommandLineSubSchemaDetails(WebSiteSchemaId, "WEBSITE_SCHEMA_DESC", Priority = 30,
        ResourceManagerType = typeof(CmdSchemaRes))]
    [CommandLineSubSchemaDetails(CoverageSchemaId, "COVERAGE_SCHEMA_DESC", Priority = 35,
        ResourceManagerType = typeof(CmdSchemaRes))]
    [CommandLineSubSchemaDetails(HelpSchemaId, "HELP_SCHEMA_DESC", Priority = 40,
        ResourceManagerType = typeof(CmdSchemaRes))]
    [CommandLineSubSchemaDetails(MachineIdSchemaId, "MACHINE_ID_SCHEMA_DESC", Priority = 41,
        ResourceManagerType = typeof(CmdSchemaRes))]
    [CommandLineSubSchemaDetails(ShowSettingsSchemaId, "SHOWSETTINGS_SCHEMA_DESC", Hidden = true, Priority = 42,
        ResourceManagerType = typeof(CmdSchemaRes))]
    [CommandLineSubSchemaDetails(VersionSchemaId, "VERSION_SCHEMA_DESC", Hidden = true, Priority = 50,
        ResourceManagerType = typeof(CmdSchemaRes))]
    [CommandLineSubSchemaDetails(ListConfigsSchemaId, "CONFIGS_SCHEMA_DESC", Hidden = true, Priority = 60,
        ResourceManagerType = typeof(CmdSchemaRes))]
    [CommandLineSubSchemaDetails(EncodePassSchemaId, "ENCODEPASS_SCHEMA_DESC", Hidden = true, Priority = 70,
        ResourceManagerType = typeof(CmdSchemaRes))]
    [CommandLineSubSchemaDetails(CqaSchemaId, "CQA_SCHEMA_DESC", Hidden = true, Priority = 80,
        ResourceManagerType = typeof(CmdSchemaRes))]
    public class ToolCommandLineInterface : AbstractCommandLine, IToolCommandLineInterface
    {

        // Sub-schema identifiers shared by the class-level CommandLineSubSchemaDetails attributes
        // and the per-switch CommandLineSubSchema attributes. Both sides read these constants, so
        // changing a value keeps them matched, but the text itself is what the attributes carry as
        // the schema id.
        public const string ProjectSchemaId = "Project";
        public const string SolutionSchemaId = "Solution";
        public const string WebSiteSchemaId = "WebSite";
        public const string HelpSchemaId = "Help";
        public const string ListConfigsSchemaId = "ListConfigs";
        // Its schema is registered as hidden, yet its single switch sets Hidden = false
        // explicitly.
        public const string EncodePassSchemaId = "EncodePass";
        public const string VersionSchemaId = "Version";
        public const string MachineIdSchemaId = "MachineId";
        // Hidden at schema level; the showsettings switch also joins the solution, project and
        // website schemas, so it is accepted outside this mode as well.
        public const string ShowSettingsSchemaId = "ShowSettings";
        // coverage
        public const string CoverageSchemaId = "Coverage";
        // CQA
        public const string CqaSchemaId = "Cqa";

        /// <summary>
        /// Constructor. Initializes command line defaults.
        /// </summary>
        /// <param name="cmdline">Command line which should be initialized.</param>
        public ToolCommandLineInterface(ToolCommandLineInterface cmdline)
            : base(cmdline)
        {
        }

        // Parameterless constructor that relies on the base defaults; the other constructor
        // instead hands an existing instance to the base constructor.
        public ToolCommandLineInterface()
        {
        }

        // From here on, every property body calls System.Reflection.MethodInfo.GetCurrentMethod()
        // inside an expression-bodied getter, which yields the get_ accessor method (for example
        // get_Report) rather than the PropertyInfo. The base helper receives that accessor and
        // returns the switch value, so moving a body into a shared method would pass the wrong
        // MethodInfo.
        [CommandLineSwitch("report", SymbolicName = "PATH", IsObligatory = false,
            Description = "REPORT_SWITCH_DESC", Priority = 100, ResourceManagerType = typeof(CmdSchemaRes))]
        [CommandLineSubSchema(ProjectSchemaId)]
        [CommandLineSubSchema(SolutionSchemaId)]
        [CommandLineSubSchema(WebSiteSchemaId)]
        [CommandLineSubSchema(CoverageSchemaId)]
        public virtual String Report => GetStringValue(System.Reflection.MethodInfo.GetCurrentMethod());

        // Boolean switch with no SymbolicName, so it takes no value placeholder. It is accepted in
        // the same four schemas as report, including coverage.
        [CommandLineSwitch("publish", IsObligatory = false, 
            Description = "PUBLISH_SWITCH_DESC", Priority = 150, ResourceManagerType = typeof(CmdSchemaRes))]
        [CommandLineSubSchema(SolutionSchemaId)]
        [CommandLineSubSchema(ProjectSchemaId)]
        [CommandLineSubSchema(WebSiteSchemaId)]
        [CommandLineSubSchema(CoverageSchemaId)]
        public virtual bool Publish => GetBoolValue(System.Reflection.MethodInfo.GetCurrentMethod());

        // Collection-valued switch whose placeholder is KEY=VALUE. The getter returns the raw
        // strings from GetStringValues and does no splitting on the equals sign here. Unlike
        // report and publish, it is also attached to the ListConfigs schema.
        [CommandLineSwitch("property", SymbolicName = "KEY=VALUE", IsObligatory = false,
            Description = "PROPERTY_SWITCH_DESC", Priority = 211, ResourceManagerType = typeof(CmdSchemaRes))]
        [CommandLineSubSchema(SolutionSchemaId)]
        [CommandLineSubSchema(ProjectSchemaId)]
        [CommandLineSubSchema(WebSiteSchemaId)]
        [CommandLineSubSchema(CoverageSchemaId)]
        [CommandLineSubSchema(ListConfigsSchemaId)]
        public virtual ICollection<String> Properties => GetStringValues(System.Reflection.MethodInfo.GetCurrentMethod());

        // Also collection-valued and accepted in ListConfigs. Its priority of 210 sits just below
        // property's 211, so the two are ordered next to each other.
        [CommandLineSwitch("settings", SymbolicName = "PATH", IsObligatory = false,
            Description = "SETTINGS_SWITCH_DESC", Priority = 210, ResourceManagerType = typeof(CmdSchemaRes))]
        [CommandLineSubSchema(ProjectSchemaId)]
        [CommandLineSubSchema(SolutionSchemaId)]
        [CommandLineSubSchema(WebSiteSchemaId)]
        [CommandLineSubSchema(CoverageSchemaId)]
        [CommandLineSubSchema(ListConfigsSchemaId)]
        public virtual ICollection<String> Settings => GetStringValues(System.Reflection.MethodInfo.GetCurrentMethod());

        // Single string path, in the same five schemas as settings and property.
        [CommandLineSwitch("out", SymbolicName = "PATH", IsObligatory = false,
            Description = "OUT_SWITCH_DESC", Priority = 300, ResourceManagerType = typeof(CmdSchemaRes))]
        [CommandLineSubSchema(ProjectSchemaId)]
        [CommandLineSubSchema(SolutionSchemaId)]
        [CommandLineSubSchema(WebSiteSchemaId)]
        [CommandLineSubSchema(CoverageSchemaId)]
        [CommandLineSubSchema(ListConfigsSchemaId)]
        public virtual String Out => GetStringValue(System.Reflection.MethodInfo.GetCurrentMethod());

        // The only non-hidden switch with neither an IsObligatory setting nor a Hidden flag. It is
        // limited to solution, project and website, so the coverage mode does not accept it.
        [CommandLineSwitch("config", SymbolicName = "CONFIG_URL",
            Description = "CONFIG_SWITCH_DESC", Priority = 50, ResourceManagerType = typeof(CmdSchemaRes))]
        [CommandLineSubSchema(ProjectSchemaId)]
        [CommandLineSubSchema(SolutionSchemaId)]
        [CommandLineSubSchema(WebSiteSchemaId)]
        public virtual String Configurations => GetStringValue(System.Reflection.MethodInfo.GetCurrentMethod());

        // Collection switches from here through reference are attached to the solution, project
        // and website schemas only, not to coverage or ListConfigs.
        [CommandLineSwitch("resource", SymbolicName = "RESOURCE", IsObligatory = false,
            Description = "RESOURCE_SWITCH_DESC", ResourceManagerType = typeof(CmdSchemaRes), Priority = 75)]
        [CommandLineSubSchema(ProjectSchemaId)]
        [CommandLineSubSchema(SolutionSchemaId)]
        [CommandLineSubSchema(WebSiteSchemaId)]
        public virtual ICollection<String> Resources => GetStringValues(System.Reflection.MethodInfo.GetCurrentMethod());

        #region Show config options

        // Priorities 80, 85 and 90 for include, exclude and reference keep these three in sequence
        // after resource at 75.
        [CommandLineSwitch("include", SymbolicName = "INCLUDE", IsObligatory = false,
            Description = "INCLUDE_SWITCH_DESC", ResourceManagerType = typeof(CmdSchemaRes), Priority = 80)]
        [CommandLineSubSchema(ProjectSchemaId)]
        [CommandLineSubSchema(SolutionSchemaId)]
        [CommandLineSubSchema(WebSiteSchemaId)]
        public virtual ICollection<String> Includes => GetStringValues(System.Reflection.MethodInfo.GetCurrentMethod());


        // Returned as a collection like include; any interplay between include and exclude values
        // is left to the code that reads them.
        [CommandLineSwitch("exclude", SymbolicName = "EXCLUDE", IsObligatory = false,
            Description = "EXCLUDE_SWITCH_DESC", ResourceManagerType = typeof(CmdSchemaRes), Priority = 85)]
        [CommandLineSubSchema(ProjectSchemaId)]
        [CommandLineSubSchema(SolutionSchemaId)]
        [CommandLineSubSchema(WebSiteSchemaId)]
        public virtual ICollection<String> Excludes => GetStringValues(System.Reflection.MethodInfo.GetCurrentMethod());


        // Same three schemas as include and exclude.
        [CommandLineSwitch("reference", SymbolicName = "REFERENCE", IsObligatory = false,
            Description = "REFERENCE_SWITCH_DESC", ResourceManagerType = typeof(CmdSchemaRes), Priority = 90)]
        [CommandLineSubSchema(ProjectSchemaId)]
        [CommandLineSubSchema(SolutionSchemaId)]
        [CommandLineSubSchema(WebSiteSchemaId)]
        public virtual ICollection<String> References => GetStringValues(System.Reflection.MethodInfo.GetCurrentMethod());

                // Obligatory, with priority 0, and attached only to the Solution schema. That
                // makes it the lead switch of that mode, matching the schema's own priority 0. It
                // is typed as a collection even though the schema centres on it.
                [CommandLineSwitch("solution", SymbolicName = "PATH", IsObligatory = true,
            Description = "SOLUTION_SWITCH_DESC", ResourceManagerType = typeof(CmdSchemaRes), Priority = 0)]
        [CommandLineSubSchema(SolutionSchemaId)]
        public virtual ICollection<String> Solutions => GetStringValues(System.Reflection.MethodInfo.GetCurrentMethod());

        // Solution-only string, unlike targetPlatform, which is shared with the project schema.
        [CommandLineSwitch("solutionConfig", SymbolicName = "CONFIG", IsObligatory = false,
            Description = "SOLUTION_CONFIG_SWITCH_DESC", ResourceManagerType = typeof(CmdSchemaRes), Priority = 250)]
        [CommandLineSubSchema(SolutionSchemaId)]
        public virtual String SolutionConfig =>
            GetStringValue(System.Reflection.MethodInfo.GetCurrentMethod());

        // Priority 252 places it right after solutionConfig (250) and projectConfig (251).
        [CommandLineSwitch("targetPlatform", SymbolicName = "PLATFORM", IsObligatory = false,
            Description = "TARGET_PLATFORM_SWITCH_DESC", ResourceManagerType = typeof(CmdSchemaRes), Priority = 252)]
        [CommandLineSubSchema(SolutionSchemaId)]
        [CommandLineSubSchema(ProjectSchemaId)]
        public virtual String TargetPlatform =>
            GetStringValue(System.Reflection.MethodInfo.GetCurrentMethod());

        // Boolean flag in the three build-based schemas, so coverage mode does not accept it.
        [CommandLineSwitch("nobuild", IsObligatory = false,
            Description = "NOBUILD_SWITCH_DESC", ResourceManagerType = typeof(CmdSchemaRes), Priority = 240)]
        [CommandLineSubSchema(SolutionSchemaId)]
        [CommandLineSubSchema(ProjectSchemaId)]
        [CommandLineSubSchema(WebSiteSchemaId)]
        public virtual bool NoBuild => GetBoolValue(System.Reflection.MethodInfo.GetCurrentMethod());

        // Collection of TAG=ARTIFACTS strings, returned unparsed, and available only in the
        // solution and project schemas.
        [CommandLineSwitch("testTagFilter", SymbolicName = "TAG=ARTIFACTS", IsObligatory = false,
            Description = "TESTTAGFILTER_SWITCH_DESC", Priority = 245, ResourceManagerType = typeof(CmdSchemaRes))]
        [CommandLineSubSchema(SolutionSchemaId)]
        [CommandLineSubSchema(ProjectSchemaId)]
        public virtual ICollection<String> TestTagFilter => GetStringValues(System.Reflection.MethodInfo.GetCurrentMethod());

        #endregion

        // Obligatory lead switch of the Project schema, priority 1, returned as a collection like
        // solution.
        [CommandLineSwitch("project", SymbolicName = "PATH", IsObligatory = true,
            Description = "PROJECT_SWITCH_DESC", ResourceManagerType = typeof(CmdSchemaRes), Priority = 1)]
        [CommandLineSubSchema(ProjectSchemaId)]
        public virtual ICollection<String> Projects => GetStringValues(System.Reflection.MethodInfo.GetCurrentMethod());

        // Project-only counterpart of solutionConfig.
        [CommandLineSwitch("projectConfig", SymbolicName = "CONFIG", IsObligatory = false,
            Description = "PROJECT_CONFIG_SWITCH_DESC", ResourceManagerType = typeof(CmdSchemaRes), Priority = 251)]
        [CommandLineSubSchema(ProjectSchemaId)]
        public virtual String ProjectConfig =>
            GetStringValue(System.Reflection.MethodInfo.GetCurrentMethod());

        // Obligatory lead switch of the WebSite schema with a DIR placeholder, priority 3.
        [CommandLineSwitch("website", SymbolicName = "DIR", IsObligatory = true,
            Description = "WEBSITE_SWITCH_DESC", ResourceManagerType = typeof(CmdSchemaRes), Priority = 3)]
        [CommandLineSubSchema(WebSiteSchemaId)]
        public virtual ICollection<String> WebSites => GetStringValues(System.Reflection.MethodInfo.GetCurrentMethod());

        // The only CommandLineSubSchema attribute with a second argument (true); the meaning of
        // that flag is defined by the attribute, not here.
        [CommandLineSwitch("help", IsObligatory = false,
            Description = "HELP_SWITCH_DESC", ResourceManagerType = typeof(CmdSchemaRes), Priority = 1000)]
        [CommandLineSubSchema(HelpSchemaId, true)]
        public virtual bool Help => GetBoolValue(System.Reflection.MethodInfo.GetCurrentMethod());

        // Obligatory boolean and the sole switch of the MachineId schema. Its high priority of 980
        // orders it late among switches.
        [CommandLineSwitch("machineId", IsObligatory = true,
            Description = "MACHINE_ID_SWITCH_DESC", ResourceManagerType = typeof(CmdSchemaRes), Priority = 980)]
        [CommandLineSubSchema(MachineIdSchemaId)]
        public virtual bool MachineId => GetBoolValue(System.Reflection.MethodInfo.GetCurrentMethod());

        // Same pattern as machineId: the single obligatory boolean of the Version schema, which is
        // registered as hidden.
        [CommandLineSwitch("version", IsObligatory = true,
            Description = "VERSION_SWITCH_DESC", ResourceManagerType = typeof(CmdSchemaRes), Priority = 990)]
        [CommandLineSubSchema(VersionSchemaId)]
        public virtual bool Version => GetBoolValue(System.Reflection.MethodInfo.GetCurrentMethod());

        // Sole obligatory switch of the ListConfigs schema; that schema also accepts property,
        // settings and out.
        [CommandLineSwitch("listconfigs", IsObligatory = true,
            Description = "LIST_CONFIGS_SWITCH_DESC", ResourceManagerType = typeof(CmdSchemaRes), Priority = 350)]
        [CommandLineSubSchema(ListConfigsSchemaId)]
        public virtual bool ListConfigs => GetBoolValue(System.Reflection.MethodInfo.GetCurrentMethod());

        // String switch with a PASS placeholder; the getter returns the value as given and
        // performs no encoding itself.
        [CommandLineSwitch("encodepass", IsObligatory = true, SymbolicName = "PASS",
            Description = "ENCODEPASS_SWITCH_DESC", ResourceManagerType = typeof(CmdSchemaRes), Priority = 970, Hidden = false)]
        [CommandLineSubSchema(EncodePassSchemaId)]
        public virtual String EncodePass => GetStringValue(System.Reflection.MethodInfo.GetCurrentMethod());

        /// <summary>
		/// Returns the value of the TIA reference coverage path command line switch.
		/// </summary>
		/// <returns>The value of the TIA reference coverage path command line switch.</returns>
        [CommandLineSwitch("referenceCoverageFile", SymbolicName = "FILE_PATH", IsObligatory = false,
            Description = "TIA_REF_CVG_SWITCH_DESC", Priority = 56, ResourceManagerType = typeof(CmdSchemaRes))]
        [CommandLineSubSchema(ProjectSchemaId)]
        [CommandLineSubSchema(SolutionSchemaId)]
        public String TiaReferenceCoveragePath =>
            GetStringValue(System.Reflection.MethodInfo.GetCurrentMethod());

        /// <summary>
		/// Returns the value of the TIA reference report path command line switch.
		/// </summary>
		/// <returns>The value of the TIA reference report path command line switch.</returns>
        [CommandLineSwitch("referenceReportFile", SymbolicName = "FILE_PATH", IsObligatory = false,
            Description = "TIA_REF_REP_SWITCH_DESC", Priority = 55, ResourceManagerType = typeof(CmdSchemaRes))]
        [CommandLineSubSchema(ProjectSchemaId)]
        [CommandLineSubSchema(SolutionSchemaId)]
        public String TiaReferenceReportPath =>
            GetStringValue(System.Reflection.MethodInfo.GetCurrentMethod());

		// Hidden switch with no Description, Priority or ResourceManagerType, so it relies on the
		// attribute defaults for those.
		[CommandLineSwitch("task", Hidden = true)]
        [CommandLineSubSchema(SolutionSchemaId)]
        [CommandLineSubSchema(ProjectSchemaId)]
        [CommandLineSubSchema(WebSiteSchemaId)]
        public virtual String Task => GetStringValue(System.Reflection.MethodInfo.GetCurrentMethod());

        // Hidden string in the three build-based schemas; the value is returned as text and not
        // parsed here.
        [CommandLineSwitch("vs", Hidden = true)]
        [CommandLineSubSchema(SolutionSchemaId)]
        [CommandLineSubSchema(ProjectSchemaId)]
        [CommandLineSubSchema(WebSiteSchemaId)]
        public virtual String VisualStudioVersion => GetStringValue(System.Reflection.MethodInfo.GetCurrentMethod());

        // Hidden, like task and vs, but unlike them it is also accepted in the coverage schema.
        [CommandLineSwitch("engineSystemProperties", Hidden = true)]
        [CommandLineSubSchema(SolutionSchemaId)]
        [CommandLineSubSchema(ProjectSchemaId)]
        [CommandLineSubSchema(WebSiteSchemaId)]
        [CommandLineSubSchema(CoverageSchemaId)]
        public virtual String EngineSystemProperties => GetStringValue(System.Reflection.MethodInfo.GetCurrentMethod());

        /// <summary>
        /// Return true if user specifies to print current settings.
        /// </summary>
        [CommandLineSwitch("showsettings", Description = "SHOW_SETTINGS_SWITCH_DESC", ResourceManagerType = typeof(CmdSchemaRes), Priority = 340)]
        [CommandLineSubSchema(SolutionSchemaId)]
        [CommandLineSubSchema(ProjectSchemaId)]
        [CommandLineSubSchema(WebSiteSchemaId)]
        [CommandLineSubSchema(ShowSettingsSchemaId)]
        public virtual bool ShowSettings => GetBoolValue(System.Reflection.MethodInfo.GetCurrentMethod());

        // Hidden boolean declared with the Boolean alias rather than bool, in the solution,
        // project and website schemas.
        [CommandLineSwitch("showdetails", Hidden = true)]
        [CommandLineSubSchema(SolutionSchemaId)]
        [CommandLineSubSchema(ProjectSchemaId)]
        [CommandLineSubSchema(WebSiteSchemaId)]
        public virtual Boolean ShowDetails => GetBoolValue(System.Reflection.MethodInfo.GetCurrentMethod());

        /// <summary>
        /// Returns <code>true</code> if <i>fail</i> command line switch was specifed.
        /// </summary>
        [CommandLineSwitch("fail", Description = "FAIL_SWITCH_DESC", Priority = 320,
            ResourceManagerType = typeof(CmdSchemaRes))]
        [CommandLineSubSchema(SolutionSchemaId)]
        [CommandLineSubSchema(ProjectSchemaId)]
        [CommandLineSubSchema(WebSiteSchemaId)]
        public virtual bool Fail => GetBoolValue(System.Reflection.MethodInfo.GetCurrentMethod());

        #region Obsolete command line switches
        // Marked Obsolete in its attribute and attached only to the Solution schema. The getter
        // still reads its value like any other switch.
        [CommandLineSwitch("disablescm", Obsolete = true)]
        [CommandLineSubSchema(SolutionSchemaId)]
        public virtual bool DisableScm => GetBoolValue(System.Reflection.MethodInfo.GetCurrentMethod());

        #endregion

        // Overrides the base member with an empty sequence, so this command line contributes no
        // prerequisite validators. The override keeps the base property's spelling,
        // PrerquisitesValidators.
        public override IEnumerable<IPrerequisitesValidator> PrerquisitesValidators => Enumerable.Empty<IPrerequisitesValidator>();
        #region Code review and coverage
        // Optional path in the Coverage schema; runtimeCoverage, the next switch, is the
        // obligatory one in that mode.
        [CommandLineSwitch("staticCoverage", SymbolicName = "PATH", 
            Description = "STATIC_COV_SWITCH_DESC", Priority = 95, ResourceManagerType = typeof(CmdSchemaRes), IsObligatory = false)]
        [CommandLineSubSchema(CoverageSchemaId)]
        public virtual string StaticCoveragePath => GetStringValue(System.Reflection.MethodInfo.GetCurrentMethod());

        // Obligatory path and, with priority 96, placed right after staticCoverage.
        [CommandLineSwitch("runtimeCoverage", SymbolicName = "PATH",
            Description = "DYN_COV_SWITCH_DESC", Priority = 96, ResourceManagerType = typeof(CmdSchemaRes), IsObligatory = true)]
        [CommandLineSubSchema(CoverageSchemaId)]
        public virtual string RuntimeCoveragePath => GetStringValue(System.Reflection.MethodInfo.GetCurrentMethod());

        // Hidden boolean that carries a SymbolicName and a literal Description with no
        // ResourceManagerType. It sits in the three build-based schemas but not in the Cqa schema.
        [CommandLineSwitch("cqa", SymbolicName = "CQA",
            Description = "CQA mode switch", Hidden = true, Priority = 97, IsObligatory = false)]
        [CommandLineSubSchema(ProjectSchemaId)]
        [CommandLineSubSchema(SolutionSchemaId)]
        [CommandLineSubSchema(WebSiteSchemaId)]
        public virtual bool Cqa => GetBoolValue(System.Reflection.MethodInfo.GetCurrentMethod());

        // Obligatory in the hidden Cqa schema, together with parentId. Its Description is literal
        // text rather than a CmdSchemaRes key.
        [CommandLineSwitch("channelId", SymbolicName = "CHANNEL_ID",
            Description = "CQA pipe name", Hidden = true, Priority = 98, IsObligatory = true)]
        [CommandLineSubSchema(CqaSchemaId)]
        public virtual String ChannelId => GetStringValue(System.Reflection.MethodInfo.GetCurrentMethod());

        // Read through GetIntValue into a nullable Int32, so the result can carry no number.
        // Obligatory in the Cqa schema alongside channelId.
        [CommandLineSwitch("parentId", SymbolicName = "PARENT_ID",
            Description = "Parent process (driver) id", Hidden = true, Priority = 99, IsObligatory = true)]
        [CommandLineSubSchema(CqaSchemaId)]
        public virtual Int32? DriverProcessId => GetIntValue(System.Reflection.MethodInfo.GetCurrentMethod());

        #endregion

    }
}
