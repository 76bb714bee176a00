/*
 * Adapts an ISolutionDefinition to ISolutionBuilderInfo. Location and Name pass straight through,
 * the two project-kind flags scan the project list on every read, and Version is translated from
 * the tool's VisualStudioVersion enum once and then cached.
 */
using Velvevio.Dottest.Common.Progress;
using Velvevio.Dottest.Solutions;
using Velvevio.Dottest.Solutions.Builder.Api;

namespace Velvevio.Dottest.Tool.App.Builder
{
    internal sealed class SolutionBuilderInfo : ISolutionBuilderInfo
    {
        /// <summary>
        /// Source for every property. It is set once in the constructor and not null-checked, so a
        /// null only fails when a property is read.
        /// </summary>
        private readonly ISolutionDefinition _info;

        /// <summary>
        /// Cache for Version, where null means not yet computed. Because the field is nullable, a
        /// computed default(SolutionVersionInfo) still counts as cached.
        /// </summary>
        private SolutionVersionInfo? _version;

        internal SolutionBuilderInfo(ISolutionDefinition info)
        {
            _info = info;
        }

        /// <summary>
        /// Walks all projects on each read, using DummyProgress as the progress sink. It stops at
        /// the first project BuilderInfoUtil reports as CLR2; an empty solution gives false.
        /// </summary>
        public bool ContainsCLR2Projects
        {
            get
            {
                foreach (IProjectInfo proj in _info.GetAllProjectInfos(DummyProgress.Instance))
                {
                    if (BuilderInfoUtil.IsCLR2Project(proj))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Same scan with the C++ test, and also uncached.
        /// </summary>
        public bool ContainsCppProjects
        {
            get
            {
                foreach (IProjectInfo proj in _info.GetAllProjectInfos(DummyProgress.Instance))
                {
                    if (BuilderInfoUtil.IsCppProject(proj))
                    {
                        return true;
                    }
                }

                return false;
            }
        }
        public string Location
        {
            get { return _info.SolutionPath; }
        }

        public string Name
        {
            get { return _info.Name; }
        }
        public SolutionVersionInfo Version
        {
            get
            {
                // Only the first read runs the switch, so later changes to _info.Version are not
                // seen. For example, Vs12 on the first read stores SolutionVersionInfo.Vs12, which
                // every later read returns.
                if (!_version.HasValue)
                {
                    switch (_info.Version)
                    {
                        case Tool.Common.Enums.VisualStudioVersion.None:
                            _version = SolutionVersionInfo.None;
                            break;
                        case Tool.Common.Enums.VisualStudioVersion.Vs08:
                            _version = SolutionVersionInfo.Vs08;
                            break;
                        case Tool.Common.Enums.VisualStudioVersion.Vs10:
                            _version = SolutionVersionInfo.Vs10;
                            break;
                        case Tool.Common.Enums.VisualStudioVersion.Vs11:
                            _version = SolutionVersionInfo.Vs11;
                            break;
                        case Tool.Common.Enums.VisualStudioVersion.Vs12:
                            _version = SolutionVersionInfo.Vs12;
                            break;
                        case Tool.Common.Enums.VisualStudioVersion.Vs14:
                            _version = SolutionVersionInfo.Vs14;
                            break;
                        case Tool.Common.Enums.VisualStudioVersion.Vs15:
                            _version = SolutionVersionInfo.Vs15;
                            break;
                        case Tool.Common.Enums.VisualStudioVersion.Vs16:
                            _version = SolutionVersionInfo.Vs16;
                            break;
                        case Tool.Common.Enums.VisualStudioVersion.Vs17:
                            _version = SolutionVersionInfo.Vs17;
                            break;
                        // An enum value with no case maps to default(SolutionVersionInfo) instead
                        // of throwing.
                        default:
                            _version = default(SolutionVersionInfo);
                            break;
                    }
                }

                return _version.Value;
            }
        }
    }
}
