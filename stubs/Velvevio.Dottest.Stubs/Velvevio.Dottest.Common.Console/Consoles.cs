// Stand-in for the maker's console implementations: standard output, the log file,
// a stream, several at once, and the leveled console over them.
using System.Collections.Generic;
using System.IO;
using System.Text;
using Velvevio.Dottest.Common.Api.Console;
using Velvevio.Dottest.Logging;

namespace Velvevio.Dottest.Common.Console
{
    public sealed class StandardConsole : IConsole
    {
        public void Write(string text) => global::System.Console.Write(text);

        public void WriteLine(string text) => global::System.Console.WriteLine(text);
    }

    public sealed class StreamConsole : IConsole
    {
        private readonly TextWriter _writer;

        public StreamConsole(TextWriter writer)
        {
            _writer = writer;
        }

        public void Write(string text) => _writer.Write(text);

        public void WriteLine(string text) => _writer.WriteLine(text);
    }

    // Writes what the console shows into the log, a line an entry.
    public sealed class LogFileConsole : IConsole
    {
        private static readonly ILog LOG = Log.Get("Console");
        private readonly StringBuilder _pending = new StringBuilder();

        public void Write(string text)
        {
            _pending.Append(text);
        }

        public void WriteLine(string text)
        {
            _pending.Append(text);
            LOG.Info(_pending.ToString());
            _pending.Clear();
        }
    }

    public sealed class AggregatedConsole : IConsole
    {
        private readonly IEnumerable<IConsole> _consoles;

        public AggregatedConsole(IEnumerable<IConsole> consoles)
        {
            _consoles = consoles;
        }

        public void Write(string text)
        {
            foreach (var console in _consoles)
            {
                console.Write(text);
            }
        }

        public void WriteLine(string text)
        {
            foreach (var console in _consoles)
            {
                console.WriteLine(text);
            }
        }
    }

    public sealed class LeveledConsole : ILeveledConsole
    {
        private readonly IConsole _console;

        public LeveledConsole(IConsole console)
        {
            _console = console;
        }

        public MessageSeverity Verbosity { get; set; } = MessageSeverity.Low;

        public void Write(string text) => Write(text, MessageSeverity.Normal);

        public void WriteLine(string text) => WriteLine(text, MessageSeverity.Normal);

        public void Write(string text, MessageSeverity severity)
        {
            if (severity >= Verbosity)
            {
                _console.Write(text);
            }
        }

        public void WriteLine(string text, MessageSeverity severity)
        {
            if (severity >= Verbosity)
            {
                _console.WriteLine(text);
            }
        }

        public void Info(string text, MessageSeverity severity) => WriteLine(text, severity);

        public void Warn(string text, MessageSeverity severity) => WriteLine(text, severity);

        public void Error(string text) => WriteLine(text, MessageSeverity.Error);

        public void Error(string text, MessageSeverity severity) => WriteLine(text, severity);
    }
}
