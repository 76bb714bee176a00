/*
 * Receives messages that the Java process sends through the communicator and writes them to the
 * leveled console. Plain writes, line writes and progress messages are each shifted right by seven
 * spaces, and their Java console severity is mapped to a message severity by adapt. Progress
 * messages about refreshing local rules are first lowered to LOW severity unless they end in "%".
 * Any other message type is not shown, and an error is logged instead.
 */
using System;
using com.velvevio.dottest.communicator;
using com.velvevio.dottest.messages.console;
using com.velvevio.dottest.messages.progress;
using Velvevio.Dottest.Common.Api.Console;
using Velvevio.Dottest.Logging;

namespace Velvevio.Dottest.Tool.App.Java
{
    internal class CommunicatorConsoleMessageListener : ICommunicatorMessageListener
    {
        private static readonly ILog LOG = Log.Get(typeof(CommunicatorConsoleMessageListener));

        private readonly ILeveledConsole _console;

        public CommunicatorConsoleMessageListener(ILeveledConsole console)
        {
            _console = console;
        }

        public void onMessageReceived(object obj, MessageReceivedEventArgs mrea)
        {
            var message = mrea.getMessage();

            if (message is ConsoleWriteMessage)
            {
                var write = (ConsoleWriteMessage)message;
                // A plain write gets a fixed seven-space prefix and is not split into lines.
                _console.Write("       " + write.getMessage(),
                    adapt(write.getSeverity()));
                return;
            }
            if (message is ConsoleWriteLnMessage)
            {
                var writeLn = (ConsoleWriteLnMessage)message;
                var text = writeLn.getMessage();
                // A null text writes nothing. Otherwise the text is trimmed, so leading and
                // trailing blank lines are dropped before the split.
                if (text != null)
                {
                    foreach (var line in text.Trim().Split(new[] { Environment.NewLine }, StringSplitOptions.None))
                    {
                        // PadLeft(7 + line.Length) always adds exactly seven spaces: "abc" pads to
                        // width 10 as "       abc".
                        _console.WriteLine(line.PadLeft(7 + line.Length), adapt(writeLn.getSeverity()));
                    }
                }
                return;
            }
            if (message is ProgressMessageMessage)
            {
                var progressMessage = (ProgressMessageMessage)message;
                 
                // The filter may change the message's severity, so it has to run before adapt
                // reads that severity on the next line.
                LocalRulesMessageFilter(progressMessage);
                 _console.WriteLine(progressMessage.getMessage().PadLeft(7 + progressMessage.getMessage().Length), adapt(progressMessage.getSeverity()));
                
                return;
            }

            LOG.Error($"Message: {message.GetType().FullName} is not supported.");
        }

        private void LocalRulesMessageFilter(ProgressMessageMessage progressMessage) 
        {
            var messageText = progressMessage.getMessage().Trim();
            // A line such as "Refreshing local rules: 40%" keeps its severity, while one with no
            // trailing "%" becomes LOW and so shows as DIAG.
            if (messageText.StartsWith("Refreshing local rules:") && !messageText.EndsWith("%"))
            {
                progressMessage.setSeverity(ConsoleMessageSeverity.LOW);
            }
        }

        /// <summary>
        /// Maps LOW to DIAG, NORMAL to INFO and HIGH to WARN. Any other value falls back to DIAG.
        /// </summary>
        public static MessageSeverity adapt(ConsoleMessageSeverity severity)
        {
            if (severity == ConsoleMessageSeverity.LOW)
            {
                return MessageSeverity.DIAG;
            }
            if (severity == ConsoleMessageSeverity.NORMAL)
            {
                return MessageSeverity.INFO;
            }
            if (severity == ConsoleMessageSeverity.HIGH)
            {
                return MessageSeverity.WARN;
            }
            return MessageSeverity.DIAG;
        }
    }
}
