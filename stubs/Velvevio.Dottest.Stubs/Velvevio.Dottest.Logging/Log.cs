// Stand-in for the maker's Velvevio.Dottest.Logging library: named loggers that write,
// at or above the current level, through the file writer the program sets.
using System;

namespace Velvevio.Dottest.Logging
{
    public enum LogLevel
    {
        ALL,
        Trace,
        Debug,
        Info,
        Warn,
        Error
    }

    public static class Level
    {
        public const LogLevel TRACE = LogLevel.Trace;
    }

    public interface ILog
    {
        LogLevel Level { get; }

        void Debug(string message);
        void Debug(string message, Exception exception);
        void Info(string message);
        void Info(string message, Exception exception);
        void Warn(string message);
        void Warn(string message, Exception exception);
        void Error(string message);
        void Error(string message, Exception exception);
    }

    public static class Log
    {
        internal static LogLevel Threshold { get; set; } = LogLevel.Info;

        public static FileLoggerWriter Writer { get; set; }

        public static ILog Get(Type type)
        {
            return new NamedLog(type.FullName);
        }

        public static ILog Get(string name)
        {
            return new NamedLog(name);
        }

        private sealed class NamedLog : ILog
        {
            private readonly string _name;

            internal NamedLog(string name)
            {
                _name = name;
            }

            public LogLevel Level => Threshold;

            public void Debug(string message) => Write(LogLevel.Debug, message, null);
            public void Debug(string message, Exception exception) => Write(LogLevel.Debug, message, exception);
            public void Info(string message) => Write(LogLevel.Info, message, null);
            public void Info(string message, Exception exception) => Write(LogLevel.Info, message, exception);
            public void Warn(string message) => Write(LogLevel.Warn, message, null);
            public void Warn(string message, Exception exception) => Write(LogLevel.Warn, message, exception);
            public void Error(string message) => Write(LogLevel.Error, message, null);
            public void Error(string message, Exception exception) => Write(LogLevel.Error, message, exception);

            private void Write(LogLevel level, string message, Exception exception)
            {
                if (level >= Threshold)
                {
                    Writer?.Write(level, _name, message, exception);
                }
            }
        }
    }
}

namespace Velvevio.Dottest.Logging
{
    // The level below which log entries are dropped.
    public sealed class VelvevioTestLogLevelFilter
    {
        public static VelvevioTestLogLevelFilter Instance { get; } = new VelvevioTestLogLevelFilter();

        public LogLevel Level => Log.Threshold;

        public void ChangeLogLevel(LogLevel level)
        {
            Log.Threshold = level;
        }
    }
}
