using com.velvevio.dottest.communicator;
using com.velvevio.dottest.messages.configuration;
using com.velvevio.dottest.messages.problems;
using com.velvevio.dottest.messages.report;
using Velvevio.Dottest.Common;
using Velvevio.Dottest.Common.Api.Console;
using Velvevio.Dottest.Common.Api.Progress;
using Velvevio.Dottest.Foundation;
using Velvevio.Dottest.Foundation.ReturnCodes;
using Velvevio.Dottest.Java.Common.Collections;
using Velvevio.Dottest.Solutions.Analyzer.Api.TestConfig.Rules;
using Velvevio.Dottest.Solutions.Impl;
using Velvevio.Dottest.Tool.App.CommandLine;
using Velvevio.Dottest.Tool.App.Coverage;
using Velvevio.Dottest.Tool.App.Exceptions.Critical;
using Velvevio.Dottest.Tool.App.License;
using Velvevio.Dottest.Tool.App.Resources;
using Velvevio.Dottest.Tool.App.SetupProblems;
using Velvevio.Dottest.Tool.App.UI;
using Velvevio.Dottest.Tool.Common.Exceptions;
using Velvevio.Dottest.Tool.Common.IO.Wildcards;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;

#nullable disable
namespace Velvevio.Dottest.Tool.App
{
  public partial class DottestToolApp
  {
    /// <summary>
    /// Filled by StartAnalysis and read by AnalyzeLicensed, so the licence check falls between
    /// choosing the configurations and running them.
    /// </summary>
    private IList<TestConfigurationMessagePart> _testConfigurations;

    protected override int Execute(ToolCommandLineInterface commandLine)
    {
      if (!this.InitializePresentationLayer(commandLine))
        return (int) DottestcliReturnCode.Instance.ReturnCode;
      ILeveledConsole console = this._uiController.Console;
      IProgress rootProgress = this._uiController.RootProgress;
      DottestToolApp.PrintCopyright(console);
      try
      {
        // Each branch leaves its outcome in the shared return-code singleton. Only "Cqa" returns a
        // code of its own.
        switch (commandLine.SchemaId)
        {
          case "Help":
            console.WriteLine(this.GetUsage());
            break;
          case "Version":
            break;
          case "EncodePass":
            this.EncodePass(commandLine);
            break;
          case "MachineId":
            // The machine id comes from the engine, so the engine starts first. Local settings are
            // loaded inside GetMachineId.
            this.StartEngine(commandLine);
            console.WriteLine(Messages.LICENSE_MACHINEID + " " + this.GetMachineId(console, rootProgress));
            break;
          case "ShowSettings":
            this.StartEngine(commandLine);
            this._localSettings = this.InitializeLocalsettings(commandLine, console, rootProgress);
            console.WriteLine(this._showsettingsListener.Content);
            break;
          case "ListConfigs":
            this.StartEngine(commandLine);
            // Two one-tick slices of the root progress: one for the settings, one for the
            // configuration list.
            this._localSettings = this.InitializeLocalsettings(commandLine, console, rootProgress.Sub(1L));
            this.ListConfigs(console, rootProgress.Sub(1L));
            break;
          case "Cqa":
            return new DottestToolApp.DottestCqaApp(this).Run(ToolCommandLineInterfaceWrapper.Create(commandLine));
          case "Coverage":
            // The && skips the licence check when setup has already failed. In that case
            // StartAnalysis has set InvalidCommandLine.
            if (this.StartAnalysis(commandLine) && this.CheckForLicense())
              this.ImportCoverage(commandLine, this._licenseManager.IsCoverageLicensed);
            break;
          default:
            if (this.StartAnalysis(commandLine) && this.CheckForLicense())
              this.AnalyzeLicensed(commandLine);
            break;
        }
      }
      catch (BreakExecutionException ex)
      {
        // Thrown when a test configuration is left with no active or licensed rules, and mapped to
        // NotLicensed.
        DottestToolApp._log.Error("Analysis stopped: " + ex.Message);
        DottestcliReturnCode.Instance.SetReturnCode(DottestcliReturnCodes.NotLicensed);
      }
      catch (DotTestCriticalException ex)
      {
        DottestToolApp._log.Error("Critical problem: " + ex.Message, ex);
        console.Error(ex.Message);
        // A code set earlier by a more specific failure is kept. Only a run that still reads
        // Success gets the code for this exception.
        if (DottestcliReturnCode.Instance.ReturnCode == DottestcliReturnCodes.Success)
          DottestcliReturnCode.Instance.SetReturnCode(ex is CorruptedCommandLineArgsException ? DottestcliReturnCodes.InvalidCommandLine : DottestcliReturnCodes.CriticalError);
      }
      catch (CommunicationException ex)
      {
        DottestToolApp._log.Error("Communication with the java part failed.", ex);
        console.Error(ex.Message);
        // Also raised when the engine gives no answer to a request treated as critical, such as
        // the local settings request.
        DottestcliReturnCode.Instance.SetReturnCode(DottestcliReturnCodes.CriticalError);
      }
      return (int) DottestcliReturnCode.Instance.ReturnCode;
    }

