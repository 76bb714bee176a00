// Stand-in for the maker's cache of setup problems found before they can be sent to the engine.
using System.Collections.Generic;

namespace Velvevio.Dottest.Tool.Common.SetupProblems
{
    public sealed class SetupProblemData
    {
        internal SetupProblemData(string problemType, string problemMessage, int problemSeverity, IEnumerable<string> problemErrors)
        {
            ProblemType = problemType;
            ProblemMessage = problemMessage;
            ProblemSeverity = problemSeverity;
            ProblemErrors = problemErrors;
        }

        public string ProblemType { get; }
        public string ProblemMessage { get; }
        public int ProblemSeverity { get; }
        public IEnumerable<string> ProblemErrors { get; }
    }

    public sealed class SetupProblemsCache
    {
        private const int SeverityError = 2;
        private readonly List<SetupProblemData> _problems = new List<SetupProblemData>();

        public static SetupProblemsCache Instance { get; } = new SetupProblemsCache();

        public bool HasItems
        {
            get
            {
                lock (_problems)
                {
                    return _problems.Count > 0;
                }
            }
        }

        public void AddSetupProblemError(string problemType, string problemMessage)
        {
            lock (_problems)
            {
                _problems.Add(new SetupProblemData(problemType, problemMessage, SeverityError, new string[0]));
            }
        }

        public IEnumerable<SetupProblemData> GetSetupProblems()
        {
            lock (_problems)
            {
                return _problems.ToArray();
            }
        }

        public void ClearItems()
        {
            lock (_problems)
            {
                _problems.Clear();
            }
        }
    }
}
