/*
 * Runs a command-line code-analysis tool that works together with a companion Java process: Main
 * creates the application, initializes it, runs it and closes it. Most steps are request/response
 * messages to that process, which merges local settings, resolves test configurations and rule
 * mappings, and generates reports. Settings come first, then test configurations and rules, then
 * license checks, then analysis of solutions, projects or web sites, then the report and a printed
 * summary. The fields hold state shared across these steps, so _javaProcess, _localSettings and
 * _commandLine must be set before the methods that read them. The nested DottestCqaApp serves
 * analysis requests over a named pipe until a given parent process exits.
 */
using com.velvevio.dottest.communicator;
using com.velvevio.dottest.messages;
using com.velvevio.dottest.messages.configuration;
using com.velvevio.dottest.messages.console;
using com.velvevio.dottest.messages.license;
using com.velvevio.dottest.messages.localsettings;
using com.velvevio.dottest.messages.problems;
using com.velvevio.dottest.messages.progress;
using com.velvevio.dottest.messages.report;
using com.velvevio.dottest.messages.rules;
using com.velvevio.dottest.messages.scope;
using com.velvevio.xtest.common.math;
using Velvevio.Dottest.Common;
using Velvevio.Dottest.Common.Api;
using Velvevio.Dottest.Common.Api.Console;
using Velvevio.Dottest.Common.Api.Progress;
using Velvevio.Dottest.Common.Collections;
using Velvevio.Dottest.Common.Primitives.Directories;
using Velvevio.Dottest.CommandLine.Attributes;
using Velvevio.Dottest.CommandLine.Common;
using Velvevio.Dottest.Foundation;
using Velvevio.Dottest.Foundation.ReturnCodes;
using Velvevio.Dottest.Java.Common.Collections;
using Velvevio.Dottest.Logging;
using Velvevio.Dottest.MSBuildLocatorUtils;
using Velvevio.Dottest.Net20.Wrappers;
using Velvevio.Dottest.Rules.Manifest.API;
using Velvevio.Dottest.Services;
using Velvevio.Dottest.Solutions;
using Velvevio.Dottest.Solutions.Analyzer.Api.TestConfig.Rules;
using Velvevio.Dottest.Solutions.Analyzer.CodingStandards.Rules;
using Velvevio.Dottest.Solutions.Analyzer.Common;
using Velvevio.Dottest.Solutions.Analyzer.VSTest;
using Velvevio.Dottest.Solutions.Builder.Api;
using Velvevio.Dottest.Solutions.Impl;
using Velvevio.Dottest.Tool.App.CommandLine;
using Velvevio.Dottest.Tool.App.Coverage;
using Velvevio.Dottest.Tool.App.Exceptions.Critical;
using Velvevio.Dottest.Tool.App.License;
using Velvevio.Dottest.Tool.App.Java;
using Velvevio.Dottest.Tool.App.Logging;
using Velvevio.Dottest.Tool.App.Resources;
using Velvevio.Dottest.Tool.App.Results;
using Velvevio.Dottest.Tool.App.SetupProblems;
using Velvevio.Dottest.Tool.App.Solutions;
using Velvevio.Dottest.Tool.App.TestConfig;
using Velvevio.Dottest.Tool.App.TestConfig.Rules;
using Velvevio.Dottest.Tool.App.Telemetry;
using Velvevio.Dottest.Tool.App.UI;
using Velvevio.Dottest.Tool.Common;
using Velvevio.Dottest.Tool.Common.Diagnostics.Timers;
using Velvevio.Dottest.Tool.Common.IO;
using Velvevio.Dottest.Tool.Common.Profiling;
using Velvevio.Dottest.Tool.Common.RuleProviders;
using Velvevio.Dottest.Tool.Common.SetupProblems;
using Velvevio.Dottest.Tool.Common.Telemetry;
using Velvevio.Osgi.Framework;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Text;

#nullable disable
namespace Velvevio.Dottest.Tool.App
{
  [CommandLineInterface(typeof (ToolCommandLineInterface))]
  public partial class DottestToolApp : AbstractCommandLineProgram<ToolCommandLineInterface>
  {
    private const string VELVEVIO_DOTTEST_INSTALL_DIR_ENVVAR = "VELVEVIO_DOTTEST_INSTALL_DIR";
    private const string _BUILTIN_CONFIG_CONST = "builtin://";
    /// <summary>
    /// Source of the console and the root progress used by most methods; Close disposes it and
    /// clears the reference.
    /// </summary>
    private PresentationLayer _uiController;
    /// <summary>
    /// The message channel to the Java process. Most methods dereference it without a null check,
    /// so it must be assigned before they run.
    /// </summary>
    private DottestJavaProcess _javaProcess;
    private ShowsettingsContentMessageListener _showsettingsListener;
    /// <summary>
    /// Switches left out of the echoed invocation when IsFdaOrOnSave is set; see
    /// ShowAndLogCommandline.
    /// </summary>
    private static readonly ICollection<string> HiddenCqaSwitches = new string[2]
    {
      "cqa",
      "settings"
    };
    /// <summary>
    /// Properties merged and returned by the Java process in InitializeLocalsettings; many later
    /// steps read from it, so it must be loaded first.
    /// </summary>
    private java.util.Properties _localSettings;
    /// <summary>
    /// Maps a rule provider id to the ids of the rules it supplies; license problem reporting reads
    /// it, and a null map yields no reported rules.
    /// </summary>
    private IDictionary<string, Set<string>> _providerToRulesMap;
    private LicenseManager _licenseManager;
    /// <summary>
    /// Together with _isCliRun, this caches the result of IsCliRunCheck so that the Java process is
    /// asked only once.
    /// </summary>
    private bool _isCliRunInitialized;
    private bool _isCliRun;
    /// <summary>
    /// Summary of the latest analyzer run, or null; ShowAnalysisSummary prints the metrics and rule
    /// counts only when it is set.
    /// </summary>
    private IEngineRunSummary _runSummary;
    private TimeCounter _licenseTimer = new TimeCounter();
    private Solutions.IRootSolutionsAnalyzer _analyzer;
    private bool _isOsgiInitialized;
    private bool _isEnvironmentInitialized;
    /// <summary>
    /// Built by GetRulesTestConfig on first use and then reused; license reporting and static
    /// coverage export read it.
    /// </summary>
    private IRulesTestConfig _toolRulesTestConfig;
    private ToolCommandLineInterface _commandLine;
    private ISolutionsContainer _container;
    private TestConfigRulesValidator _validator;
    /// <summary>
    /// Cloned-rule and mapped-rule tables from the last successful GetMappings call;
    /// HasRulemapChanged compares fresh tables against these.
    /// </summary>
    private IDictionary<string, string> _mappingClonedRules;
    private IDictionary<string, string> _mappingMappedRules;
    /// <summary>
    /// Static so that the unhandled-exception handler registered in the static constructor can
    /// reach it; it stays null until InitializeLog runs.
    /// </summary>
    private static ILog _log;

    /// <summary>
    /// Only checks that a process object has been assigned; it makes no check on the connection
    /// itself.
    /// </summary>
    public bool JavaServerConnected => this._javaProcess != null;

    /// <summary>
    /// The first read sends a runtime-mode request to the Java process and caches the answer, so
    /// later reads send no message. The first read therefore needs _javaProcess and can throw a
    /// CommunicationException.
    /// </summary>
    private bool IsCliRun
    {
      get
      {
        if (!this._isCliRunInitialized)
        {
          this._isCliRun = this.IsCliRunCheck();
          this._isCliRunInitialized = true;
        }
        return this._isCliRun;
      }
    }

    public bool IsFdaOrOnSave { get; set; }

    /// <summary>
    /// The name passed to the base matches the key used for every RegistrySwitchesManager lookup in
    /// this class.
    /// </summary>
    public DottestToolApp()
      : base("DotTest_Dtp")
    {
      this.DisableCommandlineLog = true;
    }

    /// <summary>
    /// Registers a process-wide handler for unhandled exceptions. Before InitializeLog has set
    /// _log, only a startup message goes to the console. Afterwards the exception is logged, or,
    /// when the thrown object is not an Exception, the object's text is logged. Either way the
    /// return code becomes UnhandledException and the process exits with that code.
    /// </summary>
    static DottestToolApp()
    {
      AppDomain.CurrentDomain.UnhandledException += (s, e) =>
      {
        if (DottestToolApp._log != null)
        {
          Exception exceptionObject = e.ExceptionObject as Exception;
          if (exceptionObject != null)
          {
            DottestToolApp._log.Error(Messages.EXCEPTION_OCCURED, exceptionObject);
          }
          else
          {
            DottestToolApp._log.Error(Messages.EXCEPTION_OCCURED);
            DottestToolApp._log.Error(e.ExceptionObject.ToString());
          }
        }
        else
          Console.WriteLine(Messages.EXCEPTION_OCCURED_DURING_STARTUP);
        DottestcliReturnCode.Instance.SetReturnCode(DottestcliReturnCodes.UnhandledException, null);
        Environment.Exit((int) DottestcliReturnCode.Instance.ReturnCode);
      };
    }

    /// <summary>
    /// Initialize, Run and Close must run in this order. Close is not in a finally block, so an
    /// exception thrown by Run goes to the static handler, which ends the process without calling
    /// Close.
    /// </summary>
    public static int Main(string[] args)
    {
      DottestToolApp dottestToolApp = new DottestToolApp();
      dottestToolApp.Initialize();
      int returnCode = dottestToolApp.Run(args);
      dottestToolApp.Close();
      return returnCode;
    }

    /// <summary>
    /// Each resource is released only if it was created, so Close can run at any stage of startup.
    /// The environment variables are removed last.
    /// </summary>
    public void Close()
    {
      if (this._analyzer != null)
        this._analyzer.Dispose();
      DottestToolApp._log?.Info("Closing application...");
      if (this._javaProcess != null)
        this._javaProcess.Dispose();
      if (this._uiController != null)
      {
        this._uiController.Dispose();
        this._uiController = null;
      }
      this.TearDownEnvironment();
    }

    /// <summary>
    /// Blocks until the Java process answers the context change or the timeout passes. The timeout
    /// comes from a registry switch and is 300 seconds by default. The reply is not inspected.
    /// </summary>
    public void FlushContext()
    {
      TimeSpan timeout = TimeSpan.FromSeconds(RegistrySwitchesManager.GetRegistrySwitch("DotTest_Dtp", "RefreshContextRequestTimeoutSec", true, 300));
      this._javaProcess.SendRequestWaitForResponse<ChangeContextMessage, ChangeContextMessage>(new ChangeContextMessage(), timeout);
    }

    /// <summary>
    /// ToString(3) prints major.minor.build of the assembly version and leaves out the revision.
    /// </summary>
    protected override void InitializeLog()
    {
      DottestToolApp._log = Velvevio.Dottest.Logging.Log.Get(typeof (DottestToolApp));
      DottestToolApp._log.Info("dotTEST ver. " + typeof (DottestToolApp).Assembly.GetName().Version.ToString(3));
      DottestToolApp._log.Info("Started: " + DateTime.Now.ToLongDateString());
    }

    /// <summary>
    /// Console.OutputEncoding changes only when GetConsoleEncoding returns an encoding; otherwise
    /// the platform default stays.
    /// </summary>
    protected override void InitializeConsole()
    {
      Encoding consoleEncoding = this.GetConsoleEncoding();
      if (consoleEncoding == null)
        return;
      Console.OutputEncoding = consoleEncoding;
      DottestToolApp._log.Debug("Running with Console.OutputEncoding: " + consoleEncoding.EncodingName);
    }

