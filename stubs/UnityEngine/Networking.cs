// Stand-in for UnityEngine.WWW and UnityEngine.Networking.UnityWebRequest: real HTTP (and file://) with
// System.Net.Http on a background task; completion is published on the main thread at the next EngineHost.Tick.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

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
            this.url = url;
            _transfer = HttpTransfer.Start(url, method ?? (body == null ? "GET" : "POST"), body, headers, 0, null);
        }

        public string url { get; }
        public bool isDone => _transfer.Published;
        public override bool keepWaiting => !isDone;
        public int bytesDownloaded => (int)Interlocked.Read(ref _transfer.BytesDownloaded);
        public string error => isDone ? _transfer.Error : null;
        public byte[] bytes => isDone ? _transfer.Data ?? new byte[0] : new byte[0];
        public string text => isDone ? HttpTransfer.Decode(_transfer.Data) : "";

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
        public long ContentLength = -1;
        public volatile bool Published;
        public byte[] Data;
        public string Error;
        public bool NetworkError;
        public long ResponseCode;
        public Dictionary<string, string> ResponseHeaders = new Dictionary<string, string>();
        public Action OnPublished;

        public float Progress
        {
            get
            {
                long len = Interlocked.Read(ref ContentLength);
                return len > 0 ? Math.Min(1f, (float)Interlocked.Read(ref BytesDownloaded) / len) : 0f;
            }
        }

        public void Cancel()
        {
            _cts.Cancel();
        }

        internal static string Decode(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return "";
            }
            int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
            return Encoding.UTF8.GetString(data, skip, data.Length - skip);
        }

        internal static HttpTransfer Start(string url, string method, byte[] body, IDictionary<string, string> headers, int timeoutSeconds, Action onPublished)
        {
            var t = new HttpTransfer { OnPublished = onPublished };
            if (timeoutSeconds > 0)
            {
                t._cts.CancelAfter(TimeSpan.FromSeconds(timeoutSeconds));
            }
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
                        NetworkError = true;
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
                            var rh = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                            foreach (var h in response.Headers.Concat(response.Content.Headers))
                            {
                                rh[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                            }
                            rh["STATUS"] = "HTTP/" + response.Version + " " + (int)response.StatusCode + " " + response.ReasonPhrase;
                            ResponseHeaders = rh;
                            Interlocked.Exchange(ref ContentLength, response.Content.Headers.ContentLength ?? -1);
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
                NetworkError = true;
            }
            catch (HttpRequestException e) when (e.InnerException is SocketException se)
            {
                NetworkError = true;
                Error = se.SocketErrorCode == SocketError.HostNotFound || se.SocketErrorCode == SocketError.NoData || se.SocketErrorCode == SocketError.TryAgain
                    ? "Could not resolve host: " + SafeHost(url)
                    : "Cannot connect to destination host";
            }
            catch (Exception e)
            {
                NetworkError = true;
                Error = e.Message;
            }
            EngineHost.RunOnMainThread(() =>
            {
                Published = true;
                OnPublished?.Invoke();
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
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";

        readonly Dictionary<string, string> _headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        HttpTransfer _transfer;
        UnityWebRequestAsyncOperation _op;

        public UnityWebRequest()
        {
            method = kHttpVerbGET;
        }

        public UnityWebRequest(string url)
            : this()
        {
            this.url = url;
        }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
            : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public int timeout { get; set; }
        public bool isDone => _transfer != null && _transfer.Published;
        public bool isNetworkError => isDone && _transfer.NetworkError;
        public bool isHttpError => isDone && !_transfer.NetworkError && _transfer.ResponseCode >= 400;
        public string error => isDone ? (isHttpError ? "HTTP/1.1 " + _transfer.Error : _transfer.Error) : null;
        public long responseCode => isDone ? _transfer.ResponseCode : -1;

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        }

        public static UnityWebRequest Post(string uri, string postData)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")));
            r.uploadHandler.contentType = "application/x-www-form-urlencoded";
            return r;
        }

        public void SetRequestHeader(string name, string value)
        {
            _headers[name] = value;
        }

        public string GetResponseHeader(string name)
        {
            return isDone && _transfer.ResponseHeaders.TryGetValue(name, out string v) ? v : null;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_op != null)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; its field cannot be altered");
            }
            _op = new UnityWebRequestAsyncOperation { webRequest = this };
            var headers = new Dictionary<string, string>(_headers);
            if (uploadHandler != null && uploadHandler.contentType != null && !headers.ContainsKey("Content-Type"))
            {
                headers["Content-Type"] = uploadHandler.contentType;
            }
            _transfer = HttpTransfer.Start(url, method, uploadHandler?.data, headers, timeout, () =>
            {
                downloadHandler?.Receive(_transfer.Data ?? new byte[0]);
                _op.Complete();
            });
            return _op;
        }

        public void Abort()
        {
            _transfer?.Cancel();
        }

        public void Dispose()
        {
            if (_transfer != null && !_transfer.Published)
            {
                _transfer.Cancel();
            }
            downloadHandler?.Dispose();
            uploadHandler?.Dispose();
        }
    }

    public abstract class DownloadHandler : IDisposable
    {
        byte[] _data;

        public bool isDone { get; private set; }
        public byte[] data => GetData();
        public string text => GetText();

        internal void Receive(byte[] bytes)
        {
            _data = bytes;
            ReceiveData(bytes, bytes.Length);
            isDone = true;
            CompleteContent();
        }

        protected virtual byte[] GetData()
        {
            return _data;
        }

        protected virtual string GetText()
        {
            return HttpTransfer.Decode(GetData());
        }

        protected virtual bool ReceiveData(byte[] data, int dataLength)
        {
            return true;
        }

        protected virtual void CompleteContent()
        {
        }

        public virtual void Dispose()
        {
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D _texture;

        public DownloadHandlerTexture()
        {
        }

        public DownloadHandlerTexture(bool readable)
        {
        }

        public Texture2D texture
        {
            get
            {
                if (_texture == null && isDone)
                {
                    _texture = new Texture2D(2, 2);
                    _texture.LoadImage(data);
                }
                return _texture;
            }
        }

    }

    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }

        public virtual void Dispose()
        {
        }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }

}
