/*
 * Imports externally produced coverage and asks the Java process to generate a report from it.
 * When licensed, static coverage XML files are located first and passed to the checker listener.
 * Only if that succeeds is runtime coverage located, unpacked where archived, and passed on. The
 * report request is sent whether or not coverage was reported, and any temporary extraction
 * directories are deleted after the response arrives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using com.velvevio.dottest.messages.report;
using Ionic.Zip;
using Velvevio.Dottest.Common;
using Velvevio.Dottest.Common.Api.Console;
using Velvevio.Dottest.Common.Api.Progress;
using Velvevio.Dottest.Logging;
using Velvevio.Dottest.Net20.Wrappers;
using Velvevio.Dottest.Tool.App.Resources;
using Velvevio.Dottest.Tool.Common.IO;
using Velvevio.Dottest.Foundation;

namespace Velvevio.Dottest.Tool.App.Coverage
{
  internal sealed class CoverageImporter
  {

    private static readonly ILog LOG = Log.Get( typeof( CoverageImporter ) );

    /// <summary>
    /// The private constructor means the class is used only through its static members.
    /// </summary>
    private CoverageImporter()
    {
    }

    /// <summary>
    /// Runs the import coverage.
    /// </summary>
    /// <param name="javaProcess">The java process.</param>
    /// <param name="toolCommandLine">The tool command line.</param>
    /// <param name="console">The console.</param>
    /// <param name="progress">The progress.</param>
    /// <param name="isLicensed">if set to <c>true</c> [is licensed].</param>
    /// <param name="timeout">Timeout value</param>
    internal static GenerateReportResponseMessage RunImportCoverage(
      DottestJavaProcess javaProcess, ToolCommandLineInterface toolCommandLine,
      ILeveledConsole console, IProgress progress,
      bool isLicensed, TimeSpan timeout)
    {
      progress.BeginTask( 3 );

      // The same listener receives both the static and the dynamic coverage paths.
      JavaCheckerDriverListener listener = new JavaCheckerDriverListener( javaProcess, console );
      IToolCommandLineInterface cmd = ToolCommandLineInterfaceWrapper.Create( toolCommandLine );

      string tempStaticPath = null;
      string tempDynamicPath = null;
      bool dynamicCoverageReported = false;

      if ( isLicensed )
      {
        bool staticCoverageReported = ReportStaticCoverageInfo(
          cmd, listener, console, progress.Sub( 1 ), out tempStaticPath );
        // Dynamic coverage is attempted only after static coverage was reported; a dynamic failure
        // is logged but does not stop report generation.
        if ( staticCoverageReported )
        {
          dynamicCoverageReported = ReportDynamicCoverageInfo(
            cmd, listener, console, progress.Sub( 1 ), out tempDynamicPath );
          if ( !dynamicCoverageReported )
          {
            LOG.Error( "Dynamic coverage not reported." );
          }
        }
      }

      // Report generation is requested even when unlicensed or when no coverage was reported, and
      // the call waits up to the given timeout.
      GenerateReportResponseMessage result =
        javaProcess.SendRequestWaitForResponse<GenerateReportRequestMessage, GenerateReportResponseMessage>(
          new GenerateReportRequestMessage(), timeout );

      // Temporary directories are removed only after the response returns, so the extracted files
      // stay in place for the whole request.
      if ( tempDynamicPath != null && Directory.Exists( tempDynamicPath ) )
      {
        Directory.Delete(tempDynamicPath, true );
      }

      if ( tempStaticPath != null && Directory.Exists( tempStaticPath ) )
      {
        Directory.Delete( tempStaticPath, true );
      }

      return result;
    }

    /// <summary>
    /// Sends actual static coverage data to the tests manager.
    /// </summary>
    /// <param name="cmd">Command line</param>
    /// <param name="listener">Sending data to tests manager</param>
    /// <param name="console">Printing all statuses and errors</param>
    /// <param name="progress">Update progress</param>
    /// <param name="tempPath">Temporary path created during the operation</param>
    /// <returns><code>True</code>if static coverage information has been sent to tests manager, <code>false</code>
    /// otherwise</returns>
    private static bool ReportStaticCoverageInfo(
      IToolCommandLineInterface cmd, JavaCheckerDriverListener listener,
      ILeveledConsole console, IProgress progress, out string tempPath )
    {
      progress.BeginTask();
      tempPath = null;

      try
      {
        string[] staticCoverageCandidates = null;
        string staticData = cmd.StaticCoveragePath;
        // Without a static coverage path on the command line, the most recently created XML file
        // in the default directory is used, and a warning shows which file was chosen.
        if ( string.IsNullOrEmpty( staticData ) )
        {
          staticData = ComputeDefaultPath();
          if( String.IsNullOrEmpty( staticData ) )
          {
            LOG.Error( "Cannot get static coverage data!" );
            console.Error( Messages.STATIC_COV_NOT_SUPPLIED, MessageSeverity.ERROR );
            return false;
          }

          LOG.Warn( "Using static coverage from defult location: " + staticData );
          console.Warn( Messages.STATIC_COV_DEFAULT + " " + staticData, MessageSeverity.NORMAL );
        }
        // An existing file with an .xml extension is reported as is; the comparison is
        // case-sensitive, so ".XML" falls through to the archive branch.
        if ( File.Exists( staticData )
             && Path.GetExtension( staticData ) == ".xml" )
        {
          console.WriteLine( string.Format(
            Messages.COVERAGE_STATIC_REPORTING_FROM_FILE, staticData ), MessageSeverity.NORMAL );
          staticCoverageCandidates = new[] { staticData };
        }
        else if ( File.Exists( staticData ) )
        {
          // Any other existing file is treated as a zip archive. It is extracted into a fresh temp
          // directory, whose path is handed back through tempPath for later deletion, and every
          // XML file under it, at any depth, becomes a candidate.
          tempPath = DirectoryUtil.PrepareTempDirectory();
          if ( !String.IsNullOrEmpty( tempPath ) )
          {
            using ( ZipFile zip = new ZipFile( staticData ) ) zip.ExtractAll( tempPath );
            staticCoverageCandidates =
              Directory.GetFiles( tempPath, "*.xml", SearchOption.AllDirectories );
            console.WriteLine( string.Format(
              Messages.COVERAGE_STATIC_REPORTING_FROM_FILE, staticData ), MessageSeverity.NORMAL );
          }
        }
        else if ( Directory.Exists( staticData ) )
        {
          console.WriteLine( string.Format(
            Messages.COVERAGE_STATIC_REPORTING_FROM_DIR, staticData ), MessageSeverity.NORMAL );
          // A directory is searched recursively for XML files.
          staticCoverageCandidates =
            Directory.GetFiles( staticData, "*.xml", SearchOption.AllDirectories );
        }
        else
        {
          // An invalid path leaves no candidates, so the method falls through to the not-found
          // message and returns false.
          LOG.Error( Messages.COVERAGE_STATIC_INVALID_PATH );
          console.WriteLine( Messages.COVERAGE_STATIC_INVALID_PATH, MessageSeverity.ERROR );
        }

        // An empty search result counts as a failure, just like an invalid path.
        if ( staticCoverageCandidates != null  && staticCoverageCandidates.Length > 0 )
        {
          LOG.Info( "Reporting following static coverage files: " );
          foreach ( string assetCovFile in staticCoverageCandidates )
          {
            LOG.Info( "    " + assetCovFile );
          }
          // All candidate files go to the listener in one call.
          listener.AfterStaticCoverageComputed( staticCoverageCandidates, true, false );
          return true;
        }
        console.WriteLine( string.Format(
          Messages.COVERAGE_STATIC_INFORMATION_NOT_FOUND, staticData) );
      }
      finally
      {
        // Progress is completed on every exit path, including the early return and any exception.
        progress.Done();
      }
      return false;
    }

    private static string ComputeDefaultPath()
    {
      // Only the top level of the default directory is searched; null is returned when the
      // directory is missing or holds no XML file.
      string defultDir = GetDefaultStaticCoverageDir();
      if( Directory.Exists( defultDir ) )
      {
        DirectoryInfo dirInfo = new DirectoryInfo( defultDir );
        IEnumerable<FileInfo> files =
          dirInfo
          .GetFiles( "*.xml" );

        if (files.FirstOrDefault() != null)
        {
          // Keeps the file with the latest creation time. On a tie the earlier-listed file wins
          // because of the >= check; for example, creation times t=5, t=9, t=9 pick the second
          // file.
          return files.Aggregate(
            ( f1, f2 ) => f1.CreationTime >= f2.CreationTime ? f1 : f2 )
            .FullName;
        }
      }

      return null;
    }

    public static string GetDefaultStaticCoverageDir()
    {
      // The static folder sits under the user's Personal folder, which is looked up through a
      // wrapper that is also given a backup folder from BackupLocationProvider.
      return Path.Combine( Velvevio.Dottest.Net20.Wrappers.System.Environment.GetFolderPath(
        Environment.SpecialFolder.Personal,
        BackupLocationProvider.Instance.GetBackupFolder(BackupLocationProvider.PERSONAL) ),
                 @"Velvevio\dotTEST\Coverage\Static");
    }

    /// <summary>
    /// Sends actual dynamic coverage data to the tests manager.
    /// </summary>
    /// <param name="cmd">Command line</param>
    /// <param name="listener">Sending data to tests manager</param>
    /// <param name="console">Printing all statuses and errors</param>
    /// <param name="progress">Update progress</param>
    /// <param name="tempPath">Temporary path created during the operation</param>
    /// <returns><code>True</code>if dynamic coverage information has been sent to tests manager, <code>false</code>
    /// otherwise</returns>
    private static bool ReportDynamicCoverageInfo(
      IToolCommandLineInterface cmd, JavaCheckerDriverListener listener,
      ILeveledConsole console, IProgress progress, out string tempPath )
    {
      progress.BeginTask();
      tempPath = null;

      try
      {
        IList<string> assetPaths = new List<string>();

        // A null or missing path fails both existence checks and ends in the invalid-path message.
        string dynamicPath = cmd.RuntimeCoveragePath;
        // A single .data file is treated as a zip archive and extracted whole into a temp
        // directory, which then becomes the only asset path.
        if (File.Exists(dynamicPath)
            && Path.GetExtension(dynamicPath) == ".data")
        {
          tempPath = DirectoryUtil.PrepareTempDirectory();
          if (!String.IsNullOrEmpty(tempPath))
          {
            using (ZipFile zip = new ZipFile(dynamicPath)) zip.ExtractAll(tempPath);
            assetPaths.Add(tempPath);
            console.WriteLine(string.Format(
              Messages.COVERAGE_DYNAMIC_REPORTING_FROM_ZIP, dynamicPath), MessageSeverity.NORMAL);
          }
        }
        else if (Directory.Exists(dynamicPath))
        {
          // The directory itself is passed on. Each .data archive directly inside it, but not in
          // subdirectories, is also extracted into its own temp subfolder named after the archive;
          // for example, run1.data goes to <temp>\run1.
          assetPaths.Add(dynamicPath);
          console.WriteLine(string.Format(
            Messages.COVERAGE_DYNAMIC_REPORTING_FROM_DIR, dynamicPath), MessageSeverity.NORMAL);
          string[] assets = Directory.GetFiles(dynamicPath, "*.data");
          if (assets.Length > 0)
          {
            tempPath = DirectoryUtil.PrepareTempDirectory();
            if (!String.IsNullOrEmpty(tempPath))
            {
              foreach (string filePath in assets.Where( 
                x => !String.IsNullOrEmpty(x)))
              {
                try
                {
                  string dest = Path.Combine(tempPath, Path.GetFileNameWithoutExtension(filePath));
                  console.WriteLine(string.Format(
                    Messages.COVERAGE_EXTRACTING_ARCHIVE, Path.GetFileName(filePath)), MessageSeverity.NORMAL);
                  // Existing files at the destination are overwritten without prompting.
                  using (ZipFile zip = new ZipFile(filePath)) zip.ExtractAll(dest, ExtractExistingFileAction.OverwriteSilently);
                  console.WriteLine(string.Format(
                    Messages.COVERAGE_DYNAMIC_REPORTING_FROM_DIR, dest), MessageSeverity.NORMAL);
                  assetPaths.Add(dest);
                }
                catch (Exception ex)
                {
                  // A bad archive is reported and skipped; the remaining archives are still
                  // extracted, and the directory itself stays in the asset list.
                  console.WriteLine(string.Format(
                    Messages.COVERAGE_EXTRACTING_FAILED, filePath), MessageSeverity.ERROR);
                  LOG.Error("Problem with dynamic coverage archive extraction.", ex);
                }
              }
            }
          }
        }
        else
        {
          console.WriteLine(Messages.COVERAGE_DYNAMIC_INVALID_PATH, MessageSeverity.ERROR);
        }

        // Success needs at least one asset path, and all paths go to the listener in one call.
        if (assetPaths.Count > 0)
        {
          listener.ComputeDynamicCoverage(assetPaths.ToArray());
          return true;
        }
      }
      finally
      {
        progress.Done();
      }
      return false;
    }
  }
}
