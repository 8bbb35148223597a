// Stand-in for the game's chat server: a TCP server on 127.0.0.1 that relays every message it gets
// to all connected clients (the sender too), with no chat rules.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ChatServer
{
    /// <summary>
    /// Messages are framed as the client's Server class frames them: a 4-byte big-endian length,
    /// then that many bytes of UTF-8 JSON. Each message is written back, framed the same way and in
    /// one piece, to every client connected at that moment.
    /// </summary>
    public class StandInChatServer
    {
        /// <summary>
        /// Longer frames are taken for garbage and drop the connection.
        /// </summary>
        public const int MaxMessageSize = 1 << 20;

        private readonly object _lock = new object();
        private readonly List<TcpClient> _clients = new List<TcpClient>();
        private TcpListener _listener;
        private Thread _acceptThread;

        /// <summary>
        /// The bound port; 0 before Start.
        /// </summary>
        public int Port { get; private set; }

        /// <summary>
        /// Write each relayed message to the console (the console program sets it).
        /// </summary>
        public bool LogMessages { get; set; }

        /// <summary>
        /// Listens on 127.0.0.1:port (0 picks a free port) and returns the bound port.
        /// </summary>
        public int Start(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            _acceptThread = new Thread(AcceptLoop) { IsBackground = true, Name = "ChatServer accept" };
            _acceptThread.Start();
            return Port;
        }

        public void Stop()
        {
            if (_listener == null)
                return;
            _listener.Stop();
            _listener = null;
            lock (_lock)
            {
                foreach (var client in _clients)
                    client.Close();
                _clients.Clear();
            }
            if (_acceptThread != null)
                _acceptThread.Join(1000);
            _acceptThread = null;
        }

        private void AcceptLoop()
        {
            var listener = _listener;
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                client.NoDelay = true;
                lock (_lock)
                    _clients.Add(client);
                new Thread(() => ReadLoop(client)) { IsBackground = true, Name = "ChatServer client" }.Start();
            }
        }

        private void ReadLoop(TcpClient client)
        {
            try
            {
                var stream = client.GetStream();
                var header = new byte[4];
                while (ReadExactly(stream, header, 4))
                {
                    var size = (header[0] << 24) | (header[1] << 16) | (header[2] << 8) | header[3];
                    if (size < 0 || size > MaxMessageSize)
                        break;
                    var frame = new byte[4 + size];
                    Buffer.BlockCopy(header, 0, frame, 0, 4);
                    if (!ReadExactly(stream, frame, 4, size))
                        break;
                    if (LogMessages)
                        Console.WriteLine("[ChatServer] " + Encoding.UTF8.GetString(frame, 4, size));
                    Relay(frame);
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            finally
            {
                lock (_lock)
                    _clients.Remove(client);
                client.Close();
            }
        }

        private void Relay(byte[] frame)
        {
            lock (_lock)
            {
                for (var i = _clients.Count - 1; i >= 0; i--)
                {
                    try
                    {
                        _clients[i].GetStream().Write(frame, 0, frame.Length);
                    }
                    catch (Exception)
                    {
                        _clients[i].Close();
                        _clients.RemoveAt(i);
                    }
                }
            }
        }

        private static bool ReadExactly(NetworkStream stream, byte[] buffer, int count)
        {
            return ReadExactly(stream, buffer, 0, count);
        }

        private static bool ReadExactly(NetworkStream stream, byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                var read = stream.Read(buffer, offset, count);
                if (read == 0)
                    return false;
                offset += read;
                count -= read;
            }
            return true;
        }
    }
}