    /// <summary>
    /// Reads the encoding name from an environment variable. Encoding.GetEncoding accepts names
    /// such as "utf-8". An unknown name raises ArgumentException, which is logged, and null is
    /// returned so that the console keeps its encoding. GetConsoleEncoding and GetEnv are both
    /// virtual, so a subclass can supply the value.
    /// </summary>
    protected virtual Encoding GetConsoleEncoding()
    {
      string env = this.GetEnv("VELVEVIO_CONSOLE_ENCODING");
      if (!string.IsNullOrEmpty(env))
      {
        try
        {
          return Encoding.GetEncoding(env);
        }
        catch (ArgumentException ex)
        {
          ILog log = DottestToolApp._log;
          if (log != null)
            log.Error("Cannot set Console.OutputEncoding. The value " + env + " of VELVEVIO_CONSOLE_ENCODING is not valid", ex);
        }
      }
      return null;
    }

    protected virtual string GetEnv(string consoleEncodingEnvVarName)
    {
      return Environment.GetEnvironmentVariable(consoleEncodingEnvVarName);
    }

    /// <summary>
    /// Points two process-scope environment variables at the same engine directory under the
    /// install folder. Each variable is set in its own try block, so a failure on the first does
    /// not stop the second.
    /// </summary>
    private void InitializeEnvironment()
    {
      if (this._isEnvironmentInitialized)
        return;
      DottestToolApp._log.Info("Setting environment...");
      string engineDir = Path.Combine(DottestToolApp.GetDottestCliDir(), "bin\\dottest\\dotnet");
      try
      {
        Environment.SetEnvironmentVariable("VELVEVIO_DOTTEST_ENGINE_DIR", engineDir);
      }
      catch (Exception ex)
      {
        DottestToolApp._log.Error("Cannot set environment variable VELVEVIO_DOTTEST_ENGINE_DIR", ex);
      }
      try
      {
        Environment.SetEnvironmentVariable("VELVEVIO_DOTTEST_INSTALL_DIR", engineDir);
      }
      catch (Exception ex)
      {
        DottestToolApp._log.Error("Cannot set environment variable VELVEVIO_DOTTEST_INSTALL_DIR", ex);
      }
    }

    /// <summary>
    /// Setting a variable to null removes it from the process environment. The null-conditional log
    /// calls let this run even if logging never started.
    /// </summary>
    private void TearDownEnvironment()
    {
      DottestToolApp._log?.Info("Tearing down environment...");
      try
      {
        Environment.SetEnvironmentVariable("VELVEVIO_DOTTEST_ENGINE_DIR", null);
      }
      catch (Exception ex)
      {
        DottestToolApp._log?.Error("Cannot remove environment variable VELVEVIO_DOTTEST_ENGINE_DIR", ex);
      }
      try
      {
        Environment.SetEnvironmentVariable("VELVEVIO_DOTTEST_INSTALL_DIR", null);
      }
      catch (Exception ex)
      {
        DottestToolApp._log?.Error("Cannot remove environment variable VELVEVIO_DOTTEST_ENGINE_DIR", ex);
      }
    }

    /// <summary>
    /// The year printed is the current year at run time, not a fixed value.
    /// </summary>
    private static void PrintCopyright(ILeveledConsole console)
    {
      console.WriteLine("\r\n" + string.Format(Messages.NAME_AND_COPYRIGHTS, ToolVersionUtil.LongVersion, DateTime.Today.Year) + "\r\n", MessageSeverity.Low);
    }

    /// <summary>
    /// A separate mode that starts its own Java process, echoes the invocation, sends the password
    /// from the command line and prints the encrypted form. The response wait is one minute and
    /// uses one of the two progress ticks. Any exception is only logged, and the progress is always
    /// completed.
    /// </summary>
    private void EncodePass(ToolCommandLineInterface commandLine)
    {
      ILeveledConsole console = this._uiController.Console;
      IProgress rootProgress = this._uiController.RootProgress;
      rootProgress.BeginTask(2L);
      try
      {
        // Kept in a local for disposal and in the field because ShowAndLogCommandline reads the
        // field.
        DottestJavaProcess javaProcess = this._javaProcess = new DottestJavaProcess(commandLine);
        try
        {
          this._javaProcess.Initialize();
          this.ShowAndLogCommandline(commandLine, console);
          string encodePass = commandLine.EncodePass;
          if (!string.IsNullOrEmpty(encodePass))
          {
            EncodePassRequestMessage message = new EncodePassRequestMessage(encodePass);
            // A null response means no reply arrived within the minute; this is reported as an
            // inability to encrypt.
            EncodePassResponseMessage response = this._javaProcess.SendRequestWaitForResponse<EncodePassRequestMessage, EncodePassResponseMessage>(message, new TimeSpan(0, 1, 0), rootProgress.Sub(1L));
            if (response != null)
              console.WriteLine(Messages.ENCRYPTED_PASSWORD + " " + response.getPassword());
            else
              console.WriteLine(Messages.UNABLE_TO_ENCRYPT_PASS);
          }
          else
            console.WriteLine(Messages.SPECIFY_PASSWORD);
        }
        finally
        {
          javaProcess?.Dispose();
        }
      }
      catch (Exception ex)
      {
        DottestToolApp._log.Error("Exception was thrown during password encoding.", ex);
      }
      finally
      {
        rootProgress.Done();
      }
    }

    /// <summary>
    /// Sensitive settings are anonymized through the Java process before the invocation is printed.
    /// With IsFdaOrOnSave the "cqa" and "settings" switches are left out of the output.
    /// </summary>
    private void ShowAndLogCommandline(ToolCommandLineInterface commandLine, ILeveledConsole console)
    {
      ToolCommandLineInterface anonymizedCommandLine = new CommandLineAnonymizer(this._javaProcess).AnonymizeSensitiveSettings(commandLine);
      ParagraphsBuilder builder = new ParagraphsBuilder();
      anonymizedCommandLine.GetValues().AppendCurrentInvocation(builder, this.IsFdaOrOnSave ? DottestToolApp.HiddenCqaSwitches : null);
      console.Write(builder.ToString());
      console.WriteLine(string.Empty);
    }

    /// <summary>
    /// Forwards each cached setup problem to the Java process. The cache is cleared in finally, so
    /// an exception partway through drops the remaining problems instead of reporting them on a
    /// later call.
    /// </summary>
    private void ReportSetupProblemsFromCache()
    {
      if (!SetupProblemsCache.Instance.HasItems)
        return;
      SetupProblemReporter problemReporter = new SetupProblemReporter(this._javaProcess);
      try
      {
        foreach (SetupProblemData setupProblem in SetupProblemsCache.Instance.GetSetupProblems())
          problemReporter.ReportGenericProblem(setupProblem.ProblemType, setupProblem.ProblemMessage, setupProblem.ProblemSeverity, setupProblem.ProblemErrors.ToArray<string>());
      }
      catch (Exception ex)
      {
        DottestToolApp._log.Error("Error on reporting setup problems: ", ex);
      }
      finally
      {
        SetupProblemsCache.Instance.ClearItems();
      }
    }

    private void ReportTelemetryData()
    {
      // The events are taken and removed in one call, so every recorded event is sent at most
      // once; nothing is sent when the cache is empty.
      IEnumerable<IDottestTelemetryEvent> events = TelemetryCache.Instance.GetAndClearEvents();
      if (!events.Any<IDottestTelemetryEvent>())
        return;
      TelemetryReporter telemetryReporter = new TelemetryReporter(this._javaProcess);
      foreach (IDottestTelemetryEvent dottestTelemetryEvent in events)
        telemetryReporter.ReportEvent(dottestTelemetryEvent);
    }

    /// <summary>
    /// Reads a comma-separated list of variable names from local settings and removes each one from
    /// the process environment. For example, "A, B,,C" removes A, B and C, and the empty entry is
    /// skipped.
    /// </summary>
    private void CleanEnvironment()
    {
      string property = this._localSettings.getProperty("dottest.clear.environment", string.Empty);
      if (string.IsNullOrWhiteSpace(property))
        return;
      foreach (string entry in property.Split(','))
      {
        string variable = entry.Trim();
        if (!string.IsNullOrEmpty(variable))
        {
          DottestToolApp._log.Info("Removing " + variable + " from environment");
          Environment.SetEnvironmentVariable(variable, null);
        }
      }
    }

    /// <summary>
    /// Prints counters from the report response. Test-case lines appear only when tests ran.
    /// Coverage is printed only when there are coverable lines, which keeps the percentage from
    /// dividing by zero. For example, 45 covered of 60 coverable prints 75 percent through
    /// UMath.roundedPercent.
    /// </summary>
    private void ShowAnalysisSummary(
      ILeveledConsole console,
      GenerateReportResponseMessage response)
    {
      console.WriteLine(Messages.SUMMARY_FILES_IN_SCOPE + response.getFilesInScope().ToString());
      if (this._runSummary != null)
      {
        console.WriteLine(Messages.SUMMARY_METRICS_ENABLED + this._runSummary.MetricsEnabled.ToString());
        bool result;
        // A value that is not "true" or "false" makes TryParse fail and leave result false, so the
        // rule count stays hidden; the non-short-circuit & still evaluates both sides.
        if (bool.TryParse(this._localSettings.getProperty("dottest.showrulescount", bool.FalseString), out result) & result)
          console.WriteLine(Messages.SUMMARY_RULES_ENABLED + this._runSummary.StandardsRulesEnabled.ToString());
      }
      console.WriteLine(Messages.SUMMARY_SA_VIOLATIONS + response.getReportedStaticAnalysisViolations().ToString());
      console.WriteLine(Messages.SUMMARY_SUPPRESSED_VIOLATIONS + response.getSuppressedViolationsCount().ToString());
      int testCasesCount = response.getTestCasesCount();
      if (testCasesCount > 0)
      {
        console.WriteLine(Messages.SUMMARY_EXECUTED_TESTCASES + testCasesCount.ToString());
        console.WriteLine("   " + Messages.SUMMARY_TESTCASES_PASSED + " " + response.getPassedTestCasesCount().ToString());
        console.WriteLine("   " + Messages.SUMMARY_TESTCASES_FAILED + " " + response.getFailedTestCasesCount().ToString());
        console.WriteLine("   " + Messages.SUMMARY_TESTCASES_INCOMPLETE + " " + response.getIncompleteTestCasesCount().ToString());
      }
      int coveredLines = response.getCoveredLines();
      int coverableLines = response.getCoverableLines();
      if (coverableLines <= 0)
        return;
      int roundedPercent = UMath.roundedPercent(coveredLines, coverableLines);
      console.WriteLine(string.Format(Messages.SUMMARY_COVERAGE, coveredLines, coverableLines, roundedPercent));
    }

    /// <summary>
    /// Maps the verbosity property to a severity after trimming and lower-casing it. A missing or
    /// unknown value gives Normal, and " HIGH " gives High. The same level goes to both the Java
    /// process and the local console, so both filter messages alike.
    /// </summary>
    private void ToggleConsoleSeverity(ILeveledConsole console)
    {
      MessageSeverity messageSeverity = MessageSeverity.Normal;
      string verbosityLevel = this._localSettings.getProperty("console.verbosity.level");
      if (!string.IsNullOrEmpty(verbosityLevel))
      {
        switch (verbosityLevel.ToLowerInvariant().Trim())
        {
          case "low":
            messageSeverity = MessageSeverity.Low;
            break;
          case "normal":
            messageSeverity = MessageSeverity.Normal;
            break;
          case "high":
            messageSeverity = MessageSeverity.High;
            break;
          default:
            messageSeverity = MessageSeverity.Normal;
            break;
        }
      }
      this._javaProcess.Verbosity = messageSeverity;
      console.Verbosity = messageSeverity;
    }

