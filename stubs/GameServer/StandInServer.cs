// Stand-in for the game's server (main server and shard at once): a plain HTTP/1.1 server on
// 127.0.0.1 that answers every path from data.json, with no game rules.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
    /// <summary>
    /// Answers a request for path P (query and leading slashes dropped) with data.json's entry "P",
    /// or "{}" when there is none. In the answer text, "{self}" becomes the server's own base URL
    /// and the JSON string "{now}" becomes the current Unix time in seconds. Every request is kept
    /// in Requests.
    /// </summary>
    public class StandInServer
    {
        public const string DataFileName = "data.json";

        private static readonly JsonSerializerOptions WriteOptions = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        private static readonly JsonDocumentOptions ParseOptions = new JsonDocumentOptions
        {
            CommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true
        };

        private readonly string _dataPath;
        private readonly object _lock = new object();
        private readonly List<ServerRequest> _requests = new List<ServerRequest>();
        private readonly List<TcpClient> _clients = new List<TcpClient>();
        private JsonObject _data;
        private TcpListener _listener;
        private Thread _acceptThread;

        /// <summary>
        /// Uses data.json beside this assembly.
        /// </summary>
        public StandInServer()
            : this(Path.Combine(Path.GetDirectoryName(typeof(StandInServer).Assembly.Location), DataFileName))
        {
        }

        public StandInServer(string dataPath)
        {
            _dataPath = dataPath;
            ResetData();
        }

        /// <summary>
        /// The bound port; 0 before Start.
        /// </summary>
        public int Port { get; private set; }

        /// <summary>
        /// "http://127.0.0.1:&lt;port&gt;/", the value put in place of "{self}".
        /// </summary>
        public string BaseUrl
        {
            get { return "http://127.0.0.1:" + Port + "/"; }
        }

        /// <summary>
        /// Write each request to the console (the console program sets it).
        /// </summary>
        public bool LogRequests { get; set; }

        /// <summary>
        /// The live answers, keyed by path. While requests may arrive, change entries only through
        /// SetAnswer, which holds the server's lock.
        /// </summary>
        public JsonObject Data
        {
            get { return _data; }
        }

        /// <summary>
        /// A snapshot of the requests received so far, oldest first.
        /// </summary>
        public IList<ServerRequest> Requests
        {
            get
            {
                lock (_lock)
                {
                    return _requests.ToArray();
                }
            }
        }

        /// <summary>
        /// Listens on 127.0.0.1 at the given port (0 picks a free one) and returns the bound port.
        /// </summary>
        public int Start(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            _acceptThread = new Thread(AcceptLoop);
            _acceptThread.IsBackground = true;
            _acceptThread.Name = "GameServer accept";
            _acceptThread.Start();
            return Port;
        }

        public void Stop()
        {
            var listener = _listener;
            _listener = null;
            if (listener != null)
            {
                listener.Stop();
            }
            lock (_lock)
            {
                foreach (var client in _clients)
                {
                    client.Close();
                }
                _clients.Clear();
            }
        }

        public void ClearRequests()
        {
            lock (_lock)
            {
                _requests.Clear();
            }
        }

        /// <summary>
        /// Replaces the answer for a path (written as data.json's keys: no query, no leading
        /// slash). A null json removes the entry, so the path answers "{}".
        /// </summary>
        public void SetAnswer(string path, string json)
        {
            lock (_lock)
            {
                _data.Remove(path);
                if (json != null)
                {
                    _data[path] = JsonNode.Parse(json, null, ParseOptions);
                }
            }
        }

        /// <summary>
        /// Reads data.json again, dropping every SetAnswer.
        /// </summary>
        public void ResetData()
        {
            var node = JsonNode.Parse(File.ReadAllText(_dataPath), null, ParseOptions);
            lock (_lock)
            {
                _data = node.AsObject();
            }
        }

        /// <summary>
        /// The answer text for a request path, as sent on the wire.
        /// </summary>
        public string GetAnswerText(string path)
        {
            string text;
            lock (_lock)
            {
                JsonNode answer;
                if (!_data.TryGetPropertyValue(path, out answer) && path.EndsWith("/"))
                {
                    _data.TryGetPropertyValue(path.TrimEnd('/'), out answer);
                }
                text = answer == null ? "{}" : answer.ToJsonString(WriteOptions);
            }
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString(CultureInfo.InvariantCulture);
            return text.Replace("{self}", BaseUrl).Replace("\"{now}\"", now);
        }

        private void AcceptLoop()
        {
            var listener = _listener;
            while (listener != null && _listener == listener)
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
                catch (InvalidOperationException)
                {
                    return;
                }
                client.NoDelay = true;
                lock (_lock)
                {
                    _clients.Add(client);
                }
                var thread = new Thread(() => Serve(client));
                thread.IsBackground = true;
                thread.Name = "GameServer connection";
                thread.Start();
            }
        }

        /// <summary>
        /// Serves one keep-alive connection until the client closes it or asks to.
        /// </summary>
        private void Serve(TcpClient client)
        {
            try
            {
                using (var stream = client.GetStream())
                {
                    // Reads go through a buffer kept for the whole connection; writes go straight
                    // to the socket.
                    var input = new BufferedStream(stream);
                    var keepAlive = true;
                    while (keepAlive)
                    {
                        var requestLine = ReadLine(input);
                        if (requestLine == null)
                        {
                            break;
                        }
                        if (requestLine.Length == 0)
                        {
                            continue;
                        }
                        keepAlive = ServeOne(input, stream, requestLine);
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            catch (SocketException)
            {
            }
            finally
            {
                lock (_lock)
                {
                    _clients.Remove(client);
                }
                client.Close();
            }
        }

        private bool ServeOne(Stream input, Stream output, string requestLine)
        {
            var parts = requestLine.Split(' ');
            if (parts.Length < 3)
            {
                WriteResponse(output, "400 Bad Request", "{}", false);
                return false;
            }
            var method = parts[0].ToUpperInvariant();
            var target = parts[1];
            var version = parts[2];

            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string line;
            while (!string.IsNullOrEmpty(line = ReadLine(input)))
            {
                var colon = line.IndexOf(':');
                if (colon > 0)
                {
                    headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                }
            }
            if (line == null)
            {
                return false;
            }

            string value;
            byte[] body;
            if (headers.TryGetValue("Content-Length", out value))
            {
                body = ReadExactly(input, int.Parse(value, CultureInfo.InvariantCulture));
            }
            else
            {
                body = new byte[0];
            }

            var keepAlive = !version.Equals("HTTP/1.0", StringComparison.OrdinalIgnoreCase);
            if (headers.TryGetValue("Connection", out value))
            {
                if (value.Equals("close", StringComparison.OrdinalIgnoreCase))
                {
                    keepAlive = false;
                }
                else if (value.Equals("keep-alive", StringComparison.OrdinalIgnoreCase))
                {
                    keepAlive = true;
                }
            }

            var query = string.Empty;
            var mark = target.IndexOf('?');
            if (mark >= 0)
            {
                query = target.Substring(mark + 1);
                target = target.Substring(0, mark);
            }
            // Paths may come with a doubled slash (a leading '/' appended to the base URL).
            var path = Uri.UnescapeDataString(target.TrimStart('/'));

            var request = new ServerRequest(method, path, query, Encoding.UTF8.GetString(body));
            lock (_lock)
            {
                _requests.Add(request);
            }
            var answer = GetAnswerText(path);
            if (LogRequests)
            {
                var logged = request.Body.Length > 200 ? request.Body.Substring(0, 200) + "..." : request.Body;
                Console.WriteLine("[GameServer] " + request + (logged.Length > 0 ? " body: " + logged : string.Empty));
            }
            WriteResponse(output, "200 OK", answer, keepAlive);
            return keepAlive;
        }

        private static void WriteResponse(Stream stream, string status, string body, bool keepAlive)
        {
            var bytes = Encoding.UTF8.GetBytes(body);
            var head = "HTTP/1.1 " + status + "\r\n" +
                       "Content-Type: application/json; charset=utf-8\r\n" +
                       "Content-Length: " + bytes.Length + "\r\n" +
                       "Connection: " + (keepAlive ? "keep-alive" : "close") + "\r\n\r\n";
            // Head and body go out in one write, so no small packet waits on the peer's ACK.
            var headBytes = Encoding.ASCII.GetBytes(head);
            var message = new byte[headBytes.Length + bytes.Length];
            Buffer.BlockCopy(headBytes, 0, message, 0, headBytes.Length);
            Buffer.BlockCopy(bytes, 0, message, headBytes.Length, bytes.Length);
            stream.Write(message, 0, message.Length);
            stream.Flush();
        }

        /// <summary>
        /// One CRLF-ended header line, or null at the end of the stream.
        /// </summary>
        private static string ReadLine(Stream stream)
        {
            var bytes = new List<byte>();
            while (true)
            {
                var b = stream.ReadByte();
                if (b < 0)
                {
                    return bytes.Count > 0 ? Encoding.ASCII.GetString(bytes.ToArray()) : null;
                }
                if (b == '\n')
                {
                    if (bytes.Count > 0 && bytes[bytes.Count - 1] == '\r')
                    {
                        bytes.RemoveAt(bytes.Count - 1);
                    }
                    return Encoding.UTF8.GetString(bytes.ToArray());
                }
                bytes.Add((byte)b);
            }
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            var read = 0;
            while (read < count)
            {
                var n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    throw new IOException("connection closed inside a request body");
                }
                read += n;
            }
            return buffer;
        }
    }
}
