/*
 * Produces a copy of a tool command line in which the values of the repeated "property" switch and
 * the single "encodepass" switch are replaced by what the Java process returns for them. Both
 * value sets go out in one request, and the response's settings and values lists are written back
 * into the copy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.velvevio.dottest.messages.localsettings;
using Velvevio.Dottest.Common;
using Velvevio.Dottest.CommandLine;
using Velvevio.Dottest.Common.Progress;
using Velvevio.Dottest.Logging;

namespace Velvevio.Dottest.Tool.App.CommandLine
{
  internal class CommandLineAnonymizer
  {
    private static ILog LOG = Log.Get( typeof( CommandLineAnonymizer ) );

    private readonly DottestJavaProcess _javaProcess;

    internal CommandLineAnonymizer(DottestJavaProcess javaProcess)
    {
      _javaProcess = javaProcess;
    }

    public ToolCommandLineInterface AnonymizeSensitiveSettings(ToolCommandLineInterface cmdline)
    {
      ToolCommandLineInterface anonymizedCmdline = new ToolCommandLineInterface( cmdline );
      CommandLineSwitchesValues values = anonymizedCmdline.GetValues();

      IList<object> settings = values.GetMultipleValues( "property" );
      object passwordEncryption = values.GetSingleValue( "encodepass" );

      // With nothing to anonymize, the copy is returned without contacting the Java process.
      if ((settings == null || !settings.Any()) && passwordEncryption == null)
        return anonymizedCmdline;

      IEnumerable<string> settingEntries = settings == null ? Enumerable.Empty<string>() : settings.Select( p => (string) p );
      IEnumerable<string> passwordEncryptionEntries = passwordEncryption == null ? Enumerable.Empty<string>() : new[] { (string)passwordEncryption };
      SensitiveSettingsAnonymizeResponseMessage response = SendAnonymizationRequest( settingEntries,
        passwordEncryptionEntries );

      // A null response returns the copy with its values unchanged, after logging the failure.
      if (response == null)
      {
        LOG.Error( "Failed to anonymize settings." );
        return anonymizedCmdline;
      }

      if ( settings != null )
      {
        // The response's settings list replaces the whole "property" value list, in the order
        // returned.
        List<object> processedSettings = response.getSettings().toArray().ToList();
        values.SetMultipleValues( "property", processedSettings );
      }

      if ( passwordEncryption != null )
      {
        // Only one password value is sent, so the first returned value is taken as its
        // replacement.
        object processedPassword = response.getValues().toArray().First();
        values.SetSingleValue( "encodepass", processedPassword );
      }

      return anonymizedCmdline;
    }

    private SensitiveSettingsAnonymizeResponseMessage SendAnonymizationRequest(
      IEnumerable<string> settings, IEnumerable<string> values)
    {

      SensitiveSettingsAnonymizeRequestMessage message =
        new SensitiveSettingsAnonymizeRequestMessage();

      foreach(string entry in settings)
      {
        message.getSettings().add(entry);
      }

      foreach (string value in values)
      {
        message.getValues().add(value);
      }

      // The timeout in seconds is read from a registry switch and defaults to 300, that is, five
      // minutes.
      TimeSpan timeout = TimeSpan.FromSeconds(
        RegistrySwitchesManager.GetRegistrySwitch(
        "DotTest_Dtp", "SensitiveSettingsAnonymizeRequestTimeoutSec", true, 300 ) );

      return _javaProcess.SendRequestWaitForResponse<
        SensitiveSettingsAnonymizeRequestMessage, SensitiveSettingsAnonymizeResponseMessage>(
        message, timeout, DummyProgress.Instance );
    }
  }
}
