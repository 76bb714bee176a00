// Stand-in for the maker's user and team rules made with the rule wizard.
using Velvevio.Dottest.Rules.Manifest.API;

namespace Velvevio.Dottest.Solutions.Analyzer.CodingStandards.Rules
{
    public abstract class WizardRule : IRule
    {
        protected WizardRule(string id, string path, string kind)
        {
            Id = id;
            Path = path;
            Kind = kind;
        }

        public string Id { get; }
        public string Path { get; }
        public string Kind { get; }
    }

    public sealed class UserRuleWizardRule : WizardRule
    {
        public UserRuleWizardRule(string id, string path, string kind)
            : base(id, path, kind)
        {
        }
    }

    public sealed class TeamRuleWizardRule : WizardRule
    {
        public TeamRuleWizardRule(string id, string path, string kind)
            : base(id, path, kind)
        {
        }
    }
}
