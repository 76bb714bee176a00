/*
 * Defines the command-line switch names as public string constants. Because they are const, their
 * values are copied into every assembly compiled against them, so changing one requires rebuilding
 * those callers. Keep each value's exact text, since any matching against it happens outside this
 * class.
 */
namespace Velvevio.Dottest.Tool.App
{
    public static class CommandLineSwitchesConsts
    {
        public const string Report = "report";
        public const string Publish = "publish";
        public const string Settings = "settings";
        public const string Out = "out";
        public const string Config = "config";
        public const string Resource = "resource";
        public const string Include = "include";
        public const string Exclude = "exclude";
        public const string Reference = "reference";
        public const string Solution = "solution";
        public const string SolutionConfig = "solutionConfig";
        public const string TargetPlatform = "targetPlatform";
        public const string Nobuild = "nobuild";
        public const string Help = "help";
        public const string MachineId = "machineId";
        public const string Version = "version";
        /// <summary>
        /// These values are all lowercase, while neighbours such as solutionConfig and
        /// targetPlatform are camelCase.
        /// </summary>
        public const string ListConfigs = "listconfigs";
        public const string EncodePass = "encodepass";
        public const string Task = "task";
        public const string Vs = "vs";
        public const string ShowSettings = "showsettings";
        public const string ShowDetails = "showdetails";
        public const string Disablescm = "disablescm";
        public const string StaticCoverage = "staticCoverage";
        public const string RuntimeCoverage = "runtimeCoverage";
        public const string Cqa = "cqa";
        public const string ChannelId = "channelId";
        public const string ParentId = "parentId";
        public const string Fail = "fail";
        public const string Property = "property";
        public const string TestTagFilter = "testTagFilter";
        public const string EngineSystemProperties = "engineSystemProperties";
        /// <summary>
        /// The names of these two constants differ from their text: the switches are
        /// referenceCoverageFile and referenceReportFile.
        /// </summary>
        public const string TiaReferenceCoverage = "referenceCoverageFile";
        public const string TiaReferenceReport = "referenceReportFile";
    }
}
