// Stand-in for the maker's unit-test model: test suites and tests with their results.
using System.Collections.Generic;
using Velvevio.Dottest.Parser.API;

namespace Velvevio.Dottest.UnitTests.Api.Model
{
    public enum Status
    {
        NONE,
        PASSED,
        FAILED,
        INCOMPLETE
    }

    public enum UnitTestingFramework
    {
        NUnit,
        XUnit,
        MSTest
    }

    public sealed class TestExecutionResult
    {
        public string Message { get; set; }
        public string ResultTrace { get; set; }
    }

    public sealed class TestSuiteDefinition
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Assembly { get; set; }
        public bool IsParameterizedSuite { get; set; }
        public UnitTestingFramework TestingFramework { get; set; }
        public Location Location { get; set; }
        public IDictionary<string, string> Relations { get; set; } = new Dictionary<string, string>();
        public IList<TestDefinition> Tests { get; set; } = new List<TestDefinition>();
    }

    public sealed class TestDefinition
    {
        public TestSuiteDefinition ParentSuite { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public string MethodName { get; set; }
        public Location Location { get; set; }
        public Status Status { get; set; }
        public TestExecutionResult Result { get; set; }
        public long ExecutionTime { get; set; }
        public IDictionary<string, string> Relations { get; set; } = new Dictionary<string, string>();
    }
}
