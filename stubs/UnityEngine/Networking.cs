// Stand-in for UnityEngine.WWW: real HTTP (and file://) with
// System.Net.Http on a background task; completion is published on the main thread at the next EngineHost.Tick.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly HttpTransfer _transfer;

        public WWW(string url)
            : this(url, null, null, null)
        {
        }

        WWW(string url, byte[] body, Dictionary<string, string> headers, string method)
        {
            _transfer = HttpTransfer.Start(url, method ?? (body == null ? "GET" : "POST"), body, headers);
        }

        public bool isDone => _transfer.Published;
        public override bool keepWaiting => !isDone;
        public int bytesDownloaded => (int)Interlocked.Read(ref _transfer.BytesDownloaded);
        public string error => isDone ? _transfer.Error : null;
        public byte[] bytes => isDone ? _transfer.Data ?? new byte[0] : new byte[0];

        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                if (isDone && _transfer.Data != null && _transfer.Data.Length > 0)
                {
                    t.LoadImage(_transfer.Data);
                }
                return t;
            }
        }

        /// <summary>
        /// The same readable texture as texture is returned here, unlike Unity, where
        /// textureNonReadable gives a texture whose pixel data scripts cannot read back.
        /// </summary>
        public Texture2D textureNonReadable => texture;

        public void Dispose()
        {
            _transfer.Cancel();
        }
    }

    // One HTTP exchange run on the thread pool; its result is published on the main thread.
    internal sealed class HttpTransfer
    {
        static readonly HttpClient Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = true }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        readonly CancellationTokenSource _cts = new CancellationTokenSource();
        public long BytesDownloaded;
        public volatile bool Published;
        public byte[] Data;
        public string Error;
        public long ResponseCode;

        public void Cancel()
        {
            _cts.Cancel();
        }

        internal static HttpTransfer Start(string url, string method, byte[] body, IDictionary<string, string> headers)
        {
            var t = new HttpTransfer();
            Task.Run(() => t.Run(url, method, body, headers != null ? new Dictionary<string, string>(headers) : null));
            return t;
        }

        async Task Run(string url, string method, byte[] body, Dictionary<string, string> headers)
        {
            try
            {
                if (string.IsNullOrEmpty(url))
                {
                    throw new InvalidOperationException("URL is empty");
                }
                var uri = new Uri(url, UriKind.RelativeOrAbsolute);
                if (!uri.IsAbsoluteUri || uri.IsFile)
                {
                    string path = uri.IsAbsoluteUri ? uri.LocalPath : url;
                    if (!File.Exists(path))
                    {
                        Error = "Couldn't open file " + path;
                    }
                    else
                    {
                        Data = File.ReadAllBytes(path);
                        Interlocked.Exchange(ref BytesDownloaded, Data.Length);
                        ResponseCode = 200;
                    }
                }
                else
                {
                    using (var request = new HttpRequestMessage(new HttpMethod(method), uri))
                    {
                        string contentType = null;
                        if (headers != null)
                        {
                            foreach (var h in headers)
                            {
                                if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                                {
                                    contentType = h.Value;
                                }
                                else
                                {
                                    request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                                }
                            }
                        }
                        if (body != null)
                        {
                            request.Content = new ByteArrayContent(body);
                            request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/x-www-form-urlencoded");
                        }
                        using (HttpResponseMessage response = await Client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, _cts.Token).ConfigureAwait(false))
                        {
                            ResponseCode = (long)response.StatusCode;
                            var ms = new MemoryStream();
                            using (Stream s = await response.Content.ReadAsStreamAsync().ConfigureAwait(false))
                            {
                                var buffer = new byte[16384];
                                int n;
                                while ((n = await s.ReadAsync(buffer, 0, buffer.Length, _cts.Token).ConfigureAwait(false)) > 0)
                                {
                                    ms.Write(buffer, 0, n);
                                    Interlocked.Add(ref BytesDownloaded, n);
                                }
                            }
                            Data = ms.ToArray();
                            if (ResponseCode >= 400)
                            {
                                Error = (int)response.StatusCode + " " + response.ReasonPhrase;
                            }
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                Error = "Request timeout";
            }
            catch (HttpRequestException e) when (e.InnerException is SocketException se)
            {
                Error = se.SocketErrorCode == SocketError.HostNotFound || se.SocketErrorCode == SocketError.NoData || se.SocketErrorCode == SocketError.TryAgain
                    ? "Could not resolve host: " + SafeHost(url)
                    : "Cannot connect to destination host";
            }
            catch (Exception e)
            {
                Error = e.Message;
            }
            EngineHost.RunOnMainThread(() =>
            {
                Published = true;
            });
        }

        static string SafeHost(string url)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out Uri u) ? u.Host : url;
        }
    }
}

namespace UnityEngine.Networking
{
    // Kept so that the namespace a project file names in a using exists.
    public abstract class UploadHandler
    {
    }
}