    /// <summary>
    /// A null response, meaning a timeout or no reply, is only logged, and the run continues. The
    /// timeout is resolved per message type from the local settings.
    /// </summary>
    private void InitializeReports(IProgress progress)
    {
      progress.BeginTask(1L);
      try
      {
        InitializeReportsRequestMessage message = new InitializeReportsRequestMessage();
        if (this._javaProcess.SendRequestWaitForResponse<InitializeReportsRequestMessage, InitializeReportsResponseMessage>(message, CommunicationTimeoutsResolver.ResolveTimeout(message, this._localSettings), progress.Sub(1L)) != null)
          return;
        DottestToolApp._log.Error("Failed to initialize java part.");
      }
      finally
      {
        progress.Done();
      }
    }

    /// <summary>
    /// One console listener handles three message types, so console and progress output produced on
    /// the Java side appears on the local console. The showsettings listener is kept in a field for
    /// later access.
    /// </summary>
    private void InitializeJavaEventListeners(ILeveledConsole console)
    {
      DottestToolApp._log.Info("Initializing communicator console");
      CommunicatorConsoleMessageListener messageListener = new CommunicatorConsoleMessageListener(console);
      this._javaProcess.Server.addMessageReceivedEventListener(typeof (ConsoleWriteMessage), messageListener);
      this._javaProcess.Server.addMessageReceivedEventListener(typeof (ConsoleWriteLnMessage), messageListener);
      this._javaProcess.Server.addMessageReceivedEventListener(typeof (ProgressMessageMessage), messageListener);
      this._showsettingsListener = new ShowsettingsContentMessageListener();
      this._javaProcess.Server.addMessageReceivedEventListener(typeof (ShowsettingsContentMessage), this._showsettingsListener);
    }

    /// <summary>
    /// Brackets the whole batch with started and stopped notifications; the stopped message is sent
    /// in finally, even if a configuration throws. A configuration for which
    /// ConfigurationProblemChecker reports problems is skipped, and each configuration gets one
    /// progress tick.
    /// </summary>
    private void RunTestConfigurations(
      IList<TestConfigurationMessagePart> testConfigurations,
      IEnumerable<IRule> additionalRules,
      IEnumerable<IRule> teamRules,
      ToolCommandLineInterface commandLine,
      ILeveledConsole console,
      IProgress progress)
    {
      progress.BeginTask(testConfigurations.Count);
      try
      {
        this._javaProcess.SendRequestAsync<AnalysisStartedMessage>(new AnalysisStartedMessage());
        foreach (TestConfigurationMessagePart testConfiguration in testConfigurations)
        {
          if (!ConfigurationProblemChecker.CheckForProblems(testConfiguration, this._javaProcess, console))
            this.RunTestConfiguration(testConfiguration, additionalRules, teamRules, commandLine, console, progress.Sub(1L));
        }
      }
      finally
      {
        this._javaProcess.SendRequestAsync<AnalysisStopedMessage>(new AnalysisStopedMessage());
        progress.Done();
      }
    }

    /// <summary>
    /// Splits its 1000 ticks so that 990 go to the analysis step. A SchemaId other than Solution,
    /// Project or WebSite matches no case, so only the rules config and the license checks run.
    /// </summary>
    private void RunTestConfiguration(
      TestConfigurationMessagePart testConfiguration,
      IEnumerable<IRule> additionalRules,
      IEnumerable<IRule> teamRules,
      ToolCommandLineInterface commandLine,
      ILeveledConsole console,
      IProgress progress)
    {
      progress.BeginTask(1000L);
      try
      {
        this._toolRulesTestConfig = this.GetRulesTestConfig(testConfiguration, additionalRules, teamRules);
        this.CheckAndReportLicenseSetupProblems(console);
        switch (commandLine.SchemaId)
        {
          case "Solution":
            this.AnalyzeSolutions(commandLine, this._toolRulesTestConfig, console, progress.Sub(990L));
            break;
          case "Project":
            this.AnalyzeProjects(commandLine, this._toolRulesTestConfig, console, progress.Sub(990L));
            break;
          case "WebSite":
            this.AnalyzeWebSites(commandLine, this._toolRulesTestConfig, console, progress.Sub(990L));
            break;
        }
      }
      finally
      {
        progress.Done();
      }
    }

    /// <summary>
    /// Without a coding-standards license, enabled rules from the static-analysis providers are
    /// reported. The flow-analysis check is skipped in CQA mode or when that feature is licensed.
    /// It reads the _commandLine field, not a parameter, so that field must already be set.
    /// </summary>
    private void CheckAndReportLicenseSetupProblems(ILeveledConsole console)
    {
      if (!this._licenseManager.IsCodingStandardsLicensed)
        this.ReportLicenseFeatureWithRulesSetupProblem(this._providerToRulesMap, console, "Static Analysis", "MSCodeAnalysis", "Roslyn.BuiltIn", "New.BuiltIn", "Old.BuiltIn", "Wizard.BuiltIn", "Team", "User.Primary", "Roslyn.Analyzers");
      if (this._commandLine.Cqa || this._licenseManager.IsFlowAnalysisLicensed)
        return;
      this.ReportLicenseFeatureWithRulesSetupProblem(this._providerToRulesMap, console, "Flow Analysis", "FlowAnalysis.User", "FlowAnalysis.BuiltIn");
    }

    /// <summary>
    /// Collects the enabled rules of the given providers into a comma-separated list and reports
    /// one warning that names the feature. If no such rule is enabled, nothing is reported.
    /// </summary>
    private void ReportLicenseFeatureWithRulesSetupProblem(
      IDictionary<string, Set<string>> providerToRulesMap,
      ILeveledConsole console,
      string feature,
      params string[] ruleProvidersIds)
    {
      Set<string> forProviderId = this.GetRulesByProviderId(providerToRulesMap, ruleProvidersIds);
      SetupProblemReporter problemReporter = new SetupProblemReporter(this._javaProcess.Server);
      string str = string.Join(", ", forProviderId.ToArray<string>());
      if (string.IsNullOrEmpty(str))
        return;
      problemReporter.ReportGenericProblemWarn("LPT", string.Format(Messages.NO_LICENSE_FOR_FEATURE_WITH_RULES, feature), new[] { str });
    }

    /// <summary>
    /// Forms the union of the enabled rules across the given providers. A null map gives an empty
    /// set, and missing or null provider entries are skipped. For example, with {A:{r1,r2}} and
    /// only r2 enabled, the result is {r2}. It needs _toolRulesTestConfig to be set.
    /// </summary>
    private Set<string> GetRulesByProviderId(
      IDictionary<string, Set<string>> providerToRulesMap,
      params string[] providerIds)
    {
      Set<string> rulesByProviderId = new Set<string>();
      if (providerToRulesMap == null)
        return rulesByProviderId;
      foreach (string providerId in providerIds)
      {
        if (providerToRulesMap.ContainsKey(providerId) && providerToRulesMap[providerId] != null)
        {
          foreach (string str in providerToRulesMap[providerId])
          {
            if (this._toolRulesTestConfig.IsRuleEnabledWithoutMappings(str))
              rulesByProviderId.Add(str);
          }
        }
      }
      return rulesByProviderId;
    }

    /// <summary>
    /// Returns the cached instance on every call after the first. Otherwise it builds the rules
    /// config from the configuration and the extra rules, and wraps it with cloned and mapped rule
    /// tables when the Java side reports an active mapping. If the mapping request fails, the
    /// unmapped config is used and an error is logged.
    /// </summary>
    private IRulesTestConfig GetRulesTestConfig(
      TestConfigurationMessagePart testConfiguration,
      IEnumerable<IRule> additionalRules,
      IEnumerable<IRule> teamRules)
    {
      if (this._toolRulesTestConfig != null)
        return this._toolRulesTestConfig;
      ToolRulesTestConfig toolRulesTestConfig = new ToolRulesTestConfig(testConfiguration, additionalRules, teamRules);
      IRulesTestConfig testConfig = toolRulesTestConfig;
      MappingResponseMessage mappings = this.GetMappings();
      if (mappings != null && mappings.isCompletedSuccessfully())
      {
        if (mappings.isMappingActive())
          testConfig = new MappedToolRulesTestConfig(toolRulesTestConfig, this.ToDictionary(mappings.getClonedRules()), this.ToDictionary(mappings.getMappedRules()));
      }
      else
        DottestToolApp._log.Error("Cannot get mapped rules from java process! See java.osgi.log for more details.");
      return testConfig;
    }

    /// <summary>
    /// Converts a Java list of StringPair into a dictionary. Null elements and null keys are
    /// skipped, and a repeated key keeps its first value, so [(a,1),(a,2)] gives {a:1}. Values may
    /// be null.
    /// </summary>
    internal IDictionary<string, string> ToDictionary(java.util.List list)
    {
      Dictionary<string, string> dictionary = new Dictionary<string, string>();
      java.util.Iterator iterator = list.iterator();
      while (iterator.hasNext())
      {
        StringPair stringPair = (StringPair) iterator.next();
        if (stringPair != null)
        {
          string key = stringPair.getKey();
          if (key == null)
          {
            DottestToolApp._log.Error("Invalid rule mapping key: null. Skipping mapping entry.");
          }
          else
          {
            if (!dictionary.ContainsKey(key))
            {
              dictionary.Add(key, stringPair.getValue());
            }
          }
        }
      }
      return dictionary;
    }

    /// <summary>
    /// Each element is cast to string, so a non-string element throws InvalidCastException.
    /// </summary>
    internal IList<string> ToList(java.util.List list)
    {
      List<string> strings = new List<string>();
      java.util.Iterator iterator = list.iterator();
      while (iterator.hasNext())
        strings.Add((string) iterator.next());
      return strings;
    }

    /// <summary>
    /// Waits up to two minutes. The cached mapping tables are replaced only on a successful
    /// response, so a failed call leaves the previous tables. The raw response is returned so
    /// callers can check success themselves.
    /// </summary>
    private MappingResponseMessage GetMappings()
    {
      MappingResponseMessage responseMessage = this._javaProcess.SendRequestWaitForResponse<MappingRequestMessage, MappingResponseMessage>(new MappingRequestMessage(), new TimeSpan(0, 2, 0));
      if (responseMessage != null && responseMessage.isCompletedSuccessfully())
      {
        this._mappingClonedRules = this.ToDictionary(responseMessage.getClonedRules());
        this._mappingMappedRules = this.ToDictionary(responseMessage.getMappedRules());
      }
      return responseMessage;
    }

