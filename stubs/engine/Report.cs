// Stand-in for the analysis engine's report: what dottestcli sends is kept, and written as report.xml.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using com.velvevio.dottest.messages.problems;
using com.velvevio.dottest.messages.report;
using com.velvevio.dottest.messages.results;

namespace Velvevio.Dottest.Engine
{
    internal sealed class Report
    {
        private readonly object _lock = new object();
        private readonly SortedSet<string> _scope = new SortedSet<string>(StringComparer.Ordinal);
        private readonly List<GenericProblemMessage> _problems = new List<GenericProblemMessage>();
        private readonly List<SerializableViolation> _violations = new List<SerializableViolation>();
        private readonly List<FlowAnalysisSerializableViolation> _flowViolations = new List<FlowAnalysisSerializableViolation>();
        private readonly List<SerializableTestSuite> _suites = new List<SerializableTestSuite>();
        private readonly Dictionary<string, string> _failures = new Dictionary<string, string>();
        private readonly HashSet<string> _coverable = new HashSet<string>();
        private readonly HashSet<string> _covered = new HashSet<string>();

        internal void Reset()
        {
            lock (_lock)
            {
                _scope.Clear();
                _problems.Clear();
                _violations.Clear();
                _flowViolations.Clear();
                _suites.Clear();
                _failures.Clear();
                _coverable.Clear();
                _covered.Clear();
            }
        }

        internal void AddScopeFile(string file)
        {
            lock (_lock)
            {
                _scope.Add(file);
            }
        }

        internal void AddProblem(GenericProblemMessage problem)
        {
            lock (_lock)
            {
                _problems.Add(problem);
            }
        }

        internal void AddResults(SerializableResultsCollection results)
        {
            lock (_lock)
            {
                _violations.AddRange(results.getCodingStandardsViolations().toArray().Cast<SerializableViolation>());
                _flowViolations.AddRange(results.getFlowAnalysisViolations().toArray().Cast<FlowAnalysisSerializableViolation>());
                _suites.AddRange(results.getExecutionResults().toArray().Cast<SerializableTestSuite>());
                foreach (SerializableExecutionViolation failure in results.getExecutionViolations().toArray())
                {
                    _failures[failure.getTestCaseId() ?? string.Empty] = failure.getMessage();
                }
            }
        }

        // Static coverage: <coverage><file path=".."><line n=".."/></file></coverage>, the coverable lines.
        internal void AddStaticCoverage(string[] files)
        {
            lock (_lock)
            {
                foreach (string file in files)
                {
                    foreach (var element in XDocument.Load(Engine.LocalPath(file)).Descendants("file"))
                    {
                        foreach (var line in element.Elements("line"))
                        {
                            _coverable.Add(Key((string)element.Attribute("path"), (string)line.Attribute("n")));
                        }
                    }
                }
            }
        }

        // Dynamic coverage: every file in the folders lists covered lines as path:line.
        internal void AddDynamicCoverage(string[] dirs)
        {
            lock (_lock)
            {
                foreach (string file in dirs.SelectMany(dir => Directory.GetFiles(Engine.LocalPath(dir), "*", SearchOption.AllDirectories)))
                {
                    foreach (string line in File.ReadAllLines(file).Where(l => l.LastIndexOf(':') > 0))
                    {
                        int separator = line.LastIndexOf(':');
                        _covered.Add(Key(line.Substring(0, separator).Trim(), line.Substring(separator + 1).Trim()));
                    }
                }
            }
        }

        internal GenerateReportResponseMessage Write(string directory)
        {
            lock (_lock)
            {
                var tests = _suites.SelectMany(suite => suite.getChildren() ?? new SerializableTest[0]).ToList();
                int passed = tests.Count(t => string.Equals(t.getStatus(), "Passed", StringComparison.OrdinalIgnoreCase));
                int failed = tests.Count(t => string.Equals(t.getStatus(), "Failed", StringComparison.OrdinalIgnoreCase));
                int covered = _covered.Count(_coverable.Contains);

                var report = new XElement("report",
                    new XElement("scope", new XAttribute("files", _scope.Count), _scope.Select(file => new XElement("file", new XAttribute("path", file)))),
                    new XElement("setupProblems", _problems.Select(problem => new XElement("problem",
                        new XAttribute("type", problem.getProblemType() ?? string.Empty),
                        new XAttribute("severity", problem.getSeverity()),
                        new XAttribute("message", problem.getMessage() ?? string.Empty),
                        (problem.getErrors() ?? new string[0]).Select(error => new XElement("error", error))))),
                    new XElement("violations", new XAttribute("count", _violations.Count + _flowViolations.Count),
                        _violations.Select(v => Violation(v.getRuleId(), v.getMessage(), v.getLocation())),
                        _flowViolations.Select(v => Violation(v.getRuleId(), v.getMessage(), v.getResultLocation()))),
                    new XElement("tests", new XAttribute("total", tests.Count), new XAttribute("passed", passed), new XAttribute("failed", failed),
                        tests.Select(t => new XElement("test", new XAttribute("id", t.getId() ?? string.Empty), new XAttribute("name", t.getName() ?? string.Empty),
                            new XAttribute("status", t.getStatus() ?? string.Empty), _failures.TryGetValue(t.getId() ?? string.Empty, out string failure) ? failure : null))),
                    new XElement("coverage", new XAttribute("covered", covered), new XAttribute("coverable", _coverable.Count)));
                Directory.CreateDirectory(directory);
                string path = Path.Combine(directory, "report.xml");
                report.Save(path);
                Engine.Log("Report written: " + path);

                var response = new GenerateReportResponseMessage();
                response.setFilesInScope(_scope.Count);
                response.setReportedStaticAnalysisViolations(_violations.Count + _flowViolations.Count);
                response.setSuppressedViolationsCount(0);
                response.setTestCasesCount(tests.Count);
                response.setPassedTestCasesCount(passed);
                response.setFailedTestCasesCount(failed);
                response.setIncompleteTestCasesCount(tests.Count - passed - failed);
                response.setCoveredLines(covered);
                response.setCoverableLines(_coverable.Count);
                return response;
            }
        }

        private static XElement Violation(string ruleId, string message, SerializableViolationLocation location)
        {
            return new XElement("violation",
                new XAttribute("rule", ruleId ?? string.Empty),
                new XAttribute("file", location?.getFile() ?? string.Empty),
                new XAttribute("line", location?.getStartingLine() ?? 0),
                new XAttribute("endLine", location?.getEndingLine() ?? 0),
                new XAttribute("project", location?.getProjectName() ?? string.Empty),
                message ?? string.Empty);
        }

        private static string Key(string path, string line)
        {
            return Path.GetFullPath(Engine.LocalPath(path)) + ":" + int.Parse(line, CultureInfo.InvariantCulture);
        }
    }
}
