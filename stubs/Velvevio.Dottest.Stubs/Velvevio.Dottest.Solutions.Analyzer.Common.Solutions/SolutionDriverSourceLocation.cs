// Stand-in for the maker's analyzer common part: a source location with the project it belongs to.
using Velvevio.Dottest.CodingStandards.Common.Api;
using Velvevio.Dottest.CodingStandards.Common.Api.Violations;

namespace Velvevio.Dottest.Solutions.Analyzer.Common.Solutions
{
    public sealed class SolutionDriverSourceLocation : DriverSourceLocation
    {
        public SolutionDriverSourceLocation(IFileDefinition file, int line, int startColumn, int endColumn)
            : base(new DriverFileResource(file.Location), line, startColumn, line, endColumn)
        {
            ProjectName = file.ContainingProject.Name;
            ProjectId = file.ContainingProject.GetProjectId();
            ProjectPath = file.ContainingProject.FullResourcePath;
            ProjectRelativePath = file.GetResourcePath(file.ContainingProject);
            ProjectDir = file.ContainingProject.ProjectDirectory;
        }

        public string ProjectName { get; }
        public string ProjectId { get; }
        public string ProjectPath { get; }
        public string ProjectRelativePath { get; }
        public string ProjectDir { get; }
    }
}
