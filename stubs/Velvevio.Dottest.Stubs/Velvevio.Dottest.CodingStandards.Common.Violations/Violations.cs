// Stand-in for the maker's coding-standards violations: a rule violation, and the flow-analysis
// violation with its path (the flow-analysis engine itself is not rebuilt).
using System.Collections.Generic;
using Velvevio.Dottest.CodingStandards.Common.Api.Violations;
using Velvevio.Dottest.Symbols.Localizers;

namespace Velvevio.Dottest.CodingStandards.Common.Violations
{
    public sealed class DriverViolation : IRunnerViolation
    {
        public DriverViolation(string ruleId, string resolution, DriverSourceLocation location)
        {
            RuleId = ruleId;
            Resolution = resolution;
            Location = location;
        }

        public string RuleId { get; }
        public string Resolution { get; }
        public DriverSourceLocation Location { get; }
        public NamespaceLocalizer NamespaceLocalizer { get; set; }
        public string NamespaceLocalizerXml { get; set; }
    }

    public sealed class ParameterDictionaryEntry
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    public sealed class FlowAnalysisPathElementAnnotation
    {
        public string Message { get; set; }
        public string Kind { get; set; }
    }

    public sealed class FlowAnalysisElementDescriptor
    {
        public List<ParameterDictionaryEntry> Attributes { get; set; } = new List<ParameterDictionaryEntry>();
        public List<FlowAnalysisElementDescriptor> Children { get; set; } = new List<FlowAnalysisElementDescriptor>();
        public List<FlowAnalysisPathElementAnnotation> Annotations { get; set; } = new List<FlowAnalysisPathElementAnnotation>();
        public string Description { get; set; }
        public bool Important { get; set; }
        public string Kind { get; set; }
        public DriverSourceLocation Location { get; set; }
        public List<ParameterDictionaryEntry> Properties { get; set; } = new List<ParameterDictionaryEntry>();
        public string ThrowingMethod { get; set; }
        public string ThrownTypes { get; set; }
        public string Type { get; set; }
    }

    public sealed class FlowAnalysisViolation : IRunnerViolation
    {
        public string ViolationId { get; set; }
        public string AnalyzerId { get; set; }
        public List<ParameterDictionaryEntry> Attributes { get; set; } = new List<ParameterDictionaryEntry>();
        public DriverSourceLocation CauseLocation { get; set; }
        public string CauseMessage { get; set; }
        public List<FlowAnalysisElementDescriptor> ElementDescriptors { get; set; } = new List<FlowAnalysisElementDescriptor>();
        public string LanguageId { get; set; }
        public string Message { get; set; }
        public string Namespace { get; set; }
        public string PointMessage { get; set; }
        public DriverSourceLocation ResultLocation { get; set; }
        public string RuleHiddenMessage { get; set; }
        public string RuleId { get; set; }
        public string RuleImportantPointMessage { get; set; }
        public List<ParameterDictionaryEntry> TrackedVariablesMessages { get; set; } = new List<ParameterDictionaryEntry>();
        public string FlowPathDescription { get; set; }
    }
}
