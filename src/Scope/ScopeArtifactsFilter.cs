/*
 * Filters artifacts by an in-scope flag computed in advance for each one. Artifacts that were
 * never listed are accepted by default.
 */
using System.Collections.Generic;
using Velvevio.Dottest.Solutions;
using Velvevio.Dottest.Solutions.Analyzer.Api.Scope;

namespace Velvevio.Dottest.Tool.App.Scope
{
    internal class ScopeArtifactsFilter : ISolutionScopeFilter
    {
        public class ScopeInfo
        {
            public IArtifact Artifact { get; set; }
            public bool IsInScope { get; set; }
        }

        private readonly Dictionary<IArtifact, bool> _artifacts = new Dictionary<IArtifact, bool>();

        public ScopeArtifactsFilter(IEnumerable<ScopeInfo> artifactsScopeInfo)
        {
            foreach (var scopeInfo in artifactsScopeInfo)
            {
                // Indexer assignment means that if an artifact appears twice, the later flag
                // overwrites the earlier one instead of throwing.
                _artifacts[scopeInfo.Artifact] = scopeInfo.IsInScope;
            }
        }

        public bool Accept(IArtifact artifact)
        {
            return !_artifacts.ContainsKey(artifact) || _artifacts[artifact];
        }
    }
}