    internal bool InitializePresentationLayer(ToolCommandLineInterface commandLine)
    {
      this._commandLine = commandLine;
      // Resets the code, so a value left by an earlier run on the same object cannot carry into
      // this one.
      DottestcliReturnCode.Instance.SetReturnCode(DottestcliReturnCodes.Success);
      try
      {
        this._uiController = new PresentationLayer(ToolCommandLineInterfaceWrapper.Create(commandLine).Out);
        this._uiController.Reinitialize();
        return true;
      }
      catch (CorruptedCommandLineArgsException ex)
      {
        DottestToolApp._log.Error(ex.Message);
        // The presentation layer did not come up, so the error goes straight to the process's
        // standard error.
        Console.Error.WriteLine(ex.Message);
        DottestcliReturnCode.Instance.SetReturnCode(DottestcliReturnCodes.InvalidCommandLine);
        return false;
      }
    }

    private void StartEngine(ToolCommandLineInterface commandLine)
    {
      this._javaProcess = new DottestJavaProcess(commandLine);
      // The listeners are added right after the engine starts, so console and progress messages
      // from it are shown from the first request on.
      this._javaProcess.Initialize();
      this.InitializeJavaEventListeners(this._uiController.Console);
    }

    // Everything before the licence check: the engine, the settings and the check of the command line.
    internal bool StartAnalysis(ToolCommandLineInterface commandLine)
    {
      ILeveledConsole console = this._uiController.Console;
      IProgress rootProgress = this._uiController.RootProgress;
      this.InitializeEnvironment();
      // The fail flag goes into the settings context before the settings load. Loading clears the
      // context and carries over only this key.
      DotTestSettingsContext.Context.AddSetting("dottest.commandline.fail", commandLine.Fail ? "true" : "false", true);
      this.StartEngine(commandLine);
      // The anonymizer queries the engine, so the command line is echoed only after StartEngine.
      this.ShowAndLogCommandline(commandLine, console);
      this._localSettings = this.InitializeLocalsettings(commandLine, console, rootProgress.Sub(1L));
      // Both steps read _localSettings, so they must follow InitializeLocalsettings.
      this.CleanEnvironment();
      this.ToggleConsoleSeverity(console);
      if (commandLine.ShowSettings)
        console.WriteLine(this._showsettingsListener.Content);
      bool valid = true;
      // Every missing settings file is reported, not just the first one.
      foreach (string path in ToolCommandLineInterfaceWrapper.Create(commandLine).Settings.Where(p => !File.Exists(p)))
      {
        console.Error(string.Format(Messages.LOCALSETTINGS_FILE_NOT_EXIST, path));
        valid = false;
      }
      CommandLineValidator commandLineValidator = new CommandLineValidator(commandLine, this._javaProcess, console);
      // The non-short-circuit & runs both validators even after one fails, so all problems are
      // printed in a single run.
      valid = commandLineValidator.VerifyTestTagFilters() & commandLineValidator.VerifyTiaReferenceSwitches() & valid;
      // Coverage import needs no test configuration.
      if (valid && commandLine.SchemaId != "Coverage")
      {
        this._testConfigurations = this.InitializeTestConfiguration(commandLine, commandLine.Cqa, rootProgress.Sub(1L), console, out this._providerToRulesMap);
        // An empty list means no usable configuration. The methods that build it have already
        // printed why.
        valid = this._testConfigurations.Count > 0;
      }
      if (!valid)
        DottestcliReturnCode.Instance.SetReturnCode(DottestcliReturnCodes.InvalidCommandLine);
      return valid;
    }

