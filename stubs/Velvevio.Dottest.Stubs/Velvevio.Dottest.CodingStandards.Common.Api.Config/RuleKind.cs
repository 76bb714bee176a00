// Stand-in for the maker's coding-standards configuration API: the kinds of rules, and a rule an analyzer runs.
namespace Velvevio.Dottest.CodingStandards.Common.Api.Config
{
    public enum RuleKind
    {
        STANDARDS,
        METRICS,
        DATA_FLOW,
        ASAP_CODING,
        CATEGORY_ASSIGNMENT,
        CONTROL_FLOW,
        FLOW,
        MACHINE_LEARNING,
        PLAIN_TEXT,
        SPELL_CHECK
    }

    public sealed class RuleInfo
    {
        public RuleInfo(string ruleId, RuleKind kind)
        {
            RuleId = ruleId;
            Kind = kind;
        }

        public string RuleId { get; }
        public RuleKind Kind { get; }
    }
}
