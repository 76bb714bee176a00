/*
 * Holds settable counts of enabled metrics and standards rules, plus ResetValues.
 */
namespace Velvevio.Dottest.Tool.App.Results
{
    public interface IEngineRunSummary
    {
        int MetricsEnabled { get; set; }
        int StandardsRulesEnabled { get; set; }

        void ResetValues();
    }
}
