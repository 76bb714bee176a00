/*
 * Copies the static coverage XML produced by analysis to a requested file. When no target is
 * given, or an existing target cannot be deleted, it instead writes a timestamped file in the
 * default static coverage directory shared with CoverageImporter. In either case the scope file,
 * when exactly one was used, is copied next to the coverage file. File and directory access goes
 * through overridable proxy factories.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Velvevio.Dottest.Common;
using Velvevio.Dottest.Common.Api.Console;
using Velvevio.Dottest.Logging;
using Velvevio.Dottest.Net20.Wrappers;
using Velvevio.Dottest.Tool.App.Resources;
using Velvevio.Dottest.Tool.IISManager.RESTService;
using Velvevio.Dottest.Foundation.IO;

namespace Velvevio.Dottest.Tool.App.Coverage
{
  /// <summary>
  /// Saving static coverage file to external location.
  /// </summary>
  internal class ExportedStaticCoverageReporter
  {
    private static readonly ILog LOG = Log.Get( typeof(ExportedStaticCoverageReporter) );

    /// <summary>
    /// Exporting static coverage data command.
    /// </summary>
    /// <param name="staticCoveragePath">Path of static data created by analyze command</param>
    /// <param name="targetStaticCoverageXmlPath">Path to destination when data will be exported</param>
    /// <param name="scopeFiles">Scope file used during analysis</param>
    /// <param name="console">Outputting data and errors</param>
    public void ExportStaticCoverageInformation( string staticCoveragePath,
                                                 string targetStaticCoverageXmlPath, IList<string> scopeFiles,
                                                 ILeveledConsole console )
    {
      // The target path is resolved first, and an empty result sends the export to the default
      // location.
      targetStaticCoverageXmlPath = Velvevio.Dottest.Tool.Common.IO.PathUtil.Resolve( targetStaticCoverageXmlPath );
      if ( !String.IsNullOrEmpty( targetStaticCoverageXmlPath ) )
      {
        IFile targetFile = CreateFileProxy( targetStaticCoverageXmlPath );

        // An existing target is deleted before copying. If deletion throws, the export goes to the
        // default location instead and the requested target is left in place.
        if ( targetFile.IsExisting )
        {
          try
          {
            console.WriteLine( string.Format(
              Messages.STATIC_COV_FILE_EXISTS, targetStaticCoverageXmlPath ) ); //Already existing file will be overridden.
            targetFile.Delete();
          }
          catch ( Exception e )
          {
            console.WriteLine( Messages.STATIC_COV_FILE_DELETE_FAIL );
            LOG.Error( "Failed to delete static coverage information file: " + e );
            LOG.Error( "Falling back to default location." );
            ExportStaticCoverageInfoToDefaultLocation( staticCoveragePath, scopeFiles, console );
            return;
          }
        }

        // The scope file is copied into the target's parent directory before the coverage file
        // itself, which is copied with overwrite enabled.
        ExportStaticCoverageScopeFile( targetFile.GetParentDirectory(), scopeFiles, console );
        CreateFileProxy( staticCoveragePath ).Copy( targetFile, true );
        console.WriteLine( string.Format( Messages.STATIC_COV_FILE_SAVING_FILE, targetFile.Path ) );
      }
      else
      {
        ExportStaticCoverageInfoToDefaultLocation( staticCoveragePath, scopeFiles, console );
      }
    }

    /// <summary>
    /// Subclasses can override the two factory methods to supply other IFile and IDirectory
    /// implementations.
    /// </summary>
    protected virtual IFile CreateFileProxy( string path )
    {
      return FileSystemFactory.CreateFileProxy( path );
    }

    protected virtual IDirectory CreateDirectoryProxy( string path )
    {
      return FileSystemFactory.CreateDirectoryProxy( path );
    }

    private string ExportStaticCoverageInfoToDefaultLocation( string staticCoveragePath,
                                                              IList<string> scopeFiles, ILeveledConsole console )
    {
      //Creates directory if it does not exist
      IDirectory defaultDir = CreateDirectoryProxy( CoverageImporter.GetDefaultStaticCoverageDir() );
      // A failure to create the directory is only logged, and the method continues.
      if ( !defaultDir.IsExisting )
      {
        try
        {
          defaultDir.Create();
        }
        catch ( Exception e )
        {
          LOG.Error( "Error when creating coverage directory: " + defaultDir, e );
        }
      }

      //Fill the target file name.
      string coverageFileName = "static_coverage_" + DateTime.Now.ToString( "yyyyMMdd_HHmm" ) +
                                "_" + SessionNumerator.ComputeSessionNumerator( defaultDir.Path ) + ".xml";
      // The file name joins the local time, to the minute, with the number SessionNumerator
      // computes for the directory, giving static_coverage_<yyyyMMdd>_<HHmm>_<n>.xml. Exports made
      // within one minute are told apart only by that number.
      string targetFilePath = Path.Combine( defaultDir.Path, coverageFileName );

      //Copies the file.
      IFile staticCoverageFile = CreateFileProxy( staticCoveragePath );
      try
      {
        staticCoverageFile.Copy( targetFilePath, true );
      }
      catch ( Exception ex )
      {
        LOG.Error( "Exception while copying static coverage results file " + staticCoveragePath + " to " + targetFilePath + ". Skipping copying.", ex );
        // A failed copy leaves the source path as the location that is reported and returned.
        targetFilePath = staticCoveragePath;
      }

      console.WriteLine( string.Format( Messages.STATIC_COV_FILE_SAVING_FILE, targetFilePath ) );

      // Here the scope file is copied after the coverage file, into the default directory.
      ExportStaticCoverageScopeFile( defaultDir, scopeFiles, console );

      // Returns the same path that was printed to the console: either the new copy, or the source
      // if copying failed.
      return targetFilePath;
    }

    private void ExportStaticCoverageScopeFile( IDirectory targetDir, IList<string> scopeFiles, ILeveledConsole console )
    {
      string scopeFilePath = null;
      // Only exactly one scope file is copied; zero files, several files or a null list only log
      // errors.
      if ( scopeFiles != null && scopeFiles.Count == 1 )
      {
        scopeFilePath = scopeFiles.First();
        if ( !String.IsNullOrEmpty( scopeFilePath ) )
        {
          IFile scopeFileSource = CreateFileProxy( scopeFilePath );
          IFile scopeFileDestination = CreateFileProxy( Path.Combine( targetDir.Path, scopeFileSource.NameWithExtension ) );

          try
          {
            scopeFileSource.Copy( scopeFileDestination, true );
          }
          catch ( Exception e )
          {
            LOG.Error( string.Format( "Exception while copying static coverage scope file {0} to {1}. Skipping copying.",
                                      scopeFileSource.Path, scopeFileDestination ), e );
            // On copy failure the message below names the source file rather than a destination.
            scopeFileDestination = scopeFileSource;
          }
          console.WriteLine( string.Format( Messages.SCOPE_INSTR_SAVING_FILE, scopeFileDestination ) );
        }
        else
        {
          LOG.Error( "Coverage scope file has not been resolved. It will not be copied to output static coverage directory." );
        }
      }
      else
      {
        LOG.Error( "Coverage scope files found: " + (scopeFiles != null ? scopeFiles.Count.ToString() : "null") +
          ", but expected single scope file." );
        LOG.Error( "No scope file will be used for static coverage export." );
      }
    }
  }
}
