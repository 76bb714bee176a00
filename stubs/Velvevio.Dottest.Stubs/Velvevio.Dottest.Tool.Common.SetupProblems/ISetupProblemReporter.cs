// Stand-in for the maker's setup-problem interface that the analyzers report through.
namespace Velvevio.Dottest.Tool.Common.SetupProblems
{
    public interface ISetupProblemReporter
    {
        void ReportGenericProblem(string problemType, string problemMessage, int problemSeverity, string[] problemErrors);
    }
}
