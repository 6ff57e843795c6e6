// Stand-in for the engine's UnityWebRequest: real HTTP through System.Net.Http in the background; a plain path or file:// reads the file.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        internal byte[] m_Data;
        public byte[] data { get { return m_Data; } }
        public string text { get { return m_Data == null ? null : System.Text.Encoding.UTF8.GetString(m_Data); } }
        public bool isDone { get; internal set; }
        public void Dispose() { }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler : IDisposable
    {
        internal byte[] m_Data;
        public byte[] data { get { return m_Data; } }
        public string contentType { get; set; }
        public void Dispose() { }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { m_Data = data; }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        public override bool isDone { get { return webRequest.isDone; } }
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

        volatile bool m_Done;
        volatile bool m_NetworkError;
        string m_Error;
        long m_ResponseCode;
        UnityWebRequestAsyncOperation m_Operation;

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }

        public UnityWebRequest() { }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public static UnityWebRequest Put(string uri, byte[] bodyData)
        {
            return new UnityWebRequest(uri, "PUT") { downloadHandler = new DownloadHandlerBuffer(), uploadHandler = new UploadHandlerRaw(bodyData) };
        }

        public bool isDone { get { return m_Done; } }
        public bool isNetworkError { get { return m_Done && m_NetworkError; } }
        public bool isHttpError { get { return m_Done && !m_NetworkError && m_ResponseCode >= 400; } }
        public string error { get { return m_Done ? m_Error : null; } }
        public long responseCode { get { return m_Done ? m_ResponseCode : 0; } }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call returns the first operation here; Unity throws because the request has
            // already been sent.
            if (m_Operation != null) return m_Operation;
            m_Operation = new UnityWebRequestAsyncOperation { webRequest = this };
            // Files are read at once, so isDone is already true when this returns; in Unity,
            // completion always comes later.
            if (!url.Contains("://") || url.StartsWith("file://"))
            {
                var path = url.StartsWith("file://") ? new Uri(url).LocalPath : url;
                try
                {
                    SetData(File.ReadAllBytes(path));
                    m_ResponseCode = 200;
                }
                catch (Exception e) { m_NetworkError = true; m_Error = e.Message; }
                m_Done = true;
            }
            else Task.Run(Send);
            return m_Operation;
        }

        void SetData(byte[] data)
        {
            if (downloadHandler == null) return;
            downloadHandler.m_Data = data;
            downloadHandler.isDone = true;
        }

        async Task Send()
        {
            try
            {
                using (var cts = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource())
                using (var request = new HttpRequestMessage(new HttpMethod(method ?? "GET"), url))
                {
                    if (uploadHandler?.data != null)
                    {
                        request.Content = new ByteArrayContent(uploadHandler.data);
                        request.Content.Headers.TryAddWithoutValidation("Content-Type", uploadHandler.contentType ?? "application/octet-stream");
                    }
                    using (var response = await s_Client.SendAsync(request, cts.Token))
                    {
                        var bytes = await response.Content.ReadAsByteArrayAsync(cts.Token);
                        m_ResponseCode = (long)response.StatusCode;
                        if (m_ResponseCode >= 400) m_Error = "HTTP/1.1 " + m_ResponseCode + " " + response.ReasonPhrase;
                        SetData(bytes);
                    }
                }
            }
            catch (OperationCanceledException) { m_NetworkError = true; m_Error = "Request timeout"; }
            catch (Exception e) { m_NetworkError = true; m_Error = e.InnerException?.Message ?? e.Message; }
            m_Done = true;
        }

        /// <summary>
        /// Dispose does nothing here; Unity aborts a running request and frees its native
        /// resources.
        /// </summary>
        public void Dispose() { }
    }
}