    internal bool CheckForLicense()
    {
      this._licenseManager = new LicenseManager(this._javaProcess, this._uiController, this.IsCliRun, this._commandLine.Cqa, this._localSettings);
      // The timer covers only the licence check, for the log line below.
      this._licenseTimer.Start();
      bool licensed = this._licenseManager.CheckForLicense(this._uiController.RootProgress.Sub(1L));
      this._licenseTimer.Stop();
      DottestToolApp._log.Info("Licence checked within: " + this._licenseTimer.Elapsed.ToString());
      if (licensed)
        return true;
      DottestToolApp._log.Error("Engine not licensed!");
      this._uiController.Console.Error(Messages.ENGINE_NOT_LICENSED);
      DottestcliReturnCode.Instance.SetReturnCode(DottestcliReturnCodes.NotLicensed);
      return false;
    }

    // The analysis that follows the licence check.
    internal void AnalyzeLicensed(ToolCommandLineInterface commandLine)
    {
      ILeveledConsole console = this._uiController.Console;
      IProgress rootProgress = this._uiController.RootProgress;
      GenerateReportResponseMessage response = null;
      // 1004 ticks = rules refresh 1 + filtering 1 + reports 1 + configurations 1000 + report 1.
      rootProgress.BeginTask(1004L);
      try
      {
        this.InitializeOsgiFramework();
        DottestToolApp.RuleSets ruleSets = this.RefreshRulesProviders(console, rootProgress.Sub(1L));
        IList<TestConfigurationMessagePart> testConfigurations = this.VerifyAndFilterTestConfigurations(this._testConfigurations, rootProgress.Sub(1L));
        this.InitializeReports(rootProgress.Sub(1L));
        try
        {
          this.RunTestConfigurations(testConfigurations, ruleSets.UserRules, ruleSets.TeamRules, commandLine, console, rootProgress.Sub(1000L));
        }
        finally
        {
          // This runs even when a configuration throws, so cached setup problems and telemetry
          // still reach the engine and a report is still written.
          this.ReportSetupProblemsFromCache();
          this.ReportTelemetryData();
          response = this.GenerateReport(rootProgress.Sub(1L), commandLine);
          // Must follow GenerateReport, because it looks for the coverage.xml that the report
          // writes.
          this.OnAfterReportGeneration();
        }
      }
      finally
      {
        rootProgress.Done();
      }
      // No summary and no fail code when the engine sent no report response.
      if (response == null)
        return;
      this.ShowAnalysisSummary(console, response);
      // Applies only with the fail switch. For example, 0 violations and 2 failed test cases give
      // 2 > 0 and the ViolationsFound code.
      if (DotTestSettingsContext.Context["dottest.commandline.fail"] == "true" && response.getReportedStaticAnalysisViolations() + response.getFailedTestCasesCount() > 0)
        DottestcliReturnCode.Instance.SetReturnCode(DottestcliReturnCodes.ViolationsFound);
    }

