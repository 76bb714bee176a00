// Stand-in for the maker's console API: plain consoles, and the leveled console that
// drops messages below its verbosity.
namespace Velvevio.Dottest.Common.Api.Console
{
    public enum MessageSeverity
    {
        Low = 0,
        DIAG = Low,
        Normal = 1,
        NORMAL = Normal,
        Info = Normal,
        INFO = Normal,
        High = 2,
        Warn = High,
        WARN = High,
        Warning = High,
        SETUP_WARNING = High,
        Error = 3,
        ERROR = Error
    }

    public interface IConsole
    {
        void Write(string text);
        void WriteLine(string text);
    }

    public interface ILeveledConsole : IConsole
    {
        MessageSeverity Verbosity { get; set; }

        void Write(string text, MessageSeverity severity);
        void WriteLine(string text, MessageSeverity severity);
        void Info(string text, MessageSeverity severity);
        void Warn(string text, MessageSeverity severity);
        void Error(string text);
        void Error(string text, MessageSeverity severity);
    }
}

namespace Velvevio.Dottest.Common.Api.Console
{
    // The kind of a message an analyzer posts to the console.
    public enum MessageType
    {
        Message,
        Problem
    }
}
