// Stand-in for the maker's coding-standards API: a violation an analyzer reports, and where it is.
using Velvevio.Dottest.CodingStandards.Common.Api;

namespace Velvevio.Dottest.CodingStandards.Common.Api.Violations
{
    public interface IRunnerViolation
    {
    }

    public class DriverSourceLocation
    {
        public DriverSourceLocation(DriverFileResource file, int? startLine, int? startColumn, int? endLine, int? endColumn)
        {
            File = file;
            StartLine = startLine;
            StartColumn = startColumn;
            EndLine = endLine;
            EndColumn = endColumn;
        }

        public DriverFileResource File { get; }
        public int? StartLine { get; }
        public int? StartColumn { get; }
        public int? EndLine { get; }
        public int? EndColumn { get; }
    }
}