    /// <summary>
    /// Local settings are loaded first, which needs _commandLine, and the returned properties are
    /// not kept here. The machine id is returned in the form "id (env)".
    /// </summary>
    private string GetMachineId(ILeveledConsole console, IProgress progress)
    {
      progress.BeginTask(2L);
      this.InitializeLocalsettings(this._commandLine, console, progress.Sub(1L));
      try
      {
        TimeSpan timeout = TimeSpan.FromSeconds(RegistrySwitchesManager.GetRegistrySwitch("DotTest_Dtp", "RefreshRulesRequestTimeoutSec", true, 300));
        MachineIdResponseMessage responseMessage = this._javaProcess.SendRequestWaitForResponse<MachineIdRequestMessage, MachineIdResponseMessage>(new MachineIdRequestMessage(), timeout, progress.Sub(1L));
        return responseMessage.getMachineId() + " (" + responseMessage.getEnv() + ")";
      }
      finally
      {
        progress.Done();
      }
    }

    /// <summary>
    /// Asks the Java process to refresh rule providers. User rules merge the secondary list first
    /// and the primary list second, and ProcessRules lets later entries win, so a primary rule
    /// replaces a secondary rule with the same id. A null response reports a setup warning and
    /// returns two empty rule sets.
    /// </summary>
    private DottestToolApp.RuleSets RefreshRulesProviders(
      ILeveledConsole console,
      IProgress progress)
    {
      progress.BeginTask(Messages.SETUP_REFRESHING_RULES, 2L);
      try
      {
        TimeSpan timeout = TimeSpan.FromSeconds(RegistrySwitchesManager.GetRegistrySwitch("DotTest_Dtp", "RefreshRulesRequestTimeoutSec", true, 300));
        RefreshRulesResponseMessage responseMessage = this._javaProcess.SendRequestWaitForResponse<RefreshRulesRequestMessage, RefreshRulesResponseMessage>(new RefreshRulesRequestMessage(), timeout, progress.Sub(1L));
        if (responseMessage != null)
        {
          IEnumerable<UserRuleDescription> userSecondaryRules = responseMessage.getUserSecondaryRules().toArray().Cast<UserRuleDescription>();
          IEnumerable<UserRuleDescription> userPrimaryRules = responseMessage.getUserPrimaryRules().toArray().Cast<UserRuleDescription>();
          IEnumerable<TeamRuleDescription> teamRuleDescriptions = responseMessage.getTeamRules().toArray().Cast<TeamRuleDescription>();
          IEnumerable<IRule> userRules = this.ProcessRules<UserRuleDescription>(userSecondaryRules, userPrimaryRules);
          IEnumerable<IRule> teamRules = this.ProcessRules<TeamRuleDescription>(teamRuleDescriptions);
          return new DottestToolApp.RuleSets(userRules, teamRules);
        }
        new SetupProblemReporter(this._javaProcess).ReportGenericProblemWarn(GenericProblemMessage.TestingUnitInitializationProblemType, Messages.DTP_NOT_REFRESHED, null);
        return new DottestToolApp.RuleSets(new List<IRule>(), new List<IRule>());
      }
      finally
      {
        progress.Done();
      }
    }

    private string GetDefaultUserRulesDirLocation()
    {
      string userRulesDir = string.Empty;
      try
      {
        userRulesDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        if (!string.IsNullOrEmpty(userRulesDir))
          userRulesDir = Path.Combine(userRulesDir, "Velvevio\\dotTEST\\rules");
      }
      catch (PlatformNotSupportedException ex)
      {
        DottestToolApp._log.Warn("dotTEST is running on VM, we cannot determine \"My Documents\" location");
      }
      finally
      {
        if (string.IsNullOrEmpty(userRulesDir))
          userRulesDir = Path.Combine(DottestToolApp.GetDottestCliDir(), "rules\\user");
      }
      return userRulesDir;
    }

    /// <summary>
    /// Builds the local-settings request and sends it to the Java process. The request lists
    /// settings files in this order: the install etc folder, the install root, the user profile,
    /// the working directory, then files named on the command line. It also carries properties from
    /// the command line and derived settings. The merged properties come back as bytes, are loaded,
    /// and are copied into the settings context. After that, MSBuild registration, the log level,
    /// scope include and exclude values, and the build-output path are adjusted.
    /// </summary>
    private java.util.Properties InitializeLocalsettings(
      ToolCommandLineInterface commandLine,
      ILeveledConsole console,
      IProgress progress)
    {
      progress.BeginTask(Messages.SETUP_SETTINGS, 2L);
      try
      {
        // Validation rules are sent before the request itself is built.
        this.sendLocalsettingsValidationRules();
        IToolCommandLineInterface commandLineInterface = ToolCommandLineInterfaceWrapper.Create(commandLine);
        LocalSettingsRequestMessage message = new LocalSettingsRequestMessage();
        string etcDir = Path.Combine(DottestToolApp.GetDottestCliDir(), "etc");
        string defaultPropertiesFile = Path.Combine(etcDir, "dottestcli.properties");
        if (File.Exists(defaultPropertiesFile))
        {
          if (!message.getLocalSettingsFiles().add(defaultPropertiesFile))
            DottestToolApp._log.Error("Unable to add dottestcli.properties to settings list. Some properties may not be applied.");
        }
        else
          DottestToolApp._log.Warn("Default properties file is missing: " + defaultPropertiesFile);
        string installPropertiesFile = Path.Combine(DottestToolApp.GetDottestCliDir(), "dottestcli.properties");
        if (File.Exists(installPropertiesFile))
        {
          if (!message.getLocalSettingsFiles().add(installPropertiesFile))
            DottestToolApp._log.Error("Unable to add users's dottestcli.properties to settings list. Some properties may not be applied.");
        }
        else
          DottestToolApp._log.Warn("Default properties file is missing: " + installPropertiesFile);
        // The user profile and working directory lookups each sit in their own try block, so a
        // failure there only skips that file.
        try
        {
          string userPropertiesFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "dottestcli.properties");
          if (File.Exists(userPropertiesFile) && !message.getLocalSettingsFiles().add(userPropertiesFile))
            DottestToolApp._log.Error("Unable to add users's " + userPropertiesFile + " to settings list. Some properties may not be applied.");
        }
        catch (Exception ex)
        {
          DottestToolApp._log.Error("Unable to access user profile directory.", ex);
        }
        try
        {
          string workingDirPropertiesFile = Path.Combine(Directory.GetCurrentDirectory(), "dottestcli.properties");
          if (File.Exists(workingDirPropertiesFile) && !message.getLocalSettingsFiles().add(workingDirPropertiesFile))
            DottestToolApp._log.Error("Unable to add properties from current process working directory (" + workingDirPropertiesFile + ") to settings list. Some properties may not be applied.");
        }
        catch (Exception ex)
        {
          DottestToolApp._log.Error("Unable to access working directory.", ex);
        }
        message.getCommandLineSettings().add(new StringPair("dottest.default.rule.dir.user", this.GetDefaultUserRulesDirLocation()));
        foreach (string commandLineSetting in commandLineInterface.Settings)
        {
          // A missing settings file named on the command line becomes a setup warning instead of
          // stopping the run.
          if (File.Exists(commandLineSetting))
            message.getLocalSettingsFiles().add(commandLineSetting);
          else
            new SetupProblemReporter(this._javaProcess).ReportGenericProblemWarn(GenericProblemMessage.TestingUnitInitializationProblemType, string.Format(Messages.LOCALSETTINGS_FILE_NOT_EXIST, commandLineSetting), null);
        }
        foreach (string property in commandLineInterface.Properties)
        {
          // Splitting with a limit of 2 keeps any further '=' in the value, so "a=b=c" gives key
          // "a" and value "b=c". An entry without '=' is dropped.
          string[] strArray = property.Split(new char[1]
          {
            '='
          }, 2);
          if (strArray.Length == 2)
            message.getCommandLineProperties().add(new StringPair(strArray[0], strArray[1]));
        }
        if (commandLineInterface.Report != null)
          message.getCommandLineSettings().add(new StringPair("report.location", commandLineInterface.Report));
        message.getCommandLineSettings().add(new StringPair("dottest.run.folder", Environment.CurrentDirectory));
        if (commandLineInterface.VisualStudioVersion != null)
          message.getCommandLineSettings().add(new StringPair("dottest.visualstudio.version", commandLine.VisualStudioVersion));
        if (commandLineInterface.Publish)
          message.getCommandLineSettings().add(new StringPair("report.dtp.publish", "true"));
        if (commandLineInterface.ShowSettings)
          message.getCommandLineSettings().add(new StringPair("dottest.showsettings", "true"));
        if (commandLineInterface.SchemaId == "Coverage")
          message.getCommandLineSettings().add(new StringPair("runtime.mode", "coverage"));
        DottestToolApp.ComputeRulesProviders(message);
        DateTime now = DateTime.Now;
        for (int index = 0; index < message.getLocalSettingsFiles().size(); ++index)
          DottestToolApp._log.Info("Using local-settings file: " + message.getLocalSettingsFiles().get(index)?.ToString());
        // The timeout comes from a registry switch and is 300 seconds by default.
        LocalSettingsResponseMessage response = this._javaProcess.SendRequestWaitForResponse<LocalSettingsRequestMessage, LocalSettingsResponseMessage>(message, TimeSpan.FromSeconds(RegistrySwitchesManager.GetRegistrySwitch("DotTest_Dtp", "LocalSettingsRequestTimeoutSec", true, 300)), progress.Sub(1L));
        java.util.Properties properties = new java.util.Properties();
        if (response != null)
        {
          DottestToolApp._log.Info("Received local settings response within: " + (DateTime.Now - now).ToString());
          byte[] localSettings = response.getLocalSettings();
          // Null bytes are only logged; the run continues with empty properties.
          if (localSettings != null)
          {
            using (java.io.ByteArrayInputStream inputStream = new java.io.ByteArrayInputStream(localSettings))
            {
              properties.load(inputStream);
              DottestToolApp.LoadPropertiesToDotTestSettingsContext(properties);
            }
          }
          else
            DottestToolApp._log.Error("Failed to obtain local settings from Java. Cannot load local settings.");
        }
        else
        {
          // With no response at all, the run cannot go on, so a CommunicationException is thrown.
          DottestToolApp._log.Error("Failed to receive processed settings. Shutting down dotTEST.");
          throw new CommunicationException("No response for critical communication.");
        }
        this.RegisterMSBuild(properties);
        // Switches the log filter to Debug when technical support is enabled and the filter
        // level's numeric value is above zero.
        if (properties.getProperty("techsupport.enabled", "false").Equals("true", StringComparison.OrdinalIgnoreCase) && (int) VelvevioTestLogLevelFilter.Instance.Level > 0)
        {
          DottestToolApp._log.Info(string.Format("Elevating logging level to: {0} due to enabled technical support package creation.", LogLevel.Debug));
          VelvevioTestLogLevelFilter.Instance.ChangeLogLevel(LogLevel.Debug);
        }
        // A MachineId run skips the scope and build-output settings.
        if (commandLineInterface.SchemaId != "MachineId")
        {
          // Command-line includes are joined with ';' and put before any includes from settings.
          // For example, includes a and b with an existing value c give "a;b;c". With no existing
          // value, the result ends with a trailing ';'. The value is written both to the
          // properties and to the settings context.
          if (commandLineInterface.Includes != null && commandLineInterface.Includes.Count > 0)
          {
            StringBuilder includes = new StringBuilder();
            foreach (string include in commandLineInterface.Includes)
            {
              includes.Append(include);
              includes.Append(';');
            }
            string store = properties.getProperty("scope.resource.include");
            if (!string.IsNullOrEmpty(store))
              store = includes.ToString() + store;
            else
              store = includes.ToString();
            properties.setProperty("scope.resource.include", store);
            DotTestSettingsContext.Context.AddSetting("scope.resource.include", store, true);
          }
          // Excludes are combined the same way as the includes above.
          if (commandLineInterface.Excludes != null && commandLineInterface.Excludes.Count > 0)
          {
            StringBuilder excludes = new StringBuilder();
            foreach (string exclude in commandLineInterface.Excludes)
            {
              excludes.Append(exclude);
              excludes.Append(';');
            }
            string store = properties.getProperty("scope.resource.exclude");
            if (!string.IsNullOrEmpty(store))
              store = excludes.ToString() + store;
            else
              store = excludes.ToString();
            DottestToolApp._log.Debug("Setting property scope.resource.exclude " + store);
            properties.setProperty("scope.resource.exclude", store);
            DotTestSettingsContext.Context.AddSetting("scope.resource.exclude", store, true);
          }
          DottestToolApp.UpdateBuildOutputSettings(commandLine, properties);
        }
        return properties;
      }
      finally
      {
        progress.Done();
      }
    }

