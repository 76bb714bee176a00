// Stand-in for the engine protocol's console messages: text the engine asks dottestcli to print, with its severity.
using System;
using com.velvevio.dottest.communicator;

namespace com.velvevio.dottest.messages.console
{
    [Serializable]
    public enum ConsoleMessageSeverity
    {
        LOW,
        NORMAL,
        HIGH
    }

    // Text printed as it is.
    [Serializable]
    public class ConsoleWriteMessage : AbstractMessage
    {
        private readonly string _message;
        private readonly ConsoleMessageSeverity _severity;

        public ConsoleWriteMessage(string message, ConsoleMessageSeverity severity)
        {
            _message = message;
            _severity = severity;
        }

        public string getMessage()
        {
            return _message;
        }

        public ConsoleMessageSeverity getSeverity()
        {
            return _severity;
        }
    }

    // Text printed as whole lines.
    [Serializable]
    public class ConsoleWriteLnMessage : AbstractMessage
    {
        private readonly string _message;
        private readonly ConsoleMessageSeverity _severity;

        public ConsoleWriteLnMessage(string message, ConsoleMessageSeverity severity)
        {
            _message = message;
            _severity = severity;
        }

        public string getMessage()
        {
            return _message;
        }

        public ConsoleMessageSeverity getSeverity()
        {
            return _severity;
        }
    }
}
