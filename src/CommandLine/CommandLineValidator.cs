/*
 * Checks command-line switches before a run and reports problems to the console. The test tag
 * filter check delegates parsing to TestTagFilterParser.Verify. The test impact analysis check
 * requires the reference report and coverage switches as a pair and verifies that both files
 * exist. On any finding it also reports a setup problem through the Java process.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velvevio.Dottest.Common;
using Velvevio.Dottest.Common.Api.Console;
using Velvevio.Dottest.Logging;
using Velvevio.Dottest.Tool.App.Resources;
using Velvevio.Dottest.Foundation.IO;

namespace Velvevio.Dottest.Tool.App.CommandLine
{
  internal class CommandLineValidator
  {
    private static readonly ILog LOG =
      Log.Get( typeof( CommandLineValidator ) );

    private readonly IToolCommandLineInterface _commandLine;
    private readonly DottestJavaProcess _javaProcess;

    private readonly ILeveledConsole _console;

    private const string SETUP_PROBLEM_LOG_PREFIX = "Setup problem reported: ";

    public CommandLineValidator(ToolCommandLineInterface commandLine, DottestJavaProcess javaProcess,
                                ILeveledConsole console)
    {
      // The raw command line is wrapped so that switches are read through the
      // IToolCommandLineInterface properties.
      _commandLine = ToolCommandLineInterfaceWrapper.Create(commandLine);
      _javaProcess = javaProcess;
      _console = console;
    }

    internal bool VerifyTestTagFilters()
    {
      bool valid = true;
      string reason;

      if (!TestTagFilterParser.Verify(_commandLine.TestTagFilter, out reason))
      {
        LOG.Error("Could not parse the -testTagFilter option: " + reason);

        _console.WriteLine(string.Empty);
        _console.Error(Messages.INVALID_TEST_TAG_FILTER_SWITCH, MessageSeverity.ERROR);
        _console.WriteLine(string.Empty);

        valid = false;
      }

      // Only a parse failure returns false; a null or empty filter passes.
      return valid;
    }

    internal bool VerifyTiaReferenceSwitches()
    {
      string reportPath = _commandLine.TiaReferenceReportPath;
      string coveragePath = _commandLine.TiaReferenceCoveragePath;
      // When neither switch is given the feature is not in use, which counts as valid.
      if (reportPath == null && coveragePath == null)
      {
        return true;
      }

      // One missing switch gives a single finding that names the missing switch and its partner;
      // the files are checked only when both are given. For example, passing only the report
      // switch gives one finding about the coverage switch.
      IList<string> findings = reportPath == null
        ? new List<string> { string.Format(Messages.TIA_MISSING_SWITCH, "-" + CommandLineSwitchesConsts.TiaReferenceReport, "-" + CommandLineSwitchesConsts.TiaReferenceCoverage) }
        : coveragePath == null
          ? new List<string> { string.Format(Messages.TIA_MISSING_SWITCH, "-" + CommandLineSwitchesConsts.TiaReferenceCoverage, "-" + CommandLineSwitchesConsts.TiaReferenceReport) }
          : CheckTiaReferenceSwitches(reportPath, coveragePath);
      if (findings.Count == 0)
      {
        return true;
      }

      // Findings are sent to the Java process as a test impact analysis problem before being
      // echoed to the console, each indented by four spaces.
      new SetupProblems.SetupProblemReporter(_javaProcess).ReportGenericProblemError(
        com.velvevio.dottest.messages.problems.GenericProblemMessage.TestImpactAnalysisProblemType, Messages.TIA_SWITCHES_MISCONFIGURED, findings.ToArray());
      _console.Error(Messages.TIA_SWITCHES_MISCONFIGURED, MessageSeverity.ERROR);
      foreach (string finding in findings)
      {
        _console.Error("    " + finding, MessageSeverity.ERROR);
      }
      return false;
    }

    private IList<string> CheckTiaReferenceSwitches(string tiaReferenceReportPath, string tiaReferenceCoveragePath)
    {
      List<string> findings = new List<string>();

      // Paths are normalized first so that the existence checks and the messages use the same
      // form. Each missing file adds its own finding, giving zero to two findings.
      tiaReferenceReportPath = PathUtil.Normalize( tiaReferenceReportPath );
      tiaReferenceCoveragePath = PathUtil.Normalize( tiaReferenceCoveragePath );
      if ( !File.Exists( tiaReferenceReportPath ) )
      {
        findings.Add( string.Format( Messages.FILE_NOT_EXIST, tiaReferenceReportPath ) );
      }
      if ( !File.Exists( tiaReferenceCoveragePath ) )
      {
        findings.Add( string.Format( Messages.FILE_NOT_EXIST, tiaReferenceCoveragePath ) );
      }
      return findings;
    }
  }




  /// <summary>
  /// Thrown by TestTagFilterParser.GetRelationTagsFilter, carrying the reason from Verify, when the
  /// filter syntax is invalid.
  /// </summary>
  [System.Serializable]
  public class TestTagFilterSyntaxException : System.Exception
  {
    public TestTagFilterSyntaxException(string message)
      : base(message)
    {
    }
  }
}