    /// <summary>
    /// Clears the shared settings context but first saves the "dottest.commandline.fail" entry and
    /// puts it back. It then adds every loaded property, passing false instead of the true used for
    /// the saved entry.
    /// </summary>
    private static void LoadPropertiesToDotTestSettingsContext(java.util.Properties properties)
    {
      string setting = DotTestSettingsContext.Context["dottest.commandline.fail"];
      DotTestSettingsContext.Context.Clear();
      DotTestSettingsContext.Context.AddSetting("dottest.commandline.fail", setting, true);
      java.util.Enumeration enumeration = properties.keys();
      while (enumeration.hasMoreElements())
      {
        string key = (string) enumeration.nextElement();
        DotTestSettingsContext.Context.AddSetting(key, properties.getProperty(key), false);
      }
    }

    /// <summary>
    /// Registers MSBuild assemblies using the Visual Studio version, the registration directory and
    /// any custom devenv paths from settings. Afterwards it reads the registration directory back
    /// from the settings context; if it is set, it forwards it to the Java process and stores it in
    /// the local properties.
    /// </summary>
    private void RegisterMSBuild(java.util.Properties properties)
    {
      string visualStudioVersion = properties.getProperty("dottest.visualstudio.version");
      string msbuildRegDir = properties.getProperty("dottest.msbuild.regdir");
      IDictionary<string, string> customDevenvPaths = this.GetCustomDevenvPaths(properties);
      DottestToolApp._log.Debug("Registering MSBuildLocator ...");
      RegisterMSBuildAssemblies.RegisterMSBuild(visualStudioVersion, msbuildRegDir, customDevenvPaths);
      DottestToolApp._log.Debug("MSBuildLocator registered.");
      string setting = DotTestSettingsContext.Context["dottest.msbuild.regdir"];
      if (string.IsNullOrEmpty(setting))
        return;
      this._javaProcess.SendRequestAsync<AddPropertyMessage>(new AddPropertyMessage("dottest.msbuild.regdir", setting, true));
      properties.setProperty("dottest.msbuild.regdir", setting);
    }

    /// <summary>
    /// Only keys with a non-empty value are added. Each is keyed by the digits in its key name, so
    /// "dottest.devenv.2019.path" becomes "2019".
    /// </summary>
    private IDictionary<string, string> GetCustomDevenvPaths(java.util.Properties properties)
    {
      string ExtractVsVersion(string key) => new string(key.Where<char>(new Func<char, bool>(char.IsDigit)).ToArray<char>());

      Dictionary<string, string> customDevenvPaths = new Dictionary<string, string>();
      void AddDevenvPathIfPresent(string key)
      {
        string property = properties.getProperty(key);
        if (string.IsNullOrEmpty(property))
          return;
        customDevenvPaths.Add(ExtractVsVersion(key), property);
      }
      AddDevenvPathIfPresent("dottest.devenv.2017.path");
      AddDevenvPathIfPresent("dottest.devenv.2019.path");
      AddDevenvPathIfPresent("dottest.devenv.2022.path");
      return customDevenvPaths;
    }

    /// <summary>
    /// A parsing error is logged, and the message is still sent with whatever rules were added
    /// before the error.
    /// </summary>
    private void sendLocalsettingsValidationRules()
    {
      LocalSettingsValidatorMessage message = new LocalSettingsValidatorMessage();
      message.setProperties(new java.util.HashMap());
      try
      {
        this.ParseSettingsDefinitionFile(message);
      }
      catch (Exception ex)
      {
        DottestToolApp._log.Error("Error during parsing settings definition file.", ex);
      }
      this._javaProcess.SendRequestAsync<LocalSettingsValidatorMessage>(message);
    }

    /// <summary>
    /// Each line of the definition file must be exactly "key=value". Blank lines, '#' comments,
    /// lines without '=' and lines with more than one '=' (such as "a=b=c") are logged as invalid
    /// format and skipped.
    /// </summary>
    private void ParseSettingsDefinitionFile(LocalSettingsValidatorMessage message)
    {
      using (StreamReader streamReader = File.OpenText(Path.Combine(DottestToolApp.GetDottestCliDir(), "etc\\settings_def.properties")))
      {
        while (!streamReader.EndOfStream)
        {
          bool invalidFormat = false;
          string line = streamReader.ReadLine().Trim();
          if (!string.IsNullOrEmpty(line) && !line.StartsWith("#") && line.Contains("="))
          {
            string[] strArray = line.Split('=');
            if (strArray.Length == 2)
              message.AddRule(strArray[0], strArray[1]);
            else
              invalidFormat = true;
          }
          else
            invalidFormat = true;
          if (invalidFormat)
            DottestToolApp._log.Warn("Setting invalid format: " + line);
        }
      }
    }

    /// <summary>
    /// Converts rule descriptions into rule objects keyed by id, so a later description with the
    /// same id replaces an earlier one. Types are compared exactly, so only TeamRuleDescription and
    /// UserRuleDescription themselves are converted; any other type is logged and skipped.
    /// </summary>
    private IEnumerable<IRule> ProcessRules<T>(params IEnumerable<T>[] ruleSets) where T : AbstractRuleDescription
    {
      IDictionary<string, IRule> sourceMap = new Dictionary<string, IRule>();
      foreach (IEnumerable<T> ruleSet in ruleSets)
      {
        foreach (T rule in ruleSet)
        {
          if (typeof (TeamRuleDescription).Equals(rule.GetType()))
            sourceMap[rule.getId()] = new TeamRuleWizardRule(rule.getId(), rule.getPath(), rule.getKind());
          else if (typeof (UserRuleDescription).Equals(rule.GetType()))
            sourceMap[rule.getId()] = new UserRuleWizardRule(rule.getId(), rule.getPath(), rule.getKind());
          else
            DottestToolApp._log.Error("Unknown rule: " + rule.getId() + " of type: " + rule.GetType()?.ToString() + ". It will be skipped during analysis.");
        }
      }
      return sourceMap.Values;
    }

    /// <summary>
    /// A non-blank configured path is kept; the second check treats a whitespace-only value as
    /// unset. Otherwise the path is dottestcli_build.log inside the report folder, or, without a
    /// report folder, a file from Path.GetTempFileName, which creates an empty temporary file.
    /// </summary>
    private static void UpdateBuildOutputSettings(
      ToolCommandLineInterface commandLine,
      java.util.Properties properties)
    {
      string outputFullPath = properties.getProperty("dottest.build.output_full_path");
      if (!string.IsNullOrEmpty(outputFullPath) && !string.IsNullOrEmpty(outputFullPath.Trim()))
        return;
      string buildLogPath = string.IsNullOrEmpty(commandLine.Report) ? Path.GetTempFileName() : Path.Combine(commandLine.Report, "dottestcli_build.log");
      properties.setProperty("dottest.build.output_full_path", buildLogPath);
    }

    /// <summary>
    /// Each setting from RuleProvidersSettingsUtil, read from the install directory, is appended to
    /// the request as a command-line setting.
    /// </summary>
    private static void ComputeRulesProviders(LocalSettingsRequestMessage request)
    {
      java.util.List commandLineSettings = request.getCommandLineSettings();
      foreach (RuleProvidersSettingsUtil.KeyValue setting in new RuleProvidersSettingsUtil(DottestToolApp.GetDottestCliDir()).GetSettings())
        commandLineSettings.add(new StringPair(setting.Key, setting.Value));
    }

    /// <summary>
    /// The folder of the executing assembly; every install-relative path in this class is built
    /// from it.
    /// </summary>
    public static string GetDottestCliDir()
    {
      return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
    }

    public static string GetRoslynCheckerDir()
    {
      return Path.Combine(DottestToolApp.GetDottestCliDir(), "bin\\dottest\\dotnet");
    }

    /// <summary>
    /// Passes the resolved configuration from the wrapper and the raw one from the command line to
    /// the overload below.
    /// </summary>
    private IList<TestConfigurationMessagePart> InitializeTestConfiguration(
      ToolCommandLineInterface tcli,
      bool cqa,
      IProgress progress,
      ILeveledConsole console,
      out IDictionary<string, Set<string>> providerToRulesMap)
    {
      IToolCommandLineInterface commandLine = ToolCommandLineInterfaceWrapper.Create(tcli);
      return this.InitializeTestConfiguration(commandLine.Configurations, tcli.Configurations, cqa, progress, console, out providerToRulesMap);
    }

