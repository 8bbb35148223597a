// Stand-in for the Unity engine (UnityEngine.WWW): a real HTTP request (GET, or POST when there is post data) made with
// HttpClient in the background; a coroutine that yields it resumes once it is done. error is null on success, else the
// failure or "<status> <reason>" for a non-2xx answer. Asset bundles cannot be downloaded here.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient _client = CreateClient();
        private readonly string _url;
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private byte[] _bytes = new byte[0];
        private string _error;
        private volatile bool _isDone;

        public WWW(string url)
            : this(url, null, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            _url = url;
            Task task = Task.Run(() => Download(postData, headers));
            EngineLoop.RegisterRequest(task);
        }

        private WWW(string url, string error)
        {
            _url = url;
            _error = error;
            _isDone = true;
        }

        private static HttpClient CreateClient()
        {
            HttpClient client = new HttpClient();
            // With this 30-second limit, a slow request ends with the error "Request timeout";
            // Unity's WWW sets no such timeout of its own.
            client.Timeout = TimeSpan.FromSeconds(30);
            return client;
        }

        public string url
        {
            get { return _url; }
        }

        public bool isDone
        {
            get { return _isDone; }
        }

        /// <summary>
        /// Jumps from 0 to 1 on completion in this stub, while Unity reports fractional progress
        /// during the download.
        /// </summary>
        public float progress
        {
            get { return _isDone ? 1f : 0f; }
        }

        internal override bool keepWaiting
        {
            get { return !_isDone; }
        }

        public string error
        {
            get { return _isDone ? _error : null; }
        }

        public byte[] bytes
        {
            get { return _isDone ? _bytes : new byte[0]; }
        }

        public string text
        {
            get
            {
                byte[] data = bytes;
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }

        // A blank placeholder texture once the download has succeeded (images are not decoded here).
        public Texture2D texture
        {
            get
            {
                if (!_isDone || _error != null)
                {
                    return null;
                }
                Texture2D texture = (Texture2D)Activator.CreateInstance(typeof(Texture2D), true);
                texture.name = _url;
                return texture;
            }
        }

        public AssetBundle assetBundle
        {
            get { return null; }
        }

        public static string EscapeURL(string s)
        {
            if (s == null)
            {
                return null;
            }
            // Unity escapes like a form: spaces become '+'.
            return Uri.EscapeDataString(s).Replace("%20", "+");
        }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            return new WWW(url, "Cannot download an AssetBundle here: asset bundles are not available (" + url + ")");
        }

        public void Dispose()
        {
            if (!_isDone)
            {
                _cancel.Cancel();
            }
        }

        private void Download(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, _url))
                {
                    if (postData != null)
                    {
                        request.Content = new ByteArrayContent(postData);
                        request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
                    }
                    if (headers != null)
                    {
                        foreach (KeyValuePair<string, string> header in headers)
                        {
                            if (request.Content != null && header.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                            {
                                request.Content.Headers.Remove(header.Key);
                                request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                            }
                            else
                            {
                                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                            }
                        }
                    }
                    using (HttpResponseMessage response = _client.Send(request, _cancel.Token))
                    {
                        _bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                        if (!response.IsSuccessStatusCode)
                        {
                            _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _bytes = new byte[0];
                _error = e is OperationCanceledException && !_cancel.IsCancellationRequested ? "Request timeout" : e.Message;
            }
            finally
            {
                _isDone = true;
            }
        }
    }
}
