// Stand-in for the maker's scope API: filters of artifacts, and the computed scope.
using System.Collections.Generic;

namespace Velvevio.Dottest.Solutions.Analyzer.Api.Scope
{
    public interface ISolutionScopeFilter
    {
        bool Accept(IArtifact artifact);
    }

    public interface ISolutionScopeComputer
    {
        bool IsIncluded(IArtifact artifact);
        IEnumerable<IArtifact> GetIncludedArtifacts();
    }
}
