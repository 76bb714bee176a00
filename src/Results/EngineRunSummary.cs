/*
 * Holds two counters, MetricsEnabled and StandardsRulesEnabled, which ResetValues sets back to
 * zero.
 */
namespace Velvevio.Dottest.Tool.App.Results
{
    internal class EngineRunSummary : IEngineRunSummary
    {
        public int MetricsEnabled { get; set; }
        public int StandardsRulesEnabled { get; set; }

        public void ResetValues()
        {
            MetricsEnabled = 0;
            StandardsRulesEnabled = 0;
        }
    }
}
