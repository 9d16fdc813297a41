// Stand-in for Unity's web requests (UnityEngine.Networking): real HTTP through one shared
// HttpClient, run off the game thread; the returned operation is done when the reply is in. Written
// for this project, not Unity's code.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public abstract class UploadHandler
    {
        public byte[] data { get; protected set; }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    /// <summary>Holds the body of the reply: null until a reply came in.</summary>
    public abstract class DownloadHandler
    {
        private volatile byte[] _data;
        public string text { get { byte[] d = _data; return d == null ? null : Encoding.UTF8.GetString(d); } }
        internal void Receive(byte[] body) { _data = body; }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    /// <summary>Done when the request it belongs to has its reply or has failed.</summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; private set; }
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        public override bool isDone { get { return webRequest.isDone; } }
    }

    /// <summary>isError is true only when no answer came (refused, unknown host, timeout, bad URL);
    /// an HTTP error status is an answer: see responseCode.</summary>
    public class UnityWebRequest : IDisposable
    {
        /// <summary>
        /// Every request here gives up after a fixed 15 seconds and reports "Request timeout",
        /// while Unity's timeout property defaults to 0, which means no timeout.
        /// </summary>
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

        private readonly List<KeyValuePair<string, string>> _headers = new List<KeyValuePair<string, string>>();
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private UnityWebRequestAsyncOperation _operation;
        private volatile bool _done;

        public string url { get; set; }
        public string method { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        /// <summary>
        /// This value is stored but never read when sending, so it does nothing here. In Unity it
        /// decides whether HTTP/1.1 chunked transfer encoding is used.
        /// </summary>
        public bool chunkedTransfer { get; set; }

        public bool isDone { get { return _done; } }
        public bool isError { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public void SetRequestHeader(string name, string value) { _headers.Add(new KeyValuePair<string, string>(name, value)); }

        public AsyncOperation Send() { return SendWebRequest(); }

        /// <summary>Starts the request without waiting for it.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent");
            _operation = new UnityWebRequestAsyncOperation(this);
            Interlocked.Increment(ref AsyncOperation.pendingRequests);
            string u = url, m = method;
            byte[] body = uploadHandler != null ? uploadHandler.data : null;
            DownloadHandler download = downloadHandler;
            List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>(_headers);
            Task.Run(() => Run(u, m, body, download, headers));
            return _operation;
        }

        private async Task Run(string u, string m, byte[] body, DownloadHandler download, List<KeyValuePair<string, string>> headers)
        {
            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(m ?? "GET"), u))
                {
                    if (body != null) request.Content = new ByteArrayContent(body);
                    foreach (KeyValuePair<string, string> h in headers)
                    {
                        if (request.Headers.TryAddWithoutValidation(h.Key, h.Value)) continue;
                        if (request.Content != null) request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                    using (HttpResponseMessage response = await client.SendAsync(request, _cancel.Token).ConfigureAwait(false))
                    {
                        byte[] reply = await response.Content.ReadAsByteArrayAsync(_cancel.Token).ConfigureAwait(false);
                        responseCode = (long)response.StatusCode;
                        if (download != null) download.Receive(reply);
                    }
                }
            }
            catch (Exception e)
            {
                isError = true;
                error = e is OperationCanceledException
                    ? (_cancel.IsCancellationRequested ? "Request aborted" : "Request timeout")
                    : e.Message;
            }
            finally
            {
                _done = true;
                Interlocked.Decrement(ref AsyncOperation.pendingRequests);
            }
        }

        /// <summary>Stops a request that is still out.</summary>
        public void Dispose()
        {
            if (!_done) _cancel.Cancel();
        }
    }
}
