// Stand-in for the engine communicator's listener of the engine's connection.
using com.velvevio.dottest.common;

namespace com.velvevio.dottest.communicator.server
{
    public interface IClientConnectedEventListener
    {
        void onClientConnected(object sender, JavaEventArgs args);
    }
}