    private IList<TestConfigurationMessagePart> InitializeTestConfiguration(
      string resolvedConfiguration,
      string rawConfiguration,
      bool cqa,
      IProgress progress,
      ILeveledConsole console,
      out IDictionary<string, Set<string>> providerToRulesMap)
    {
      providerToRulesMap = null;
      progress.BeginTask(Messages.SETUP_CHECKING_TEST_CONFIG, 2L);
      try
      {
        DottestToolApp._log.Info("Initializing test configurations:");
        if (resolvedConfiguration == string.Empty)
        {
          console.WriteLine(string.Empty);
          DottestToolApp._log.Error("Configuration name provided is empty!");
          console.Error(Messages.EMPTY_CONFIG_PROVIDED);
          console.WriteLine(string.Empty);
          return new List<TestConfigurationMessagePart>();
        }
        if (resolvedConfiguration == null)
        {
          resolvedConfiguration = this._localSettings.getProperty("dottest.configuration");
          if (resolvedConfiguration == string.Empty)
          {
            console.WriteLine(string.Empty);
            DottestToolApp._log.Error("Empty configuration name specified in settings!");
            console.Error(string.Format(Messages.EMPTY_CONFIG_PROVIDED_BY_SETTINGS, "dottest.configuration"));
            console.WriteLine(string.Empty);
            return new List<TestConfigurationMessagePart>();
          }
          if (resolvedConfiguration == null)
          {
            console.WriteLine(string.Empty);
            DottestToolApp._log.Error("No test configuration has been specified");
            console.Error(Messages.CONFIGURATION_NOT_SPECIFIED);
            console.WriteLine(string.Empty);
            return new List<TestConfigurationMessagePart>();
          }
          console.Info(string.Format(Messages.USING_DEFAULT_CONFIG, resolvedConfiguration), MessageSeverity.Low);
        }
        bool builtinPrefixAdded = false;
        if (!File.Exists(resolvedConfiguration) && !resolvedConfiguration.Contains("://"))
        {
          builtinPrefixAdded = true;
          resolvedConfiguration = "builtin://" + resolvedConfiguration;
        }
        DottestToolApp._log.Info("   " + resolvedConfiguration);
        List<TestConfigurationMessagePart> configMessageList = new List<TestConfigurationMessagePart>();
        TestConfigurationsRequestMessage message = new TestConfigurationsRequestMessage();
        string path = Path.Combine(DottestToolApp.GetDottestCliDir(), "configs\\builtin");
        DottestToolApp._log.Info("Builtin test configurations dir: " + path);
        message.setBuiltinConfigsDir(path);
        // The user configuration folders are filled into the list held by the message before it is
        // sent.
        java.util.List userConfigsDir = message.getUserConfigsDir();
        this.SetUpUserConfigsDirectories(userConfigsDir);
        message.getConfigurationUrls().add(resolvedConfiguration);
        DateTime now = DateTime.Now;
        TimeSpan timeout = CommunicationTimeoutsResolver.ResolveTimeout(message, this._localSettings);
        TestConfigurationsResponseMessage responseMessage = this._javaProcess.SendRequestWaitForResponse<TestConfigurationsRequestMessage, TestConfigurationsResponseMessage>(message, timeout, progress.Sub(1L));
        if (responseMessage != null)
        {
          DottestToolApp._log.Info("Received test configurations within: " + (DateTime.Now - now).ToString());
          // A misconfigured team provider ends the process here with exit code 1 after Close;
          // nothing after this point runs.
          if (responseMessage.getDtpTeamProviderMisconfigured())
          {
            console.Error(responseMessage.getDtpTeamProviderMisconfiguredMessage());
            DottestToolApp._log.Error(responseMessage.getDtpTeamProviderMisconfiguredMessage());
            this.Close();
            Environment.Exit(1);
          }
          providerToRulesMap = this.GetProviderToRules(responseMessage.getRuleIdToProviderMapping());
          // A non-empty list of available configurations is treated as a sign that the requested
          // one was not found. The sorted names are printed and an empty list is returned.
          if (responseMessage.getAllAvailableConfigurations().size() > 0)
          {
            console.Info(Messages.AVAILABLE_CONFIG_NAMES, MessageSeverity.Normal);
            foreach (string configurationName in responseMessage.getAllAvailableConfigurations().toArray().Cast<string>().OrderBy<string, string>(x => x))
              console.Info(configurationName, MessageSeverity.Normal);
            console.WriteLine(string.Empty);
            DottestToolApp._log.Error("Specified test configuration does not exist!");
            // The prefix is stripped only when it was added here, so the error shows the name as
            // the user gave it.
            if (builtinPrefixAdded)
              resolvedConfiguration = resolvedConfiguration.Replace("builtin://", string.Empty);
            console.Error(string.Format(Messages.TEST_CONFIGURATION_DOES_NOT_EXISTS, resolvedConfiguration));
            console.WriteLine(string.Empty);
            return new List<TestConfigurationMessagePart>();
          }
          java.util.List configurations = responseMessage.getConfigurations();
          configMessageList.AddRange(IterableUtil.Adapt<TestConfigurationMessagePart>(configurations));
          if (!configMessageList.Any<TestConfigurationMessagePart>())
          {
            console.WriteLine(string.Empty);
            DottestToolApp._log.Error("Cannot initialize test configuration!");
            console.Error(Messages.ERROR_DURING_TEST_CONFIGURATION_INIT);
            console.WriteLine(string.Empty);
            return configMessageList;
          }
          // In CQA mode unsupported properties are removed. If filtering throws, the error is
          // logged and the list returned is the one from before filtering.
          if (cqa)
          {
            try
            {
              configMessageList = this.FilterTestConfigurationsForCqa(configMessageList);
            }
            catch (Exception ex)
            {
              DottestToolApp._log.Error("Exception caught while filtering test configuration for CQA:", ex);
            }
          }
        }
        else
        {
          // With no response, errors are printed and the empty list is returned.
          DottestToolApp._log.Error("Failed to received test configurations response. Cannot obtain Test Configurations withing timeout: " + timeout.ToString() + " sec.");
          DottestToolApp._log.Error("Cannot run analysis");
          console.WriteLine(string.Empty);
          console.Error(Messages.PROBLEM_DURING_TEST_CONFIGURATION_INITIALIZATION);
          console.WriteLine(string.Empty);
        }
        return configMessageList;
      }
      finally
      {
        progress.Done();
      }
    }

    /// <summary>
    /// Turns the rule-to-provider map around into provider-to-rules. For example, {r1:P, r2:P,
    /// r3:Q} gives {P:{r1,r2}, Q:{r3}}.
    /// </summary>
    private IDictionary<string, Set<string>> GetProviderToRules(java.util.Map map)
    {
      Dictionary<string, Set<string>> providerToRules = new Dictionary<string, Set<string>>();
      foreach (string key in IterableUtil.Adapt<string>(map.keySet()))
      {
        string providerId = (string) map.get(key);
        if (!providerToRules.ContainsKey(providerId))
          providerToRules[providerId] = new Set<string>();
        providerToRules[providerId].Add(key);
      }
      return providerToRules;
    }

    /// <summary>
    /// Removes, in place, every property that the CQA checker reports as enabled but unsupported,
    /// logging each removal, and writes the properties back. If the mappings cannot be fetched, the
    /// list is returned unchanged. The GetMappings call also refreshes the cached mapping tables.
    /// </summary>
    private List<TestConfigurationMessagePart> FilterTestConfigurationsForCqa(
      List<TestConfigurationMessagePart> list)
    {
      DottestToolApp._log.Info("Filtering test configuration for CQA run...");
      MappingResponseMessage mappings = this.GetMappings();
      if (mappings == null || !mappings.isCompletedSuccessfully())
      {
        DottestToolApp._log.Error("Cannot get rule IDs and mappings from java process! See java.osgi.log for more details. Can not recognize rule IDs in test configuration.");
        return list;
      }
      IDictionary<string, string> clonedRules = this.ToDictionary(mappings.getClonedRules());
      IDictionary<string, string> mappedRules = this.ToDictionary(mappings.getMappedRules());
      CqaTestConfigurationCheckerUtil configurationCheckerUtil = new CqaTestConfigurationCheckerUtil(new HashSet<string>(this.ToList(mappings.getRuleIds())), clonedRules, mappedRules, DottestToolApp.GetDottestCliDir());
      foreach (TestConfigurationMessagePart testConfigMessagePart in list)
      {
        java.util.Properties properties = testConfigMessagePart.getProperties();
        Configuration config = new Configuration(testConfigMessagePart.getProperties());
        foreach (string keyIfCurrentlyUsed in configurationCheckerUtil.GetEnabledUnsupportedPropertyKeys(config))
        {
          DottestToolApp._log.Info(string.Format("Following enabled property is not supported in CQA mode, will not be used: {0}={1}", keyIfCurrentlyUsed, config.GetString(keyIfCurrentlyUsed)));
          properties.remove(keyIfCurrentlyUsed);
        }
        testConfigMessagePart.setProperties(properties);
      }
      DottestToolApp._log.Info("Filtering test configuration for CQA run finished");
      return list;
    }

    /// <summary>
    /// Merges the mapped and cloned rule tables and checks each configuration with a new validator,
    /// which stays in _validator for later use in Analyze. A configuration whose coding standards
    /// are enabled but that has no active rule stops execution with BreakExecutionException. Rules
    /// without a license grant are removed from the properties.
    /// </summary>
    private IList<TestConfigurationMessagePart> VerifyAndFilterTestConfigurations(
      IList<TestConfigurationMessagePart> configMessageList,
      IProgress progress)
    {
      MappingResponseMessage mappings = this.GetMappings();
      if (mappings == null || !mappings.isCompletedSuccessfully())
      {
        DottestToolApp._log.Error("Cannot get rule IDs and mappings from java process! See java.osgi.log for more details. Can not recognize rule IDs in test configuration.");
        return configMessageList;
      }
      HashSet<string> ruleIds = new HashSet<string>(this.ToList(mappings.getRuleIds()));
      // Union compares whole key/value pairs, so a key that appears in both tables with different
      // values makes ToDictionary throw ArgumentException.
      IDictionary<string, string> ruleMappings = this.ToDictionary(mappings.getMappedRules()).Union(this.ToDictionary(mappings.getClonedRules())).ToDictionary(k => k.Key, v => v.Value);
      foreach (TestConfigurationMessagePart testConfigMessagePart in configMessageList)
      {
        DottestToolApp._log.Info("Verifying and filtering rules from test config " + testConfigMessagePart.getName());
        this._validator = new TestConfigRulesValidator(ruleIds, ruleMappings, new Configuration(testConfigMessagePart.getProperties()), this._localSettings);
        this._validator.Verify(this._javaProcess, this._uiController.Console, progress);
        if (this._validator.CodingStandardsEnabledButNoActiveRulesFound)
          throw new BreakExecutionException("No active/licensed rules found.");
        java.util.Properties properties = testConfigMessagePart.getProperties();
        foreach (string ruleId in this._validator.LicenseNotGrantedRuleIds)
          properties.remove(ruleId);
        testConfigMessagePart.setProperties(properties);
      }
      return configMessageList;
    }

