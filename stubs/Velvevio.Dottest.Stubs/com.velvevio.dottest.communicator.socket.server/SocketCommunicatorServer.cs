// Stand-in for the engine communicator's server: listens on 127.0.0.1 at a free port for the
// engine to connect, then exchanges the protocol's messages with it.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using com.velvevio.dottest.common;
using com.velvevio.dottest.communicator.server;

namespace com.velvevio.dottest.communicator.socket.server
{
    public class SocketCommunicatorServer : AbstractCommunicator
    {
        private readonly HashSet<Type> _protocol = new HashSet<Type>();
        private readonly List<IClientConnectedEventListener> _clientListeners = new List<IClientConnectedEventListener>();
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private TcpClient _client;

        public SocketCommunicatorServer(java.lang.Iterable messages)
        {
            for (var iterator = messages.iterator(); iterator.hasNext();)
            {
                _protocol.Add(((java.lang.Class)iterator.next()).Type);
            }
        }

        public void addClientConnectedEventListener(IClientConnectedEventListener listener)
        {
            lock (_clientListeners)
            {
                _clientListeners.Add(listener);
            }
        }

        public void removeClientConnectedEventListener(IClientConnectedEventListener listener)
        {
            lock (_clientListeners)
            {
                _clientListeners.Remove(listener);
            }
        }

        public void startServer()
        {
            _listener.Start(1);
            new Thread(AcceptClient) { IsBackground = true, Name = "Communicator server" }.Start();
        }

        public int getPortNumber()
        {
            return ((IPEndPoint)_listener.LocalEndpoint).Port;
        }

        public override void dispose()
        {
            _listener.Stop();
            base.dispose();
            _client?.Close();
        }

        protected override bool IsSupported(Type messageType)
        {
            return _protocol.Contains(messageType);
        }

        private void AcceptClient()
        {
            try
            {
                _client = _listener.AcceptTcpClient();
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                logging.Log.log("Communicator server stopped before a client connected: " + e.Message);
                return;
            }
            _listener.Stop();
            logging.Log.log("Client connected from " + _client.Client.RemoteEndPoint);
            Attach(_client.GetStream());
            IClientConnectedEventListener[] listeners;
            lock (_clientListeners)
            {
                listeners = _clientListeners.ToArray();
            }
            foreach (var listener in listeners)
            {
                listener.onClientConnected(this, new JavaEventArgs());
            }
        }
    }
}
