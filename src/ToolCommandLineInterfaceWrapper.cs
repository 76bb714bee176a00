/*
 * Adapts a parsed ToolCommandLineInterface to IToolCommandLineInterface by forwarding each option,
 * passing path-valued options through PathUtil.Resolve, and returning empty collections for
 * options that the current SchemaId does not use. Instances come only from Create, because the
 * constructor is private. Every property reads the wrapped object on each call, so nothing is
 * cached and later changes to the wrapped object show through. Properties that resolve collections
 * build a new array on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velvevio.Dottest.CommandLine;
using Velvevio.Dottest.Tool.Common.IO;
using System.IO;
using Velvevio.Dottest.Common.Collections;

namespace Velvevio.Dottest.Tool.App
{
    public class ToolCommandLineInterfaceWrapper : AbstractCommandLine, IToolCommandLineInterface
    {
        /// <summary>
        /// Set once in the constructor. The raw, unresolved option values remain reachable here.
        /// </summary>
        public readonly ToolCommandLineInterface WrappedInstance;

        public static IToolCommandLineInterface Create(ToolCommandLineInterface tcli)
        {
            return new ToolCommandLineInterfaceWrapper(tcli);
        }

        private ToolCommandLineInterfaceWrapper(ToolCommandLineInterface tcli)
        {
            WrappedInstance = tcli;
        }

        public override String SchemaId { get => WrappedInstance.SchemaId; }

        public String Report
        {
            get => PathUtil.Resolve(WrappedInstance.Report);
        }

        public Boolean Publish { get => WrappedInstance.Publish; }

        public ICollection<String> Properties
        {
            get
            {
                // The EncodePass, MachineId and ShowSettings schemas get an empty collection.
                // Other schemas get the wrapped list, or an empty collection when it is null, so
                // callers never receive null here.
                if ("EncodePass" != SchemaId && "MachineId" != SchemaId && "ShowSettings" != SchemaId)
                {
                    if (WrappedInstance.Properties != null)
                    {
                        return WrappedInstance.Properties;
                    }
                }
                return CollectionUtil.GetEmptyCollection<String>();
            }
        }

        public ICollection<String> Settings
        {
            get
            {
                if ("EncodePass" != SchemaId && "MachineId" != SchemaId && "ShowSettings" != SchemaId)
                {
                    // Uses the same schema filter as Properties. A null Settings list becomes an
                    // empty enumerable before resolving. ToArray materializes the resolved paths
                    // so the result can be returned as an ICollection.
                    return PathUtil.Resolve(WrappedInstance.Settings ?? CollectionUtil.GetEmptyEnumerable<String>()).ToArray();
                }
                return CollectionUtil.GetEmptyCollection<String>();
            }
        }

        public String Out { get => PathUtil.Resolve(WrappedInstance.Out); }

        public String Configurations
        {
            get
            {
                var rawConfigurations = WrappedInstance.Configurations;
                // Only a value whose extension is exactly ".properties" is treated as a file and
                // resolved. For example, "team.properties" is resolved, while "Builtin Rules" is
                // returned unchanged. The comparison is case-sensitive, so ".PROPERTIES" is not
                // resolved.
                if (!String.IsNullOrEmpty(rawConfigurations) && Path.GetExtension(rawConfigurations) == ".properties")
                {
                    return PathUtil.Resolve(WrappedInstance.Configurations);
                }
                else
                {
                    return rawConfigurations;
                }
            }
        }

        public ICollection<String> Resources { get => WrappedInstance.Resources; }

        public ICollection<String> Includes
        {
            get
            {
                // The ListConfigs and Coverage schemas get an empty collection. Other schemas get
                // the wrapped value as is, which may be null.
                if (SchemaId != "ListConfigs" && SchemaId != "Coverage")
                {
                    return WrappedInstance.Includes;
                }
                else
                {
                    return CollectionUtil.GetEmptyCollection<String>();
                }
            }
        }

        public ICollection<String> Excludes
        {
            get
            {
                // Uses the same schema filter as Includes.
                if (SchemaId != "ListConfigs" && SchemaId != "Coverage")
                {
                    return WrappedInstance.Excludes;
                }
                else
                {
                    return CollectionUtil.GetEmptyCollection<String>();
                }
            }
        }

        /// <summary>
        /// Unlike Settings, the wrapped value is passed to PathUtil.Resolve without an
        /// empty-collection fallback. Solutions, Projects and WebSites below follow the same
        /// pattern.
        /// </summary>
        public ICollection<String> References { get => PathUtil.Resolve(WrappedInstance.References).ToArray(); }

        public String EngineSystemProperties { get => WrappedInstance.EngineSystemProperties; }

        public ICollection<String> Solutions { get => PathUtil.Resolve(WrappedInstance.Solutions).ToArray(); }

        public String SolutionConfig { get => WrappedInstance.SolutionConfig; }

        public String TargetPlatform { get => WrappedInstance.TargetPlatform; }

        public Boolean NoBuild { get => WrappedInstance.NoBuild; }

        public ICollection<String> TestTagFilter { get => WrappedInstance.TestTagFilter; }

        public ICollection<String> Projects { get => PathUtil.Resolve(WrappedInstance.Projects).ToArray(); }

        public String ProjectConfig { get => WrappedInstance.ProjectConfig; }

        public ICollection<String> WebSites { get => PathUtil.Resolve(WrappedInstance.WebSites).ToArray(); }

        public String TiaReferenceCoveragePath
        {
            get
            {
                // A null or empty value becomes null. Any other value is normalized with
                // Foundation.IO.PathUtil.Normalize rather than the PathUtil.Resolve used by the
                // other path options.
                return String.IsNullOrEmpty(WrappedInstance.TiaReferenceCoveragePath) ? null : Velvevio.Dottest.Foundation.IO.PathUtil.Normalize(WrappedInstance.TiaReferenceCoveragePath);
            }
        }

        /// <summary>
        /// Uses the same null-or-empty rule and normalization as TiaReferenceCoveragePath.
        /// </summary>
        public String TiaReferenceReportPath => String.IsNullOrEmpty(WrappedInstance.TiaReferenceReportPath) ? null : Velvevio.Dottest.Foundation.IO.PathUtil.Normalize(WrappedInstance.TiaReferenceReportPath);

        public Boolean Help { get => WrappedInstance.Help; }

        public Boolean Version { get => WrappedInstance.Version; }

        public Boolean ListConfigs { get => WrappedInstance.ListConfigs; }

        public String EncodePass { get => WrappedInstance.EncodePass; }

        public Boolean ShowSettings { get => WrappedInstance.ShowSettings; }

        public override IEnumerable<IPrerequisitesValidator> PrerquisitesValidators { get => WrappedInstance.PrerquisitesValidators; }

        public String Task { get => WrappedInstance.Task; }

        public String VisualStudioVersion { get => WrappedInstance.VisualStudioVersion; }

        public Boolean ShowDetails { get => WrappedInstance.ShowDetails; }

        public Boolean DisableScm { get => WrappedInstance.DisableScm; }

        /// <summary>
        /// Both coverage paths are resolved the same way as Report and Out.
        /// </summary>
        public String StaticCoveragePath => PathUtil.Resolve(WrappedInstance.StaticCoveragePath);

        public String RuntimeCoveragePath => PathUtil.Resolve(WrappedInstance.RuntimeCoveragePath);

        public Boolean Cqa => WrappedInstance.Cqa;

        public String ChannelId { get => WrappedInstance.ChannelId; }

        /// <summary>
        /// Forwarded unchanged; null means no driver process id was given.
        /// </summary>
        public Int32? DriverProcessId { get => WrappedInstance.DriverProcessId; }
    }
}