    /// <summary>
    /// Adds user configuration folders in a fixed order: the custom folder from settings, then the
    /// documents folder, the install folder, and the local application data folder. The custom
    /// folder is added without an existence check; the others are added only if they exist.
    /// dirNumber numbers only the log lines.
    /// </summary>
    private void SetUpUserConfigsDirectories(java.util.List userCfgDirs)
    {
      int dirNumber = 1;
      string customDir = this._localSettings.getProperty("dottest.configuration.user_custom_dir");
      if (!string.IsNullOrEmpty(customDir))
      {
        DottestToolApp._log.Info(string.Format("User's test configurations dir {0}: ", dirNumber++) + customDir);
        userCfgDirs.add(customDir);
      }
      string myDocuments = Velvevio.Dottest.Net20.Wrappers.System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal, BackupLocationProvider.Instance.GetBackupFolder(BackupLocationProvider.MYDOCUMENTS));
      string myDocumentsDir = Path.Combine(myDocuments, "Velvevio\\dotTEST\\configs\\user");
      if (Directory.Exists(myDocumentsDir))
      {
        DottestToolApp._log.Info(string.Format("User's test configurations dir {0}: ", dirNumber++) + myDocumentsDir);
        userCfgDirs.add(myDocumentsDir);
      }
      string installDir = Path.Combine(DottestToolApp.GetDottestCliDir(), "configs\\user");
      if (Directory.Exists(installDir))
      {
        DottestToolApp._log.Info(string.Format("User's test configurations dir {0}: ", dirNumber++) + installDir);
        userCfgDirs.add(installDir);
      }
      string localAppData = Velvevio.Dottest.Net20.Wrappers.System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData, BackupLocationProvider.Instance.GetBackupFolder(BackupLocationProvider.LOCALAPPDATA));
      string checkersApiDir = Path.Combine(localAppData, "Xtest\\.plugins.vs\\com.velvevio.xtest.checkers.api\\configs\\.test");
      if (!Directory.Exists(checkersApiDir))
        return;
      DottestToolApp._log.Info(string.Format("User's test configurations dir {0}: ", dirNumber) + checkersApiDir);
      userCfgDirs.add(checkersApiDir);
    }

    /// <summary>
    /// Runs after a report is generated; currently it only collects static coverage.
    /// </summary>
    private void OnAfterReportGeneration() => this.CollectExportedStaticCoverage();

    /// <summary>
    /// Exports static coverage only when the rules config enables it, a report location is set and
    /// coverage.xml exists there. It uses the analyzer's coverage scope files, so an analyzer must
    /// already exist.
    /// </summary>
    private void CollectExportedStaticCoverage()
    {
      if (this._toolRulesTestConfig == null || !this._toolRulesTestConfig.GetBoolValue("dottest.coverage.static.export", false))
        return;
      string path = this._localSettings.get("report.location") as string;
      if (string.IsNullOrEmpty(path))
        return;
      string coverageXmlPath = Path.Combine(path, "coverage.xml");
      if (!File.Exists(coverageXmlPath))
        return;
      string coverageCsInstrumentationPath = this._localSettings.get("dottest.coverage.static.path") as string;
      new ExportedStaticCoverageReporter().ExportStaticCoverageInformation(coverageXmlPath, coverageCsInstrumentationPath, this._analyzer.CoverageScopeFiles, this._uiController.Console);
    }

    /// <summary>
    /// Starts the OSGi framework from the bundles in the engine directory. The logger adapter is
    /// set first so framework messages go to the application log. The initialized flag is set only
    /// after Start succeeds, so a failed start can be tried again. The elapsed time is logged even
    /// on failure.
    /// </summary>
    private void InitializeOsgiFramework()
    {
      if (this._isOsgiInitialized)
        return;
      DottestToolApp._log.Info("Initializing OSGI framework");
      DateTime now = DateTime.Now;
      try
      {
        Velvevio.Osgi.Framework.Logger.SetLogAdapter(new OsgiToDottestLoggerAdapter());
        string path = Path.Combine(DottestToolApp.GetDottestCliDir(), "bin\\dottest\\dotnet");
        DottestToolApp._log.Info("Bundles directory: " + path);
        FrameworkImpl framework = new FrameworkImpl(new string[1]
        {
          path
        });
        DottestServicesProvider.Framework = framework;
        framework.Init();
        ((BundleImpl) framework).Start();
        this._isOsgiInitialized = true;
      }
      finally
      {
        DottestToolApp._log.Info("Done initializing OSGI framework within: " + (DateTime.Now - now).ToString());
      }
    }

    /// <summary>
    /// Runs one CQA analysis request. It reloads settings, initializes reports, signals the start,
    /// and runs the validator stored by VerifyAndFilterTestConfigurations if there is one. It then
    /// analyzes web sites, solutions or projects. If no solutions or projects are found, it returns
    /// early, but finally still reports cached problems and telemetry, signals the stop and dumps
    /// profiling results. The 312 ticks cover 1 for settings, 1 for validation, 10 or 4 for the
    /// search and 300 for analysis.
    /// </summary>
    public void Analyze(string[] args)
    {
      IProgress rootProgress = this._uiController.RootProgress;
      ILeveledConsole console = this._uiController.Console;
      this._commandLine = this.GetCommandLine(args);
      try
      {
        rootProgress.BeginTask(312L);
        DotTestDirectoriesManagerSingleton.Instance.Reinitialize();
        this._localSettings = this.InitializeLocalsettings(this._commandLine, console, rootProgress.Sub(1L));
        // The reply is not inspected; it waits up to one minute.
        this._javaProcess.SendRequestWaitForResponse<InitializeReportsRequestMessage, InitializeReportsResponseMessage>(new InitializeReportsRequestMessage(), TimeSpan.FromMinutes(1.0));
        this._javaProcess.SendRequestAsync<AnalysisStartedMessage>(new AnalysisStartedMessage());
        this._validator?.Verify(this._javaProcess, console, rootProgress.Sub(1L));
        if (this._commandLine.SchemaId == "WebSite")
        {
          this.PerformCqaWebSiteAnalysis(rootProgress.Sub(300L));
        }
        else
        {
          if (this._commandLine.SchemaId == "Solution")
          {
            IList<string> solutions = this.FindSolutions(this._commandLine, new SetupProblemReporter(this._javaProcess), console, rootProgress.Sub(10L));
            if (solutions.Count == 0)
              return;
            this._container = SolutionsFactory.CreateContainer(solutions);
            this.PerformCqaAnalysis(rootProgress.Sub(300L));
          }
          else
          {
            IList<string> projs = this.FindProjects(this._commandLine, new SetupProblemReporter(this._javaProcess), console, rootProgress.Sub(4L));
            if (projs.Count == 0)
              return;
            this._container = SolutionsFactory.CreateFakeContainer(projs);
            this.PerformCqaAnalysis(rootProgress.Sub(300L));
          }
        }
      }
      finally
      {
        this.ReportSetupProblemsFromCache();
        this.ReportTelemetryData();
        this._javaProcess.SendRequestAsync<AnalysisStopedMessage>(new AnalysisStopedMessage());
        rootProgress.Done();
        try
        {
          // A profiling dump failure is only logged, so it cannot replace an exception already
          // leaving the try block.
          Velvevio.Dottest.Tool.Common.Profiling.Profiler.Default.DumpResults();
        }
        catch (Exception ex)
        {
          DottestToolApp._log.Error("Dumping results from ProfilingManager has failed!", ex);
        }
      }
    }

    /// <summary>
    /// Returns false if no mapping has been fetched yet. Otherwise it copies the cached tables,
    /// fetches again and compares. A failed fetch leaves the cache unchanged, which also gives
    /// false.
    /// </summary>
    public bool HasRulemapChanged()
    {
      if (this._mappingClonedRules == null || this._mappingMappedRules == null)
        return false;
      Dictionary<string, string> previousClonedRules = new Dictionary<string, string>(this._mappingClonedRules);
      Dictionary<string, string> previousMappedRules = new Dictionary<string, string>(this._mappingMappedRules);
      this.GetMappings();
      return !this.IsSameContent(previousClonedRules, this._mappingClonedRules) || !this.IsSameContent(previousMappedRules, this._mappingMappedRules);
    }

    private bool IsSameContent(
      IDictionary<string, string> d1,
      IDictionary<string, string> d2)
    {
      // KeyValuePair equality compares key and value, so {a:1,b:2} against {a:1,b:3} has an
      // intersection of 1, not 2, and the result is false.
      return d1.Count == d2.Count && d1.Intersect(d2).Count() == d1.Count;
    }

    /// <summary>
    /// Spends 12 of the 1112 ticks on the license check, 1000 on the analysis and 100 on the
    /// report. The report is generated in finally even when the license check fails. The summary is
    /// printed only if the analysis ran and a report response came back.
    /// </summary>
    private void PerformCqaWebSiteAnalysis(IProgress progress)
    {
      ILeveledConsole console = this._uiController.Console;
      this._runSummary = null;
      bool analyzed = false;
      try
      {
        progress.BeginTask(1112L);
        Configuration config = this.CreateLocalsettingsConfiguration();
        if (this._licenseManager.CheckForLicense(progress.Sub(12L)))
        {
          this.CheckAndReportLicenseSetupProblems(console);
          this._analyzer.ReInitialize(this._commandLine, config);
          this.AnalyzeWebSites(this._commandLine, this._toolRulesTestConfig, console, progress.Sub(1000L));
          this._runSummary = this._analyzer.RunSummary;
          analyzed = true;
        }
        else
        {
          DottestToolApp._log.Error("Engine not licensed!");
          console.Error(Messages.ENGINE_NOT_LICENSED);
        }
      }
      finally
      {
        GenerateReportResponseMessage reportResponseMessage = this.GenerateReport(progress.Sub(100L), this._commandLine);
        if (reportResponseMessage != null & analyzed)
          this.ShowAnalysisSummary(console, reportResponseMessage);
        progress.Done();
      }
    }

    /// <summary>
    /// Checks the license and re-initializes the analyzer for each solution in the container, then
    /// analyzes it. _runSummary ends up holding the last analyzed solution's summary. For one
    /// solution, the budget of 1112 ticks is 12 for the license, 1000 for the analysis and 100 for
    /// the report. analyzed becomes true if any solution was licensed, and the report always runs
    /// in finally.
    /// </summary>
    private void PerformCqaAnalysis(IProgress progress)
    {
      ILeveledConsole console = this._uiController.Console;
      int solutionsCount = this._container.Children.Count<IArtifact>();
      this._runSummary = null;
      bool analyzed = false;
      try
      {
        progress.BeginTask(solutionsCount * 1000 + 112);
        foreach (IArtifact child in this._container.Children)
        {
          ISolutionInfo solutionInfo = (ISolutionInfo) child;
          Configuration config = this.CreateLocalsettingsConfiguration();
          if (this._licenseManager.CheckForLicense(progress.Sub(12L)))
          {
            this.CheckAndReportLicenseSetupProblems(console);
            this._analyzer.ReInitialize(this._commandLine, config);
            this._analyzer.AnalyzeSolution(solutionInfo, progress.Sub(1000L));
            this._runSummary = this._analyzer.RunSummary;
            analyzed = true;
          }
          else
          {
            DottestToolApp._log.Error("Engine not licensed!");
            console.Error(Messages.ENGINE_NOT_LICENSED);
          }
        }
      }
      finally
      {
        GenerateReportResponseMessage reportResponseMessage = this.GenerateReport(progress.Sub(100L), this._commandLine);
        if (reportResponseMessage != null & analyzed)
          this.ShowAnalysisSummary(console, reportResponseMessage);
        progress.Done();
      }
    }

    /// <summary>
    /// Keeps an existing analyzer and creates one only on first use, then analyzes the solutions
    /// found, using 5 of 100 ticks to search and 95 to analyze. If none are found it returns early.
    /// The stored summary is replaced only when the analyzer produced one.
    /// </summary>
    private void AnalyzeSolutions(
      ToolCommandLineInterface commandLine,
      IRulesTestConfig config,
      ILeveledConsole console,
      IProgress progress)
    {
      progress.BeginTask(Messages.SCOPE_SERACHING_SOLUTIONS, 100L);
      try
      {
        IList<string> solutions = this.FindSolutions(commandLine, new SetupProblemReporter(this._javaProcess), console, progress.Sub(5L));
        if (solutions.Count == 0)
          return;
        this._container = SolutionsFactory.CreateContainer(solutions);
        if (this._analyzer == null)
          this._analyzer = this.CreateAnalyzer(commandLine, config, console);
        this._analyzer.AnalyzeSolutionsContainer(this._container, progress.Sub(95L));
        if (this._analyzer.RunSummary == null)
          return;
        this._runSummary = this._analyzer.RunSummary;
      }
      finally
      {
        progress.Done();
      }
    }

    /// <summary>
    /// A new Configuration over the local settings on every call; FDA or on-save runs adjust it
    /// through CqaUtil.
    /// </summary>
    private Configuration CreateLocalsettingsConfiguration()
    {
      Configuration config = new Configuration(this._localSettings);
      if (this.IsFdaOrOnSave)
        CqaUtil.UpdateConfigurationForFdaOrOnSave(config);
      return config;
    }

    private Solutions.IRootSolutionsAnalyzer CreateAnalyzer(
      ToolCommandLineInterface commandLine,
      IRulesTestConfig config,
      ILeveledConsole console)
    {
      Configuration configuration = this.CreateLocalsettingsConfiguration();
      return new SolutionsAnalyzer(commandLine, this._javaProcess, configuration, config, console, DottestToolApp.GetDottestCliDir(), this.IsFdaOrOnSave);
    }

    /// <summary>
    /// Adds each non-blank, trimmed line of the list file, resolved through PathUtil, to the
    /// project patterns. A null or empty file name does nothing. A read failure or a missing file
    /// writes to the console and the log, then throws an Exception carrying the same message.
    /// </summary>
    private void ReadProjectsListFile(
      string file,
      IList<string> projectsWildcards,
      ILeveledConsole console)
    {
      if (string.IsNullOrEmpty(file))
        return;
      string path = PathUtil.Resolve(file);
      if (File.Exists(path))
      {
        try
        {
          using (StreamReader streamReader = new StreamReader(file))
          {
            while (!streamReader.EndOfStream)
            {
              string line = streamReader.ReadLine();
              if (!string.IsNullOrEmpty(line))
              {
                string trimmedLine = line.Trim();
                if (!string.IsNullOrEmpty(trimmedLine))
                {
                  string project = PathUtil.Resolve(trimmedLine);
                  projectsWildcards.Add(project);
                }
              }
            }
          }
        }
        catch (Exception ex)
        {
          string message = Messages.LIST_FILE_CANNOT_BE_PROCESSED + path;
          DottestToolApp._log.Error(message, ex);
          console.Error(message);
          throw new Exception(message);
        }
      }
      else
      {
        string message = string.Format(Messages.LIST_FILE_CANNOT_BE_FOUND, file);
        console.Error(message);
        DottestToolApp._log.Error(message);
        console.Error(Messages.LIST_FILE_MISSING);
        DottestToolApp._log.Error("File is either missing or is not accessible");
        throw new Exception(message);
      }
    }

    /// <summary>
    /// Unlike AnalyzeSolutions, this disposes any existing analyzer and creates a new one before
    /// each run. It then wraps the found projects in a container made just for them.
    /// </summary>
    private void AnalyzeProjects(
      ToolCommandLineInterface commandLine,
      IRulesTestConfig config,
      ILeveledConsole console,
      IProgress progress)
    {
      progress.BeginTask(100L);
      try
      {
        if (this._analyzer != null)
          this._analyzer.Dispose();
        this._analyzer = this.CreateAnalyzer(commandLine, config, console);
        if (this._analyzer == null)
          return;
        IList<string> projs = this.FindProjects(commandLine, new SetupProblemReporter(this._javaProcess), console, progress.Sub(4L));
        if (projs.Count == 0)
          return;
        this._container = SolutionsFactory.CreateFakeContainer(projs);
        this._analyzer.AnalyzeSolutionsContainer(this._container, progress.Sub(95L));
        if (this._analyzer.RunSummary == null)
          return;
        this._runSummary = this._analyzer.RunSummary;
      }
      finally
      {
        progress.Done();
      }
    }

    /// <summary>
    /// Tries the builders in order for each web site. The first builder whose prerequisites are met
    /// builds the site, and the loop stops whatever the result. A failed build is reported, and a
    /// successful one records builder telemetry. ticksPerWebsite uses integer division, so 3 sites
    /// get 3 ticks each and more than 10 sites get 0.
    /// </summary>
    private void BuildWebSites(
      IList<string> websites,
      Configuration conf,
      IProgress progress)
    {
      ILeveledConsole console = this._uiController.Console;
      IEnumerable<IWebSiteBuilder> webSiteBuilders = this.GetWebSiteBuilders();
      if (!webSiteBuilders.Any<IWebSiteBuilder>())
        return;
      IWebSiteBuilder[] builders = webSiteBuilders.ToArray<IWebSiteBuilder>();
      int ticksPerWebsite = 10 / websites.Count;
      SetupProblemReporter problemReporter = new SetupProblemReporter(this._javaProcess);
      foreach (string website in websites)
      {
        string prerequisitesProblem = null;
        foreach (IWebSiteBuilder webSiteBuilder in builders)
        {
          prerequisitesProblem = webSiteBuilder.ArePrerequisitesSatisfied(website, conf, console, progress);
          if (prerequisitesProblem == null)
          {
            IBuildResult buildResult = webSiteBuilder.Build(website, null, null, conf, console, progress.Sub(ticksPerWebsite));
            if (buildResult == null)
              break;
            if (!buildResult.BuildFinishedProperly)
            {
              problemReporter.ReportGenericProblemError(GenericProblemMessage.BuildErrorProblemType, buildResult.Message, buildResult.Errors);
              break;
            }
            TelemetryCache.Instance.RecordBuilderData(buildResult.BuilderName, buildResult.BuilderVersion);
            break;
          }
        }
        // prerequisitesProblem is non-empty only when every builder's check failed; it then holds
        // the last builder's reason, reported with the names of all builders joined by ", ".
        if (!string.IsNullOrEmpty(prerequisitesProblem))
        {
          StringBuilder builder = new StringBuilder();
          CollectionUtil.ForEach(builders.ToArray<IWebSiteBuilder>(), webBuilder => builder.Append(webBuilder.Name), () => builder.Append(", "));
          string message = string.Format(Messages.BUILDERS_NOT_SUPPORT_WEBSITE, builder);
          problemReporter.ReportGenericProblemError(GenericProblemMessage.BuildErrorProblemType, message, new[] { prerequisitesProblem });
        }
      }
    }

    /// <summary>
    /// A lazy iterator that looks the services up again on each enumeration; BuildWebSites takes
    /// one array so the builders are resolved once for the loop.
    /// </summary>
    private IEnumerable<IWebSiteBuilder> GetWebSiteBuilders()
    {
      IEnumerable<DottestServiceReference> serviceReferences = DottestServicesProvider.GetServiceReferences<IWebSiteBuilder>(this.GetType());
      foreach (DottestServiceReference reference in serviceReferences)
        yield return DottestServicesProvider.GetService<IWebSiteBuilder>(this.GetType(), reference);
    }

    /// <summary>
    /// Adds no text to the help output.
    /// </summary>
    protected override void AppendAdditionalHelpInformation(ParagraphsBuilder builder)
    {
    }

    /// <summary>
    /// Waits for the runtime mode up to a registry-switch timeout of 10 seconds by default. No
    /// reply throws a CommunicationException, and otherwise the result is the inverse of the
    /// IDE-run flag.
    /// </summary>
    private bool IsCliRunCheck()
    {
      int seconds = RegistrySwitchesManager.GetRegistrySwitch("DotTest_Dtp", "LicenseRequestTimeoutSec", true, 10);
      TimeSpan timeout = new TimeSpan(0, 0, seconds);
      RuntimeModeResponseMessage responseMessage = this._javaProcess.SendRequestWaitForResponse<RuntimeModeRequestMessage, RuntimeModeResponseMessage>(new RuntimeModeRequestMessage(), timeout);
      if (responseMessage == null)
        throw new CommunicationException("No response for critical communication.");
      return !responseMessage.getIsIdeRun();
    }

    /// <summary>
    /// Asks the Java process to log into this application's data subfolder, waiting up to two
    /// minutes; the reply is not inspected.
    /// </summary>
    internal void SetUpjavaLogFolder()
    {
      string applicationDataFolder = DotTestDirectoriesManagerSingleton.Instance.GetToolDataSubfolderForApplication(this.ApplicationName, false);
      this._javaProcess.SendRequestWaitForResponse<UpdateLoggersRequestMessage, UpdateLoggersResponseMessage>(new UpdateLoggersRequestMessage(applicationDataFolder), new TimeSpan(0, 2, 0));
    }

    /// <summary>
    /// Holds a pair of user and team rule sets, as returned by RefreshRulesProviders.
    /// </summary>
    private class RuleSets
    {
      private readonly IEnumerable<IRule> _userRules;
      private readonly IEnumerable<IRule> _teamRules;

      public RuleSets(IEnumerable<IRule> userRules, IEnumerable<IRule> teamRules)
      {
        this._userRules = userRules;
        this._teamRules = teamRules;
      }

      public IEnumerable<IRule> TeamRules => this._teamRules;

      public IEnumerable<IRule> UserRules => this._userRules;
    }

    /// <summary>
    /// Serves analysis requests for a driving parent process through a named-pipe service host that
    /// wraps the tool application.
    /// </summary>
    internal class DottestCqaApp
    {
      private static readonly ILog LOG = global::Velvevio.Dottest.Logging.Log.Get(typeof (DottestToolApp.DottestCqaApp));
      private DottestToolApp _dottestEngine;
      private ServiceHost _host;
      private Process _parentProcess;
      private string _channelId;

      public DottestCqaApp(DottestToolApp toolApp) => this._dottestEngine = toolApp;

      /// <summary>
      /// Both the parent process id and the channel id are required; either one missing throws
      /// CorruptedCommandLineArgsException. Process.GetProcessById throws if no process has that
      /// id.
      /// </summary>
      public int Run(IToolCommandLineInterface commandLine)
      {
        if (commandLine.DriverProcessId.HasValue)
          this._parentProcess = Process.GetProcessById(commandLine.DriverProcessId.Value);
        else
          throw new CorruptedCommandLineArgsException("Mandatory argument was empty: -parentId");
        if (!string.IsNullOrEmpty(commandLine.ChannelId))
          this._channelId = commandLine.ChannelId;
        else
          throw new CorruptedCommandLineArgsException("Mandatory argument was empty: -channelId");
        return this.RunSelfHostedService();
      }

      private int RunSelfHostedService()
      {
        Uri baseAddress = new Uri("net.pipe://localhost/" + this._channelId);
        DottestToolService service = new DottestToolService(this._dottestEngine, this);
        this._host = new ServiceHost(service);
        try
        {
          NetNamedPipeBinding binding = new NetNamedPipeBinding(NetNamedPipeSecurityMode.Transport);
          binding.OpenTimeout = new TimeSpan(0, 10, 0);
          binding.SendTimeout = new TimeSpan(0, 10, 0);
          binding.CloseTimeout = new TimeSpan(0, 10, 0);
          binding.ReceiveTimeout = TimeSpan.MaxValue;
          this._host.AddServiceEndpoint(typeof (IAnalysisContract), binding, baseAddress);
          ServiceDebugBehavior debugBehavior = this._host.Description.Behaviors.Find<ServiceDebugBehavior>();
          if (debugBehavior != null)
            debugBehavior.IncludeExceptionDetailInFaults = true;
          else
            this._host.Description.Behaviors.Add(new ServiceDebugBehavior()
            {
              IncludeExceptionDetailInFaults = true
            });
          this._host.Open();
          DottestToolApp.DottestCqaApp.LOG.Info("CQA host open at address: " + baseAddress);
          while (!this._parentProcess.HasExited)
            System.Threading.Thread.Sleep(1000);
        }
        catch (CommunicationException ex)
        {
          DottestToolApp.DottestCqaApp.LOG.Error(ex.Message);
        }
        finally
        {
          try
          {
            this._host.Close();
            DottestToolApp.DottestCqaApp.LOG.Info("CQA host closed");
          }
          catch
          {
            this._host.Abort();
            DottestToolApp.DottestCqaApp.LOG.Error("CQA host aborted");
          }
          Environment.Exit(0);
        }
        return 0;
      }

      /// <summary>
      /// Closing errors are logged only at debug level; the process always exits with code 0
      /// afterwards.
      /// </summary>
      internal void Close()
      {
        DottestToolApp.DottestCqaApp.LOG.Info("Closing application...");
        try
        {
          this._host.Close();
        }
        catch (Exception ex)
        {
          DottestToolApp.DottestCqaApp.LOG.Debug("Exception caught while closing connection to client: ", ex);
        }
        Environment.Exit(0);
      }
    }
  }
}
