// Stand-in for the engine communicator's common part: message listeners per message class, and the
// exchange of messages over a stream, each a 4-byte big-endian length and a BinaryFormatter payload.
// Listeners are called on the reader thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;

namespace com.velvevio.dottest.communicator
{
    public interface ICommunicatorMessageListener
    {
        void onMessageReceived(object sender, MessageReceivedEventArgs args);
    }

    public sealed class MessageReceivedEventArgs : EventArgs
    {
        private readonly AbstractMessage _message;

        public MessageReceivedEventArgs(AbstractMessage message)
        {
            _message = message;
        }

        public AbstractMessage getMessage()
        {
            return _message;
        }
    }

    public abstract class AbstractCommunicator
    {
        private readonly Dictionary<Type, List<ICommunicatorMessageListener>> _listeners = new Dictionary<Type, List<ICommunicatorMessageListener>>();
        private readonly object _writeLock = new object();
        private Stream _stream;

        public void addMessageReceivedEventListener(java.lang.Class messageClass, ICommunicatorMessageListener listener)
        {
            lock (_listeners)
            {
                if (!_listeners.TryGetValue(messageClass.Type, out var list))
                {
                    _listeners[messageClass.Type] = list = new List<ICommunicatorMessageListener>();
                }
                list.Add(listener);
            }
        }

        public void removeMessageReceivedEventListener(java.lang.Class messageClass, ICommunicatorMessageListener listener)
        {
            lock (_listeners)
            {
                if (_listeners.TryGetValue(messageClass.Type, out var list))
                {
                    list.Remove(listener);
                }
            }
        }

        public void sendMessage(AbstractMessage message)
        {
            if (_stream == null)
            {
                throw new InvalidOperationException("Not connected: cannot send " + message);
            }
            var payload = new MemoryStream();
            new BinaryFormatter().Serialize(payload, message);
            int length = (int)payload.Length;
            lock (_writeLock)
            {
                _stream.Write(new[] { (byte)(length >> 24), (byte)(length >> 16), (byte)(length >> 8), (byte)length }, 0, 4);
                payload.WriteTo(_stream);
                _stream.Flush();
            }
        }

        public virtual void dispose()
        {
            _stream?.Dispose();
        }

        // Starts reading the messages that arrive on the connected stream.
        protected void Attach(Stream stream)
        {
            _stream = stream;
            new Thread(ReadMessages) { IsBackground = true, Name = GetType().Name + " reader" }.Start();
        }

        protected virtual bool IsSupported(Type messageType)
        {
            return true;
        }

        // Called when the other side has gone.
        protected virtual void OnDisconnected()
        {
        }

        private void ReadMessages()
        {
            try
            {
                var header = new byte[4];
                while (ReadFully(header))
                {
                    var payload = new byte[(header[0] << 24) | (header[1] << 16) | (header[2] << 8) | header[3]];
                    if (!ReadFully(payload))
                    {
                        break;
                    }
                    Dispatch((AbstractMessage)new BinaryFormatter().Deserialize(new MemoryStream(payload)));
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                logging.Log.log("Connection closed: " + e.Message);
            }
            OnDisconnected();
        }

        private bool ReadFully(byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int count = _stream.Read(buffer, read, buffer.Length - read);
                if (count <= 0)
                {
                    return false;
                }
                read += count;
            }
            return true;
        }

        private void Dispatch(AbstractMessage message)
        {
            if (!IsSupported(message.GetType()))
            {
                logging.Log.log("Message not in the protocol, ignored: " + message.GetType().FullName);
                return;
            }
            ICommunicatorMessageListener[] listeners;
            lock (_listeners)
            {
                listeners = _listeners.TryGetValue(message.GetType(), out var list) ? list.ToArray() : new ICommunicatorMessageListener[0];
            }
            foreach (var listener in listeners)
            {
                try
                {
                    listener.onMessageReceived(this, new MessageReceivedEventArgs(message));
                }
                catch (Exception e)
                {
                    logging.Log.log("Listener of " + message.GetType().Name + " failed: " + e);
                }
            }
        }
    }
}
