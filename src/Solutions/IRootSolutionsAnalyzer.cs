/*
 * Analyzes either a whole solutions container or a single solution while reporting progress. It
 * exposes the run summary and coverage scope files, can be reinitialized with a new command line
 * and configuration, and must be disposed.
 */
using System;
using System.Collections.Generic;
using Velvevio.Dottest.Common.Api;
using Velvevio.Dottest.Common.Api.Progress;
using Velvevio.Dottest.Solutions;
using Velvevio.Dottest.Tool.App.Results;

namespace Velvevio.Dottest.Tool.App.Solutions
{
    internal interface IRootSolutionsAnalyzer : IDisposable
    {
        void AnalyzeSolutionsContainer(ISolutionsContainer container, IProgress progress);

        IEngineRunSummary RunSummary { get; }

        void AnalyzeSolution(
            ISolutionInfo solution,
            IProgress progress);

        void ReInitialize(ToolCommandLineInterface commandLine, IConfiguration configuration);

        IList<string> CoverageScopeFiles { get; }
    }
}
