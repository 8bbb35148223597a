/*
 * Exchanges JSON messages with a server over a TCP stream, or over a WebSocket when one is set.
 * Each message is a 4-byte big-endian byte length followed by that many bytes of UTF-8 text.
 * Instance and Chat are two separate lazily created connections. A caller must poll DoUpdate
 * repeatedly: each call reads at most one chunk and queues every completed message. HaveData and
 * GetData then hand the messages out in arrival order.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using utils;
using JSONNode = utils.JSONNode;

public class Server
{
    private static Server _server;
    private static Server _chat;
    private NetworkStream _socket;
    private TcpClient _client;
    private WebSocket _web;

    /// <summary>
    /// Body length, in bytes, of the message currently being received, taken from its 4-byte
    /// header.
    /// </summary>
    private int _waitSize;
    /// <summary>
    /// Reused for every send and only ever grows, so it can hold the largest message sent so far.
    /// </summary>
    private byte[] _pushBuffer = new byte[4];

    private readonly List<JSONNode> _data = new List<JSONNode>();

    /// <summary>
    /// Holds the 4-byte header and then body chunks; it grows to match the largest chunk read.
    /// </summary>
    private byte[] _getBuffer = new byte[4];
    private string _tmpBuf = string.Empty;
    /// <summary>
    /// Body bytes received so far for the current message; 0 means the next read starts with a
    /// header.
    /// </summary>
    private int _gotSize;
    /// <summary>
    /// A stateful decoder carries a multi-byte UTF-8 character that is split across two chunks into
    /// the next DecodeChunk call, instead of corrupting it.
    /// </summary>
    private readonly Decoder _decoder = Encoding.UTF8.GetDecoder();

    public Server() {}

    public static Server Instance
    {
        get
        {
            if (_server == null)
            {
                _server = new Server();
            }
            return _server;
        }
    }
    public static Server Chat
    {
        get
        {
            if (_chat == null)
            {
                _chat = new Server();
            }
            return _chat;
        }
    }

    public void ConnectToActiveServer(string url, int port)
    {
        // A live connection is kept, so repeated calls do not reconnect; after Disconnect, a new
        // client can be created.
        if (_client != null && _client.Connected)
            return;
        try
        {
            _client = new TcpClient(url, port);
            _socket = _client.GetStream();
        }
        catch (Exception)
        {
            Helper.Log("Can't connect to: "+url);
        }
    }

    public void Push(string msg)
    {
        // When not connected, the message is dropped without any error.
        if (_client == null || !_client.Connected) return;

        var bytes = Encoding.UTF8.GetBytes(msg);

        int len = bytes.Length;

        if (_pushBuffer.Length < 4 + bytes.Length)
        {
            _pushBuffer = new byte[4 + bytes.Length];
        }
        
        // Example: a 300-byte message gives the header 0, 0, 1, 44, because 300 = 1*256 + 44.
        _pushBuffer[0] = (byte)(len >> 24);
        _pushBuffer[1] = (byte)(len >> 16);
        _pushBuffer[2] = (byte)(len >>  8);
        _pushBuffer[3] = (byte)(len );
        Buffer.BlockCopy(bytes, 0, _pushBuffer, 4, bytes.Length);

        try
        {
            if (_socket.CanWrite)
            {
                _socket.Write(_pushBuffer, 0, 4 + bytes.Length);
                Helper.Log("<<<<< " + msg);
            }
        }
        catch (Exception e)
        {
            Helper.Log("disconnect: " + e.Message);
        }
    }

    public void PushBin()
    {
    }

    public void DoUpdate()
    {
        if (_web != null)
        {
            
            // This path expects the first frame of each message to begin with the 4-byte header;
            // later frames are appended until the UTF-8 byte count of the text reaches _waitSize.
            var res = _web.Recv();
            if (res != null && res.Length > 0)
            {
                if (string.IsNullOrEmpty(_tmpBuf))
                {
                    _waitSize = 0;
                    for (int i = 0; i < 4; i++)
                    {
                        _waitSize = _waitSize*256 + res[i];
                    }
                    _tmpBuf = Encoding.UTF8.GetString(res, 4, res.Length - 4);
                }
                else
                {
                    _tmpBuf += Encoding.UTF8.GetString(res);
                }
                if (Encoding.UTF8.GetByteCount(_tmpBuf) == _waitSize)
                {
                    var jData = JSON.Parse(_tmpBuf);
                    _data.Add(jData);
                    Helper.Log(">>>>> " + _tmpBuf);
                    _tmpBuf = string.Empty;
                }
            }
        }
        else
        {
            if (_socket != null && _socket.DataAvailable)
            {
                if (_socket.CanRead)
                {
                    if (_gotSize == 0)
                    {
                        var got = 0;
                        // The header may arrive in several reads, so this loops until all 4 bytes
                        // are in; a read of 0 means the peer closed the connection.
                        while (got < 4)
                        {
                            var r = _socket.Read(_getBuffer, got, 4 - got);
                            if (r <= 0)
                            {
                                Helper.Log("disconnect: connection closed");
                                Disconnect();
                                return;
                            }
                            got += r;
                        }
                        _waitSize = 0;
                        for (int i = 0; i < 4; i++)
                        {
                            _waitSize = _waitSize*256 + _getBuffer[i];
                        }
                        // A first header byte of 128 or more overflows int to a negative size,
                        // which is treated as a broken stream.
                        if (_waitSize < 0)
                        {
                            Helper.Log("disconnect: invalid packet size " + _waitSize);
                            Disconnect();
                            return;
                        }
                    }
                    // Reads no more than the rest of the current message, so bytes of the next
                    // message stay in the socket. When less is waiting, it asks for up to the
                    // buffer size and blocks until some data arrives.
                    var count = Math.Min(_waitSize - _gotSize, Math.Max(_client.Available, _getBuffer.Length));
                    if (_getBuffer.Length < count)
                    {
                        _getBuffer = new byte[count];
                    }
                    var bl = _socket.Read(_getBuffer, 0, count);
                    // Read can return fewer bytes than requested; the remainder is collected on
                    // later DoUpdate calls.
                    _gotSize += bl;
                    // если смогли писать весь пак в остротке то этот блок
                    if (_gotSize == _waitSize)
                    {
                        var data = _tmpBuf + DecodeChunk(bl);
                        _tmpBuf = string.Empty;
                        // The state is reset before parsing, so a message that fails to parse is
                        // dropped without blocking the messages after it.
                        _gotSize = 0;
                        try
                        {
                            var jData = JSON.Parse(data);
                            _data.Add(jData);
                            Helper.Log(">>>>> " + data);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    else
                    {
                        _tmpBuf += DecodeChunk(bl);
                    }
                }
            }
        }
    }

    private string DecodeChunk(int count)
    {
        var chars = new char[_decoder.GetCharCount(_getBuffer, 0, count)];
        _decoder.GetChars(_getBuffer, 0, count, chars, 0);
        return new string(chars);
    }

    public bool HaveData { get { return _data.Count > 0; } }

    /// <summary>
    /// Removes and returns the oldest queued message, or null when the queue is empty.
    /// </summary>
    public JSONNode GetData()
    {
        JSONNode res = null;
        if (_data.Count > 0)
        {
            res = _data[0];
            _data.RemoveAt(0);
        }
        return res;
    }

    public void Disconnect()
    {
        // Does nothing unless the client is still connected.
        if (_client != null && _client.Connected)
        {
            _client.Close();
            _socket = null;
            _client = null;
        }
    }
}
