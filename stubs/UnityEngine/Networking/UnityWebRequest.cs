// Stand-in for Unity's UnityEngine.Networking.UnityWebRequest and its handlers: real HTTP through one shared HttpClient.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient s_Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        UnityWebRequestAsyncOperation m_Operation;

        public string url { get; set; }
        public string method { get; set; } = "GET";
        public UploadHandler uploadHandler { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public int timeout { get; set; }
        public long responseCode { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public bool isDone { get { return m_Operation != null && m_Operation.isDone; } }
        public bool isNetworkError { get { return result == Result.ConnectionError; } }
        public bool isHttpError { get { return result == Result.ProtocolError; } }

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        /// <summary>
        /// An empty name is simply stored here, while Unity throws ArgumentException for a null or
        /// empty header name.
        /// </summary>
        public void SetRequestHeader(string name, string value) { m_Headers[name] = value; }

        public string GetRequestHeader(string name)
        {
            string v;
            return m_Headers.TryGetValue(name, out v) ? v : null;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent");
            m_Operation = new UnityWebRequestAsyncOperation(this);
            Interlocked.Increment(ref Headless.RequestsInFlight);
            Task.Run(Exchange);
            return m_Operation;
        }

        async Task Exchange()
        {
            long code = 0;
            byte[] body = null;
            string err = null;
            var res = Result.Success;
            try
            {
                var message = new HttpRequestMessage(new HttpMethod(method), url);
                if (uploadHandler != null && uploadHandler.data != null)
                {
                    message.Content = new ByteArrayContent(uploadHandler.data);
                    message.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType ?? "application/octet-stream");
                }
                foreach (var h in m_Headers)
                {
                    if (message.Headers.TryAddWithoutValidation(h.Key, h.Value)) continue;
                    if (message.Content == null) continue;
                    message.Content.Headers.Remove(h.Key);
                    message.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                using (var cts = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource())
                using (var response = await s_Client.SendAsync(message, cts.Token))
                {
                    code = (long)response.StatusCode;
                    body = await response.Content.ReadAsByteArrayAsync(cts.Token);
                    if (code >= 400)
                    {
                        res = Result.ProtocolError;
                        err = "HTTP/1.1 " + code + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (OperationCanceledException)
            {
                code = 0; body = null; res = Result.ConnectionError; err = "Request timeout";
            }
            catch (Exception e)
            {
                code = 0; body = null; res = Result.ConnectionError; err = "Cannot connect to destination host (" + e.Message + ")";
            }
            // The outcome is applied on the main thread, as Unity does between frames.
            Headless.MainThread(() =>
            {
                responseCode = code;
                result = res;
                error = err;
                if (downloadHandler != null) downloadHandler.Receive(body);
                m_Operation.Complete();
                Interlocked.Decrement(ref Headless.RequestsInFlight);
            });
        }

        /// <summary>
        /// Nothing is released here. Unity's Dispose frees the request's native memory and by
        /// default disposes its handlers.
        /// </summary>
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; }

        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }

        internal void Complete() { SetDone(); }
    }

    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public abstract class DownloadHandler : IDisposable
    {
        byte[] m_Data;

        public byte[] data { get { return m_Data; } }
        public string text { get { return m_Data == null ? "" : Encoding.UTF8.GetString(m_Data); } }
        public bool isDone { get; private set; }

        internal void Receive(byte[] bytes) { m_Data = bytes; isDone = true; }
        public void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }
}
