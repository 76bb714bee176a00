// Stand-in for the maker's converters of unit-test results into the engine's serializable form.
using System;
using Velvevio.Dottest.Solutions;
using Velvevio.Dottest.UnitTests.Api.Model;

namespace Velvevio.Dottest.UnitTests.JavaConverters
{
    // Turns the frames of a failure's stack trace into the engine's form for the solution's tests.
    public sealed class SolutionSerializableFrameLocationFactory
    {
        public SolutionSerializableFrameLocationFactory(IArtifact solution)
        {
        }

        internal string Frame(string line)
        {
            return line.Trim();
        }
    }

    public static class ExecutionExceptionConverter
    {
        // The frames of the stack trace, one a line.
        public static object AdaptExecutionException(SolutionSerializableFrameLocationFactory factory, string resultTrace)
        {
            return Array.ConvertAll((resultTrace ?? string.Empty).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries), factory.Frame);
        }
    }

    public static class TestStatusConverter
    {
        public static object Convert(Status status)
        {
            return status.ToString();
        }
    }
}
