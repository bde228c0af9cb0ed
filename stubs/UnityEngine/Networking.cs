// Stands in for Unity's UnityEngine.Networking (UnityWebRequest and its handlers), WWW and WWWForm.
// http(s) goes through HttpClient, file:// (and plain paths) through file reads. A request sent in one frame
// completes at the start of the next frame (the frame waits for the answer, up to the request's timeout).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    public partial class WWWForm
    {
        readonly List<(string name, byte[] data, string file, string mime)> fields = new List<(string, byte[], string, string)>();
        readonly string boundary = "----StandInBoundary" + Guid.NewGuid().ToString("N");
        bool Multipart => fields.Any(f => f.file != null);
        public void AddField(string fieldName, string value) => AddField(fieldName, value, Encoding.UTF8);
        public void AddField(string fieldName, string value, Encoding e) => fields.Add((fieldName, e.GetBytes(value ?? ""), null, null));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null) => fields.Add((fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        public Dictionary<string, string> headers => new Dictionary<string, string> { ["Content-Type"] = Multipart ? "multipart/form-data; boundary=\"" + boundary + "\"" : "application/x-www-form-urlencoded" };
        public byte[] data
        {
            get
            {
                var s = new MemoryStream();
                void W(string t) { var b = Encoding.UTF8.GetBytes(t); s.Write(b, 0, b.Length); }
                if (!Multipart)
                {
                    W(string.Join("&", fields.Select(f => WebUtility.UrlEncode(f.name) + "=" + WebUtility.UrlEncode(Encoding.UTF8.GetString(f.data)))));
                    return s.ToArray();
                }
                foreach (var f in fields)
                {
                    W("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + f.name + "\"" + (f.file != null ? "; filename=\"" + f.file + "\"\r\nContent-Type: " + f.mime : "") + "\r\n\r\n");
                    s.Write(f.data, 0, f.data.Length); W("\r\n");
                }
                W("--" + boundary + "--\r\n");
                return s.ToArray();
            }
        }
    }

    public partial class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest req;
        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            req = new UnityWebRequest(url, postData == null ? "GET" : "POST", new DownloadHandlerBuffer(), postData == null ? null : new UploadHandlerRaw(postData));
            if (headers != null) foreach (var h in headers) req.SetRequestHeader(h.Key, h.Value);
            req.SendWebRequest();
        }
        public override bool keepWaiting => !req.isDone;
        public bool isDone => req.isDone;
        public string url => req.url;
        public float progress => req.downloadProgress;
        public float uploadProgress => req.uploadProgress;
        public string error => req.error;
        public byte[] bytes => req.isDone ? req.downloadHandler.data : new byte[0];
        public string text => req.isDone ? req.downloadHandler.text : "";
        public Texture2D texture { get { var t = new Texture2D(2, 2); if (isDone) t.LoadImage(bytes); return t; } }
        public AudioClip GetAudioClip() => GetAudioClip(true);
        /// <summary>
        /// threeD, stream and audioType are ignored. Only WAV bytes are decoded; anything else,
        /// including MP3 or Ogg data that Unity would decode, falls back to the empty clip that
        /// DownloadHandlerAudioClip also gives.
        /// </summary>
        public AudioClip GetAudioClip(bool threeD, bool stream = false, AudioType audioType = AudioType.UNKNOWN) => AudioClip.FromWav(Path.GetFileNameWithoutExtension(url), bytes) ?? AudioClip.Create(Path.GetFileNameWithoutExtension(url), 1, 1, 44100, false);
        public void Dispose() => req.Dispose();
        public static string EscapeURL(string s) => UnityWebRequest.EscapeURL(s);
        public static string UnEscapeURL(string s) => UnityWebRequest.UnEscapeURL(s);
    }
}

