/*
 * Exposes the parsed command line as get-only properties. Switches that may be given several times
 * come back as ICollection<string>, presence-only switches as bool, and single-valued ones as
 * string.
 */
using System.Collections.Generic;

namespace Velvevio.Dottest.Tool.App
{
    public interface IToolCommandLineInterface
    {
        string Report
        {
            get;
        }

        bool Publish
        {
            get;
        }

        ICollection<string> Settings
        {
            get;
        }

        ICollection<string> Properties
        {
            get;
        }

        string Out
        {
            get;
        }

        string Configurations
        {
            get;
        }

        ICollection<string> Resources
        {
            get;
        }

        ICollection<string> Includes
        {
            get;
        }

        ICollection<string> Excludes
        {
            get;
        }

        ICollection<string> References
        {
            get;
        }

        ICollection<string> Solutions
        {
            get;
        }

        string SolutionConfig
        {
            get;
        }

        string TargetPlatform
        {
            get;
        }

        bool NoBuild
        {
            get;
        }

        ICollection<string> TestTagFilter
        {
            get;
        }

        /// <summary>
        /// Projects, ProjectConfig and WebSites have no matching constant in
        /// CommandLineSwitchesConsts, and neither do SchemaId or DriverProcessId.
        /// </summary>
        ICollection<string> Projects
        {
            get;
        }

        string ProjectConfig
        {
            get;
        }

        ICollection<string> WebSites
        {
            get;
        }

        bool Help
        {
            get;
        }

        bool Version
        {
            get;
        }

        bool ListConfigs
        {
            get;
        }

        string EncodePass
        {
            get;
        }

        string Task
        {
            get;
        }

        string VisualStudioVersion
        {
            get;
        }

        bool ShowDetails
        {
            get;
        }

        bool ShowSettings
        {
            get;
        }

        bool DisableScm
        {
            get;
        }

        string EngineSystemProperties
        {
            get;
        }

        string SchemaId
        {
            get;
        }

        string StaticCoveragePath
        {
            get;
        }

        string RuntimeCoveragePath
        {
            get;
        }

        string TiaReferenceCoveragePath{
            get;
        }

        string TiaReferenceReportPath{
            get;
        }

        bool Cqa { get; }

        string ChannelId { get; }

        /// <summary>
        /// Nullable, so an absent process ID is null rather than a sentinel number such as zero.
        /// </summary>
        int? DriverProcessId { get; }
    }
}
