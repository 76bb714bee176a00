// Stand-in for the maker's command-line program base: log set-up, parsing of the command line
// into its interface class T, the usage text, and the hand-over to the program's own work.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using Velvevio.Dottest.CommandLine.Attributes;
using Velvevio.Dottest.Common.Primitives.Directories;
using Velvevio.Dottest.Foundation.ReturnCodes;
using Velvevio.Dottest.Logging;

namespace Velvevio.Dottest.CommandLine.Common
{
    public abstract class AbstractCommandLineProgram<T> where T : AbstractCommandLine, new()
    {
        private static readonly ILog LOG = Log.Get("CommandLine");

        protected AbstractCommandLineProgram(string applicationName)
        {
            ApplicationName = applicationName;
        }

        public string ApplicationName { get; }

        // When false, the parsed command line is written to the log.
        public bool DisableCommandlineLog { get; set; }

        public void Initialize()
        {
            Log.Writer = new FileLoggerWriter(Path.Combine(
                DotTestDirectoriesManagerSingleton.Instance.GetToolDataDirectory(ApplicationName), ApplicationName + ".log.txt"));
            InitializeLog();
            InitializeConsole();
        }

        // Parses the arguments and does the program's work; a wrong command line is reported
        // with a usage hint before anything else starts. Returns the exit code.
        public int Run(ICollection<string> args)
        {
            T commandLine;
            try
            {
                commandLine = GetCommandLine(args);
            }
            catch (CommandLineException e)
            {
                LOG.Error("Invalid command line: " + e.Message);
                Console.Error.WriteLine("Invalid command line: " + e.Message);
                Console.Error.WriteLine("Use -help to see the usage.");
                DottestcliReturnCode.Instance.SetReturnCode(DottestcliReturnCodes.InvalidCommandLine);
                return (int)DottestcliReturnCode.Instance.ReturnCode;
            }
            if (!DisableCommandlineLog)
            {
                var builder = new ParagraphsBuilder();
                commandLine.GetValues().AppendCurrentInvocation(builder, null);
                LOG.Info(builder.ToString().Trim());
            }
            return Execute(commandLine);
        }

        public T GetCommandLine(ICollection<string> args)
        {
            return AbstractCommandLine.Parse<T>(args);
        }

        // The program's work on the parsed command line; returns the exit code.
        protected abstract int Execute(T commandLine);

        protected virtual void InitializeLog()
        {
        }

        protected virtual void InitializeConsole()
        {
        }

        protected virtual void AppendAdditionalHelpInformation(ParagraphsBuilder builder)
        {
        }

        // Each visible sub-schema by priority with its description, then its visible switches by priority.
        protected string GetUsage()
        {
            var builder = new ParagraphsBuilder();
            var schema = CommandLineSchema.Of(typeof(T));
            foreach (var subSchema in schema.SubSchemas.Where(s => !s.Details.Hidden))
            {
                builder.AppendParagraph(Text(subSchema.Details.DescriptionKey, subSchema.Details.ResourceManagerType));
                foreach (var member in subSchema.Members.Where(m => !m.Attribute.Hidden && !m.Attribute.Obsolete).OrderBy(m => m.Attribute.Priority))
                {
                    string usage = "  -" + member.Name + (member.Attribute.SymbolicName == null ? string.Empty : " " + member.Attribute.SymbolicName);
                    builder.AppendLine(usage.PadRight(32) + " " + Text(member.Attribute.Description, member.Attribute.ResourceManagerType));
                }
            }
            AppendAdditionalHelpInformation(builder);
            return builder.ToString();
        }

        private static string Text(string key, Type resourceManagerType)
        {
            var manager = resourceManagerType?.GetProperty("ResourceManager", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                ?.GetValue(null) as ResourceManager;
            return manager?.GetString(key) ?? key ?? string.Empty;
        }
    }
}
