// Stand-in for the engine protocol's progress messages: the ticks of a request's progress, the
// engine's keep-alive ping, and progress text for the console.
using System;
using com.velvevio.dottest.communicator;
using com.velvevio.dottest.messages.console;

namespace com.velvevio.dottest.messages.progress
{
    // A tick of the progress of the request with the same progress identifier.
    [Serializable]
    public class ProgressTickMessage : AbstractProgressMessage
    {
        private readonly int _percentage;
        private readonly string _message;
        private ConsoleMessageSeverity _severity;

        public ProgressTickMessage(int percentage, string message, ConsoleMessageSeverity severity)
        {
            _percentage = percentage;
            _message = message;
            _severity = severity;
        }

        public int getPercentage()
        {
            return _percentage;
        }

        public string getMessage()
        {
            return _message;
        }

        public ConsoleMessageSeverity getSeverity()
        {
            return _severity;
        }

        public void setSeverity(ConsoleMessageSeverity severity)
        {
            _severity = severity;
        }
    }

    // The engine is still working: extends the wait for a response.
    [Serializable]
    public class ProgressPingMessage : AbstractMessage
    {
    }

    [Serializable]
    public class ProgressMessageMessage : AbstractMessage
    {
        private readonly string _message;
        private ConsoleMessageSeverity _severity;

        public ProgressMessageMessage(string message, ConsoleMessageSeverity severity)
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

        public void setSeverity(ConsoleMessageSeverity severity)
        {
            _severity = severity;
        }
    }
}
