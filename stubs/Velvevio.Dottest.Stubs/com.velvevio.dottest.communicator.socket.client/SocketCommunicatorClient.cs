// Stand-in for the engine communicator's client, the side the engine connects with.
using System;
using System.Net;
using System.Net.Sockets;

namespace com.velvevio.dottest.communicator.socket.client
{
    public class SocketCommunicatorClient : AbstractCommunicator
    {
        private readonly TcpClient _client = new TcpClient();

        public event EventHandler Disconnected;

        public void connect(int port)
        {
            _client.Connect(IPAddress.Loopback, port);
            Attach(_client.GetStream());
        }

        public override void dispose()
        {
            base.dispose();
            _client.Close();
        }

        protected override void OnDisconnected()
        {
            Disconnected?.Invoke(this, EventArgs.Empty);
        }
    }
}
