// Stand-in for Unity's UnityWebRequest: real HTTP through HttpClient; the operation completes on the frame loop and can be awaited.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine.Networking
{
    public interface IMultipartFormSection
    {
        string sectionName { get; }
        byte[] sectionData { get; }
        string fileName { get; }
        string contentType { get; }
    }

    public class MultipartFormDataSection : IMultipartFormSection
    {
        readonly string name; readonly byte[] data; readonly string type;
        public MultipartFormDataSection(string name, string data) : this(name, Encoding.UTF8.GetBytes(data ?? ""), null) { }
        public MultipartFormDataSection(string name, byte[] data, string contentType) { this.name = name; this.data = data; type = contentType; }
        public string sectionName => name;
        public byte[] sectionData => data;
        public string fileName => null;
        public string contentType => type;
    }

    public class DownloadHandler : IDisposable
    {
        internal byte[] bytes = new byte[0];
        public byte[] data => bytes;
        /// <summary>
        /// Always decodes as UTF-8 in this stub, unlike Unity, which uses the charset named in the
        /// response Content-Type and falls back to UTF-8.
        /// </summary>
        public string text => Encoding.UTF8.GetString(bytes);
        public bool isDone { get; internal set; }
        public void Dispose() { }
    }
    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler : IDisposable
    {
        internal byte[] payload;
        public byte[] data => payload;
        public string contentType { get; set; }
        public void Dispose() { }
    }
    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { payload = data; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST", kHttpVerbPUT = "PUT", kHttpVerbDELETE = "DELETE";
        static readonly HttpClient client = new HttpClient();

        readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        Dictionary<string, string> responseHeaders = new Dictionary<string, string>();
        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone { get; private set; }

        public UnityWebRequest() { }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        { this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
        /// <summary>
        /// Attaches a DownloadHandlerBuffer in this stub, unlike Unity, whose Delete sets neither a
        /// download nor an upload handler.
        /// </summary>
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE, new DownloadHandlerBuffer(), null);
        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));
        public static UnityWebRequest Put(string uri, byte[] bodyData)
            => new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData) { contentType = "application/octet-stream" });
        public static UnityWebRequest Post(string uri, List<IMultipartFormSection> multipartFormSections)
        {
            var boundary = "----advent" + Guid.NewGuid().ToString("N");
            var body = new List<byte>();
            foreach (var s in multipartFormSections)
            {
                var head = $"--{boundary}\r\nContent-Disposition: form-data; name=\"{s.sectionName}\"" + (s.fileName != null ? $"; filename=\"{s.fileName}\"" : "") + "\r\n"
                           + (s.contentType != null ? $"Content-Type: {s.contentType}\r\n" : "") + "\r\n";
                body.AddRange(Encoding.UTF8.GetBytes(head));
                body.AddRange(s.sectionData);
                body.AddRange(Encoding.UTF8.GetBytes("\r\n"));
            }
            body.AddRange(Encoding.UTF8.GetBytes($"--{boundary}--\r\n"));
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(body.ToArray()) { contentType = "multipart/form-data; boundary=" + boundary });
        }
        public static UnityWebRequest Post(string uri, string postData, string contentType)
            => new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")) { contentType = contentType });

        public void SetRequestHeader(string name, string value) => requestHeaders[name] = value;
        public string GetResponseHeader(string name) => responseHeaders.FirstOrDefault(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase)).Value;

        /// <summary>
        /// No check for a repeated send here, unlike Unity, which throws if this request was
        /// already sent.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            var msg = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), url);
            if (uploadHandler?.payload != null)
            {
                msg.Content = new ByteArrayContent(uploadHandler.payload);
                var ct = requestHeaders.TryGetValue("Content-Type", out var h) ? h : uploadHandler.contentType;
                if (ct != null) msg.Content.Headers.TryAddWithoutValidation("Content-Type", ct);
            }
            foreach (var kv in requestHeaders.Where(k => k.Key != "Content-Type")) msg.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
            var cts = timeout > 0 ? new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new System.Threading.CancellationTokenSource();
            client.SendAsync(msg, cts.Token).ContinueWith(async t =>
            {
                try
                {
                    var resp = await t;
                    var bytes = await resp.Content.ReadAsByteArrayAsync();
                    var headers = resp.Headers.Concat(resp.Content.Headers).ToDictionary(x => x.Key, x => string.Join(",", x.Value));
                    if (resp.Headers.Location != null) headers["Location"] = resp.Headers.Location.OriginalString;
                    StandIn.Context.Post(_ =>
                    {
                        responseCode = (long)resp.StatusCode;
                        responseHeaders = headers;
                        if (downloadHandler != null) { downloadHandler.bytes = bytes; downloadHandler.isDone = true; }
                        result = responseCode >= 400 ? Result.ProtocolError : Result.Success;
                        if (result == Result.ProtocolError) error = $"HTTP/1.1 {responseCode} {resp.ReasonPhrase}";
                        isDone = true;
                        op.Complete();
                    }, null);
                }
                catch (Exception e)
                {
                    StandIn.Context.Post(_ => { result = Result.ConnectionError; error = e.GetBaseException().Message; isDone = true; op.Complete(); }, null);
                }
            });
            return op;
        }
        /// <summary>
        /// Does nothing in this stub, so the send runs on and still completes, unlike Unity, which
        /// halts the request as soon as it can.
        /// </summary>
        public void Abort() { }
        public void Dispose() { }
    }
}
