// Stand-in for the game's server: one request the stand-in received, kept for tests to read.
using System;

namespace GameServer
{
    public class ServerRequest
    {
        public ServerRequest(string method, string path, string query, string body)
        {
            Method = method;
            Path = path;
            Query = query;
            Body = body;
        }

        /// <summary>
        /// GET or POST, as sent.
        /// </summary>
        public string Method { get; private set; }

        /// <summary>
        /// The path without query, leading slashes and percent-encoding, e.g. "static/buildings".
        /// </summary>
        public string Path { get; private set; }

        /// <summary>
        /// The raw query after '?', e.g. "DeviceID=x&amp;DeviceModel=pc"; empty when there is none.
        /// </summary>
        public string Query { get; private set; }

        /// <summary>
        /// The body as UTF-8 text; empty when there is none.
        /// </summary>
        public string Body { get; private set; }

        /// <summary>
        /// The decoded value of a query parameter, or null when the query does not hold it.
        /// </summary>
        public string QueryValue(string name)
        {
            foreach (var pair in Query.Split('&'))
            {
                var eq = pair.IndexOf('=');
                var key = eq < 0 ? pair : pair.Substring(0, eq);
                if (Uri.UnescapeDataString(key) == name)
                {
                    return eq < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
                }
            }
            return null;
        }

        public override string ToString()
        {
            return Method + " " + Path + (Query.Length > 0 ? "?" + Query : string.Empty);
        }
    }
}