namespace UnityEngine.Networking
{
    public partial class DownloadHandler : IDisposable
    {
        internal byte[] bytes;
        internal bool done;
        public bool isDone => done;
        public byte[] data => GetData();
        public string text => GetText();
        protected virtual byte[] GetData() => bytes;
        protected virtual string GetText() { var b = GetData(); if (b == null) return null; int s = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0; return Encoding.UTF8.GetString(b, s, b.Length - s); }
        internal virtual void Received(byte[] b) { bytes = b; done = true; }
        public virtual void Dispose() { }
    }
    public sealed partial class DownloadHandlerBuffer : DownloadHandler
    {
        public static string GetContent(UnityWebRequest www) => www.downloadHandler?.text;
    }
    public sealed partial class DownloadHandlerTexture : DownloadHandler
    {
        readonly bool readable;
        Texture2D tex;
        public DownloadHandlerTexture() : this(true) { }
        public DownloadHandlerTexture(bool readable) { this.readable = readable; }
        public Texture2D texture { get { if (tex == null && done) { tex = new Texture2D(2, 2); tex.LoadImage(bytes ?? new byte[0], !readable); } return tex; } }
        public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
    }
    public sealed partial class DownloadHandlerAudioClip : DownloadHandler
    {
        readonly string url; AudioClip clip;
        public DownloadHandlerAudioClip(string url, AudioType audioType) { this.url = url; }
        public DownloadHandlerAudioClip(Uri uri, AudioType audioType) : this(uri.ToString(), audioType) { }
        // WAV data is decoded; other formats give an empty clip.
        public AudioClip audioClip { get { if (clip == null && done) clip = AudioClip.FromWav(Path.GetFileNameWithoutExtension(url), bytes) ?? AudioClip.Create(Path.GetFileNameWithoutExtension(url), 1, 1, 44100, false); return clip; } }
        public static AudioClip GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerAudioClip)?.audioClip;
    }

    public partial class UploadHandler : IDisposable
    {
        internal byte[] payload;
        public byte[] data => payload;
        public string contentType { get; set; }
        /// <summary>
        /// Always 1 in this stub, even before the request is sent, whereas Unity's
        /// UploadHandler.progress reports the fraction of the body sent so far.
        /// </summary>
        public float progress => 1f;
        public virtual void Dispose() { }
    }
    public sealed partial class UploadHandlerRaw : UploadHandler { public UploadHandlerRaw(byte[] data) { payload = data; } }

    public partial class UnityWebRequestAsyncOperation : AsyncOperation { public UnityWebRequest webRequest { get; internal set; } }

    public partial class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        public const string kHttpVerbGET = "GET", kHttpVerbHEAD = "HEAD", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbCREATE = "CREATE", kHttpVerbDELETE = "DELETE";
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = true, UseCookies = false }) { Timeout = Timeout.InfiniteTimeSpan };
        // How long a frame waits for an answer when the request sets no timeout (seconds).
        public static int defaultTimeout = 30;
        readonly Dictionary<string, string> reqHeaders = new Dictionary<string, string>();
        Dictionary<string, string> respHeaders;
        Task<(long code, byte[] body, Dictionary<string, string> headers, string error)> task;
        UnityWebRequestAsyncOperation op;
        bool aborted;

        public string url { get; set; }
        public Uri uri { get => new Uri(url); set => url = value.ToString(); }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public bool isDone { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public bool isNetworkError => result == Result.ConnectionError;
        public bool isHttpError => result == Result.ProtocolError;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        /// <summary>
        /// Reads -1 before sending, 0 for the whole time a request is in flight, and 1 once done;
        /// Unity reports the fraction of the body received so far. uploadProgress below behaves the
        /// same way.
        /// </summary>
        public float downloadProgress => isDone ? 1 : task == null ? -1 : 0;
        public float uploadProgress => isDone ? 1 : task == null ? -1 : 0;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(Uri uri) : this(uri.ToString()) { }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(Uri uri, string method) : this(uri.ToString(), method) { }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) { this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }
        public UnityWebRequest(Uri uri, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(uri.ToString(), method, downloadHandler, uploadHandler) { }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Get(Uri uri) => Get(uri.ToString());
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE);
        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, kHttpVerbHEAD);
        public static UnityWebRequest Put(string uri, byte[] bodyData) => new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData) { contentType = "application/octet-stream" });
        public static UnityWebRequest Put(string uri, string bodyData) => new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(bodyData ?? "")) { contentType = "application/octet-stream" });
        // As in Unity, a string body is URL-encoded and sent as a form.
        public static UnityWebRequest Post(string uri, string postData) => Form(uri, Encoding.UTF8.GetBytes(WebUtility.UrlEncode(postData ?? "")), "application/x-www-form-urlencoded");
        public static UnityWebRequest Post(string uri, WWWForm formData) { var r = Form(uri, formData.data, formData.headers["Content-Type"]); foreach (var h in formData.headers) r.SetRequestHeader(h.Key, h.Value); return r; }
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields) => Form(uri, SerializeSimpleForm(formFields), "application/x-www-form-urlencoded");
        public static UnityWebRequest Post(Uri uri, WWWForm formData) => Post(uri.ToString(), formData);
        public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections)
        {
            var f = new WWWForm();
            foreach (var s in multipartFormSections) if (s.fileName != null) f.AddBinaryData(s.sectionName, s.sectionData, s.fileName, s.contentType); else f.AddField(s.sectionName, Encoding.UTF8.GetString(s.sectionData));
            return Post(uri, f);
        }
        static UnityWebRequest Form(string uri, byte[] body, string type) => new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(body) { contentType = type });
        public static byte[] SerializeSimpleForm(Dictionary<string, string> formFields) => Encoding.UTF8.GetBytes(string.Join("&", formFields.Select(p => WebUtility.UrlEncode(p.Key) + "=" + WebUtility.UrlEncode(p.Value))));
        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
        public static string UnEscapeURL(string s) => WebUtility.UrlDecode(s);

        public void SetRequestHeader(string name, string value) => reqHeaders[name] = value;

        [Obsolete] public AsyncOperation Send() => SendWebRequest();
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (task != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its field cannot be altered");
            op = new UnityWebRequestAsyncOperation { webRequest = this };
            // In Unity a timeout of 0 applies no limit. Here it falls back to defaultTimeout, so a
            // long download with no timeout set still fails after 30 seconds by default.
            int seconds = timeout > 0 ? timeout : defaultTimeout;
            var body = uploadHandler?.data;
            var headers = new Dictionary<string, string>(reqHeaders);
            string ctype = uploadHandler?.contentType;
            string u = url, m = method;
            task = Task.Run(() => Fetch(u, m, body, ctype, headers, seconds));
            PlayerLoop.Poll(() =>
            {
                if (isDone) return true;
                if (!aborted && !task.Wait(TimeSpan.FromSeconds(seconds + 1))) return Finish(0, null, null, "Request timeout");
                if (aborted) return Finish(0, null, null, "Request aborted");
                var r = task.Result;
                return Finish(r.code, r.body, r.headers, r.error);
            });
            return op;
        }
        bool Finish(long code, byte[] body, Dictionary<string, string> headers, string err)
        {
            responseCode = code; respHeaders = headers;
            // For a status of 400 or more, the error ends in the HttpStatusCode enum name, for
            // example "HTTP/1.1 404 NotFound", or in the bare number for a code with no name.
            // Unity gives the spaced reason phrase, "Not Found".
            if (err != null) { error = err; result = Result.ConnectionError; }
            else if (code >= 400) { error = "HTTP/1.1 " + code + " " + ((HttpStatusCode)code); result = Result.ProtocolError; }
            else result = Result.Success;
            downloadHandler?.Received(body ?? new byte[0]);
            isDone = true;
            op.Complete();
            return true;
        }
        static async Task<(long, byte[], Dictionary<string, string>, string)> Fetch(string url, string method, byte[] body, string ctype, Dictionary<string, string> headers, int seconds)
        {
            try
            {
                if (url == null) return (0, null, null, "Cannot resolve destination host");
                if (url.StartsWith("jar:file://"))
                {
                    int i = url.IndexOf("!/assets/", StringComparison.Ordinal);
                    url = i < 0 ? url.Substring(4) : Path.Combine(Application.streamingAssetsPath, url.Substring(i + 9));
                }
                bool http = url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
                if (!http)
                {
                    var path = url.StartsWith("file:", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
                    if (!File.Exists(path)) return (404, null, null, "Cannot connect to destination host");
                    if (method == kHttpVerbPUT || method == kHttpVerbPOST) { File.WriteAllBytes(path, body ?? new byte[0]); return (200, new byte[0], new Dictionary<string, string>(), null); }
                    return (200, File.ReadAllBytes(path), new Dictionary<string, string>(), null);
                }
                using var msg = new HttpRequestMessage(new HttpMethod(method), url);
                if (body != null) { msg.Content = new ByteArrayContent(body); if (ctype != null) msg.Content.Headers.TryAddWithoutValidation("Content-Type", ctype); }
                foreach (var h in headers)
                {
                    if (msg.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase)) { msg.Content.Headers.Remove(h.Key); msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value); }
                    else msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(seconds));
                using var resp = await client.SendAsync(msg, cts.Token).ConfigureAwait(false);
                var bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                var rh = resp.Headers.Concat(resp.Content.Headers).GroupBy(h => h.Key).ToDictionary(g => g.Key, g => string.Join(", ", g.First().Value));
                return ((long)resp.StatusCode, bytes, rh, null);
            }
            catch (OperationCanceledException) { return (0, null, null, "Request timeout"); }
            catch (HttpRequestException e) { return (0, null, null, e.InnerException is System.Net.Sockets.SocketException s && s.SocketErrorCode == System.Net.Sockets.SocketError.HostNotFound ? "Cannot resolve destination host" : "Cannot connect to destination host"); }
            catch (Exception e) { return (0, null, null, e.Message); }
        }
        public void Dispose()
        {
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
            if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
        }
    }

    public interface IMultipartFormSection { string sectionName { get; } byte[] sectionData { get; } string fileName { get; } string contentType { get; } }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => GetTexture(uri, false);
        public static UnityWebRequest GetTexture(Uri uri) => GetTexture(uri.ToString(), false);
        public static UnityWebRequest GetTexture(string uri, bool nonReadable) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerTexture(!nonReadable), null);
        public static UnityWebRequest GetTexture(Uri uri, bool nonReadable) => GetTexture(uri.ToString(), nonReadable);
    }
    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => new UnityWebRequest(uri, UnityWebRequest.kHttpVerbGET, new DownloadHandlerAudioClip(uri, audioType), null);
        public static UnityWebRequest GetAudioClip(Uri uri, AudioType audioType) => GetAudioClip(uri.ToString(), audioType);
    }
}