    internal void ImportCoverage(ToolCommandLineInterface commandLine, bool isCoverageLicensed)
    {
      IProgress rootProgress = this._uiController.RootProgress;
      this.InitializeReports(rootProgress.Sub(1L));
      GenerateReportRequestMessage message = new GenerateReportRequestMessage();
      // Uses the timeout for a report request, since the import ends with a report response.
      GenerateReportResponseMessage response = CoverageImporter.RunImportCoverage(this._javaProcess, commandLine, this._uiController.Console, rootProgress.Sub(1L),
        isCoverageLicensed, CommunicationTimeoutsResolver.ResolveTimeout(message, this._localSettings));
      if (response == null)
        return;
      this.ShowAnalysisSummary(this._uiController.Console, response);
    }

    private GenerateReportResponseMessage GenerateReport(IProgress progress, ToolCommandLineInterface commandLine)
    {
      GenerateReportRequestMessage message = new GenerateReportRequestMessage();
      DottestToolApp._log.Info("Generating report for " + commandLine.SchemaId);
      return this._javaProcess.SendRequestWaitForResponse<GenerateReportRequestMessage, GenerateReportResponseMessage>(message,
        CommunicationTimeoutsResolver.ResolveTimeout(message, this._localSettings), progress);
    }

    private void ListConfigs(ILeveledConsole console, IProgress progress)
    {
      TestConfigurationsRequestMessage message = new TestConfigurationsRequestMessage();
      // Built-in configurations sit under the install folder. The user folders are added next.
      message.setBuiltinConfigsDir(Path.Combine(DottestToolApp.GetDottestCliDir(), "configs\\builtin"));
      this.SetUpUserConfigsDirectories(message.getUserConfigsDir());
      TestConfigurationsResponseMessage responseMessage = this._javaProcess.SendRequestWaitForResponse<TestConfigurationsRequestMessage, TestConfigurationsResponseMessage>(message,
        CommunicationTimeoutsResolver.ResolveTimeout(message, this._localSettings), progress);
      if (responseMessage == null)
      {
        console.Error(Messages.PROBLEM_DURING_TEST_CONFIGURATION_INITIALIZATION);
        return;
      }
      console.Info(Messages.AVAILABLE_CONFIG_NAMES, MessageSeverity.Normal);
      // Names are sorted for display rather than shown in the engine's order.
      foreach (string name in IterableUtil.Adapt<string>(responseMessage.getAllAvailableConfigurations()).OrderBy<string, string>(x => x))
        console.Info(name, MessageSeverity.Normal);
    }

    private IList<string> FindSolutions(ToolCommandLineInterface commandLine, SetupProblemReporter reporter, ILeveledConsole console, IProgress progress)
    {
      List<string> solutions = new List<string>();
      foreach (string pattern in ToolCommandLineInterfaceWrapper.Create(commandLine).Solutions)
      {
        // Only .sln entries, in any letter case, are searched. Any other entry is reported as a
        // setup problem, and the run goes on with the rest.
        if (pattern.EndsWith(".sln", StringComparison.OrdinalIgnoreCase))
          this.AddMatches(pattern, solutions, reporter, console, Messages.SOLUTION_FILES_NOT_FOUND);
        else
          this.ReportSetupProblem(reporter, console, string.Format(Messages.SOLUTION_INVALID_EXTENSION, pattern));
      }
      return solutions;
    }

    private IList<string> FindProjects(ToolCommandLineInterface commandLine, SetupProblemReporter reporter, ILeveledConsole console, IProgress progress)
    {
      List<string> patterns = new List<string>();
      foreach (string project in ToolCommandLineInterfaceWrapper.Create(commandLine).Projects)
      {
        // A .lst entry is a list file whose lines become further patterns. A missing or unreadable
        // list file throws out of this method.
        if (project.EndsWith(".lst", StringComparison.OrdinalIgnoreCase))
          this.ReadProjectsListFile(project, patterns, console);
        else
          patterns.Add(project);
      }
      List<string> projects = new List<string>();
      foreach (string pattern in patterns)
        this.AddMatches(pattern, projects, reporter, console, Messages.PROJECT_FILES_NOT_FOUND);
      return projects;
    }

