// Stand-in for the maker's scope computer: the projects and files of a solution, less those the
// filters reject; a file is also left out when its project is.
using System.Collections.Generic;
using System.Linq;
using Velvevio.Dottest.Common.Api.Progress;
using Velvevio.Dottest.Solutions.Analyzer.Api.Scope;

namespace Velvevio.Dottest.Solutions.Analyzer.Common.Scope
{
    public sealed class SolutionScopeComputer : ISolutionScopeComputer
    {
        private readonly ISolutionDefinition _solution;
        private readonly List<IArtifact> _artifacts = new List<IArtifact>();
        private readonly HashSet<IArtifact> _rejected = new HashSet<IArtifact>();

        public SolutionScopeComputer(ISolutionDefinition solution)
        {
            _solution = solution;
        }

        public void Initialize(IProgress progress)
        {
            _artifacts.Clear();
            _rejected.Clear();
            foreach (var project in _solution.GetAllProjectInfos(progress))
            {
                _artifacts.Add(project);
                _artifacts.AddRange(project.Children);
            }
        }

        public void ApplyFilter(ISolutionScopeFilter filter, IProgress progress)
        {
            foreach (var artifact in _artifacts.Where(IsIncluded).ToList())
            {
                if (!filter.Accept(artifact))
                {
                    _rejected.Add(artifact);
                }
            }
        }

        // Leaves out the files of the projects left out.
        public void Organize(IProgress progress)
        {
            foreach (var file in _artifacts.OfType<IProjectChild>().Where(f => !_rejected.Contains(f) && _rejected.Contains(f.ContainingProject)))
            {
                _rejected.Add(file);
            }
        }

        public bool IsIncluded(IArtifact artifact)
        {
            return _artifacts.Contains(artifact) && !_rejected.Contains(artifact);
        }

        public IEnumerable<IArtifact> GetIncludedArtifacts()
        {
            return _artifacts.Where(IsIncluded).ToList();
        }
    }
}
