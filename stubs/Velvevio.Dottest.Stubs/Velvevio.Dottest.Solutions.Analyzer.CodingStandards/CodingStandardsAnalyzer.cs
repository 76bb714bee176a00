// Stand-in for the maker's coding-standards analyzer (the real engine is not rebuilt): for each C#
// file in scope it reports rule STANDIN.TODO on every line holding "TODO", when the test
// configuration enables coding standards and that rule.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Velvevio.Dottest.CodingStandards.Common.Api;
using Velvevio.Dottest.CodingStandards.Common.Api.Config;
using Velvevio.Dottest.CodingStandards.Common.Api.Violations;
using Velvevio.Dottest.CodingStandards.Common.Violations;
using Velvevio.Dottest.CodingStandards.Driver.Common;
using Velvevio.Dottest.Common.Api;
using Velvevio.Dottest.Common.Api.Console;
using Velvevio.Dottest.Common.Api.Progress;
using Velvevio.Dottest.Solutions.Analyzer.Api;
using Velvevio.Dottest.Solutions.Analyzer.Api.Scope;
using Velvevio.Dottest.Solutions.Analyzer.Api.TestConfig.Rules;
using Velvevio.Dottest.Solutions.Analyzer.Common.Solutions;
using Velvevio.Dottest.Tool.Common.Enums;

namespace Velvevio.Dottest.Solutions.Analyzer.CodingStandards
{
    public sealed class CodingStandardsAnalyzer : ICodingStandardsSolutionAnalyzer
    {
        public const string TodoRule = "STANDIN.TODO";
        private const string Marker = "TODO";

        private readonly List<RuleInfo> _enabledRules = new List<RuleInfo>();

        public bool IsInitializable => true;
        public bool IsEnabled => _enabledRules.Count > 0;
        public AnalysisType AnalysisType => AnalysisType.CodingStandards;
        public TimeSpan AnalysisTime { get; private set; }
        public PerformanceLimits PerformanceLimits { get; } = new PerformanceLimits();
        public ProblemsCollector ProblemsCollector { get; } = new ProblemsCollector();
        public IEnumerable<RuleInfo> EnabledRules => _enabledRules;

        public bool RunPrerequisitiesCompleted(out IEnumerable<KeyValuePair<ToolSetupProblemType, string>> reportingIssues)
        {
            reportingIssues = Enumerable.Empty<KeyValuePair<ToolSetupProblemType, string>>();
            return true;
        }

        public void Initialize(IConfiguration configuration, IRulesTestConfig rulesConfig, ICheckerDriverListener listener, ILeveledConsole console, IProgress progress)
        {
            _enabledRules.Clear();
            AnalysisTime = TimeSpan.Zero;
            if (rulesConfig.GetBoolValue("dottest.standards.enabled", false) && rulesConfig.IsRuleEnabled(TodoRule))
            {
                _enabledRules.Add(new RuleInfo(TodoRule, RuleKind.STANDARDS));
            }
        }

        public void AnalyzeSolution(ISolutionDefinition solution, ISolutionScopeComputer computer, ISolutionConfigurationDefinition solutionConfiguration,
            ICheckerDriverListener listener, ILeveledConsole console, IProgress progress)
        {
            var watch = Stopwatch.StartNew();
            var files = computer.GetIncludedArtifacts().OfType<IFileDefinition>()
                .Where(file => string.Equals(Path.GetExtension(file.Location), ".cs", StringComparison.OrdinalIgnoreCase) && File.Exists(file.Location)).ToList();
            progress.BeginTask(files.Count);
            foreach (var file in files)
            {
                var violations = new List<IRunnerViolation>();
                string[] lines = File.ReadAllLines(file.Location);
                for (int i = 0; i < lines.Length; i++)
                {
                    int column = lines[i].IndexOf(Marker, StringComparison.Ordinal);
                    if (column >= 0)
                    {
                        violations.Add(new DriverViolation(TodoRule, "TODO comment: " + lines[i].Trim(),
                            new SolutionDriverSourceLocation(file, i + 1, column + 1, lines[i].Length + 1)));
                    }
                }
                if (violations.Count > 0)
                {
                    listener.AfterViolationReported(violations);
                }
                listener.AfterFilesChecked(new[] { new DriverFileResource(file.Location) });
                progress.Increment(1);
            }
            progress.Done();
            AnalysisTime += watch.Elapsed;
        }

        public void Uninitialize(IProgress progress)
        {
            _enabledRules.Clear();
        }

        public void Dispose()
        {
        }
    }
}
