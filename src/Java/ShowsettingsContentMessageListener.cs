/*
 * Collects the content of show-settings messages sent by the Java process and exposes it as
 * Content. Content stays null until such a message arrives. Any other message type only logs an
 * error.
 */
using com.velvevio.dottest.communicator;
using com.velvevio.dottest.messages.localsettings;
using Velvevio.Dottest.Logging;

namespace Velvevio.Dottest.Tool.App.Java
{
    internal class ShowsettingsContentMessageListener : ICommunicatorMessageListener
    {
        private static readonly ILog LOG = Log.Get(typeof(ShowsettingsContentMessageListener));
        
        public string Content { get; private set; }

        public void onMessageReceived(object obj, MessageReceivedEventArgs args)
        {
            var message = args.getMessage();
            
            if (message is ShowsettingsContentMessage)
            {
                // A later message replaces the earlier content, so Content holds the most recent
                // one.
                Content = ((ShowsettingsContentMessage)message).getContent();
            }
            else
            {
                LOG.Error($"Message: {message.GetType().FullName} is not supported.");
            }
        }
    }
}