    // A file, or the files that a pattern with wildcards matches below the folder before them.
    private void AddMatches(string pattern, List<string> found, SetupProblemReporter reporter, ILeveledConsole console, string notFoundMessage)
    {
      // Only '*' and '?' count as wildcards. A pattern without them must name an existing file.
      int wildcard = pattern.IndexOfAny(new char[2] { '*', '?' });
      List<string> matches = new List<string>();
      if (wildcard < 0)
      {
        if (File.Exists(pattern))
          matches.Add(pattern);
      }
      else
      {
        // The root is the text up to the last separator before the first wildcard.
        // "src\a*\*.csproj" gives "src\", and "*.sln" gives "".
        string root = pattern.Substring(0, pattern.Substring(0, wildcard).LastIndexOfAny(new char[2] { '/', '\\' }) + 1);
        // When the pattern has no folder, the search runs in ".\" and the pattern gets the same
        // prefix. Directory.GetFiles returns paths that start with the folder it was given, and
        // those paths must match the pattern.
        string relative = root.Length == 0 ? "." + Path.DirectorySeparatorChar : string.Empty;
        AntPathPattern antPathPattern = new AntPathPattern(relative + pattern);
        if (Directory.Exists(relative + root))
          matches.AddRange(Directory.GetFiles(relative + root, "*", SearchOption.AllDirectories).Where(f => antPathPattern.IsMatch(f)).OrderBy(f => f));
      }
      // A pattern or file with no match is a setup problem, not an error that stops the run.
      if (matches.Count == 0)
        this.ReportSetupProblem(reporter, console, string.Format(notFoundMessage, pattern));
      found.AddRange(matches);
    }

    private void ReportSetupProblem(SetupProblemReporter reporter, ILeveledConsole console, string message)
    {
      console.Error(message);
      reporter.ReportGenericProblemError(GenericProblemMessage.InvalidSettingsProblemType, message, null);
    }

    private void AnalyzeWebSites(ToolCommandLineInterface commandLine, IRulesTestConfig config, ILeveledConsole console, IProgress progress)
    {
      // 100 ticks: 10 for the build and 90 for the analysis.
      progress.BeginTask(100L);
      try
      {
        IList<string> directories = ToolCommandLineInterfaceWrapper.Create(commandLine).WebSites.ToList<string>();
        IList<string> existing = directories.Where<string>(Directory.Exists).ToList<string>();
        // The empty-list case is checked first. An empty list reports
        // WEBSITE_DIRECTORIES_NOT_FOUND, and a list where none of the folders exist reports
        // WEBSITE_DIRECTORIES_NOT_EXIST.
        string problem = directories.Count == 0 ? Messages.WEBSITE_DIRECTORIES_NOT_FOUND : (existing.Count == 0 ? Messages.WEBSITE_DIRECTORIES_NOT_EXIST : null);
        if (problem != null)
        {
          this.ReportSetupProblem(new SetupProblemReporter(this._javaProcess), console, problem);
          return;
        }
        // When only some folders are missing, the rest are analysed and the missing ones are
        // listed in a warning.
        if (existing.Count < directories.Count)
          console.Warn(string.Format(Messages.WEBSITE_DIRECTORIES_SOME_NOT_EXIST, string.Join(", ", directories.Except<string>(existing))), MessageSeverity.Warning);
        Configuration configuration = this.CreateLocalsettingsConfiguration();
        // The build is skipped by the command-line switch, by the dottest.build.nobuild setting,
        // or in FDA/on-save mode.
        if (!commandLine.NoBuild && !configuration.GetBool("dottest.build.nobuild", false) && !this.IsFdaOrOnSave)
          this.BuildWebSites(existing, configuration, progress.Sub(10L));
        this._container = SolutionsFactory.CreateFakeContainer(existing);
        // An analyzer made for an earlier configuration is reused.
        if (this._analyzer == null)
          this._analyzer = this.CreateAnalyzer(commandLine, config, console);
        this._analyzer.AnalyzeSolutionsContainer(this._container, progress.Sub(90L));
        this._runSummary = this._analyzer.RunSummary;
      }
      finally
      {
        progress.Done();
      }
    }
  }
}
