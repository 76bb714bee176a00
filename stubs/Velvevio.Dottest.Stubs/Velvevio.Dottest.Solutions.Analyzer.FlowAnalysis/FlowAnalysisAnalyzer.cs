// Stand-in for the maker's flow-analysis analyzer: the flow-analysis engine is not rebuilt, so
// nothing registers this analyzer.
namespace Velvevio.Dottest.Solutions.Analyzer.FlowAnalysis
{
    public class FlowAnalysisAnalyzer
    {
    }
}
