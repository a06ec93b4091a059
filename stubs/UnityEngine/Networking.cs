// Stand-in for the Unity engine's web requests: real HTTP through HttpClient. A request is
// exchanged when it is sent, so the coroutine that yields on it resumes next frame with the answer.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient client = new HttpClient();

        readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public string url { get; set; }

        public string method { get; set; }

        public UploadHandler uploadHandler { get; set; }

        public DownloadHandler downloadHandler { get; set; }

        /// <summary>Seconds; 0 means no limit.</summary>
        public int timeout { get; set; }

        public long responseCode { get; private set; }

        public string error { get; private set; }

        public bool isDone { get; private set; }

        public bool isNetworkError { get; private set; }

        public bool isHttpError { get; private set; }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string url)
        {
            return new UnityWebRequest(url, "GET") { downloadHandler = new DownloadHandlerBuffer() };
        }

        public static UnityWebRequest Post(string url, List<IMultipartFormSection> multipartFormSections)
        {
            StringBuilder body = new StringBuilder();
            // Unity builds a multipart/form-data body with a boundary and part headers. This stub
            // only joins each section's Text with newline characters and sets no Content-Type
            // header for the body.
            foreach (IMultipartFormSection s in multipartFormSections) body.Append(s.Text).Append('\n');
            return new UnityWebRequest(url, "POST")
            {
                uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(body.ToString())),
                downloadHandler = new DownloadHandlerBuffer()
            };
        }

        public void SetRequestHeader(string name, string value) { headers[name] = value; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // In Unity the request runs asynchronously. This stub blocks here until the whole
            // exchange has finished, so the returned operation is already done and the request's
            // results can be read at once.
            Exchange();
            return new UnityWebRequestAsyncOperation(this) { isDone = true };
        }

        void Exchange()
        {
            try
            {
                HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), url);
                if (uploadHandler != null)
                {
                    request.Content = new ByteArrayContent(uploadHandler.data);
                    if (headers.TryGetValue("Content-Type", out string type))
                    {
                        request.Content.Headers.TryAddWithoutValidation("Content-Type", type);
                    }
                }
                foreach (KeyValuePair<string, string> h in headers)
                {
                    if (h.Key != "Content-Type") request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                // In Unity a timeout of 0 means no limit. This stub waits at most 100 seconds when
                // the timeout is 0 or negative.
                using (System.Threading.CancellationTokenSource cts = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(timeout > 0 ? timeout : 100)))
                {
                    HttpResponseMessage response = client.Send(request, cts.Token);
                    responseCode = (long)response.StatusCode;
                    byte[] data = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    if (downloadHandler != null) downloadHandler.Receive(data);
                    if (responseCode >= 400)
                    {
                        isHttpError = true;
                        error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException || e is InvalidOperationException || e is UriFormatException)
            {
                isNetworkError = true;
                error = e is OperationCanceledException ? "Request timeout" : "Cannot connect to destination host";
            }
            isDone = true;
        }

        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; private set; }

        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
    }

    public class UploadHandler
    {
        public byte[] data { get; protected set; }
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { this.data = data; }
    }

    public class DownloadHandler
    {
        public byte[] data { get; private set; }

        public string text { get { return data == null ? null : Encoding.UTF8.GetString(data); } }

        internal virtual void Receive(byte[] bytes) { data = bytes; }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; private set; }

        internal override void Receive(byte[] bytes)
        {
            base.Receive(bytes);
            texture = new Texture2D(2, 2);
            texture.LoadImage(bytes);
        }

        public static Texture2D GetContent(UnityWebRequest www) { return ((DownloadHandlerTexture)www.downloadHandler).texture; }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerTexture() };
        }
    }

    public interface IMultipartFormSection
    {
        string Text { get; }
    }

    public class MultipartFormDataSection : IMultipartFormSection
    {
        public MultipartFormDataSection(string data) { Text = data; }

        public string Text { get; private set; }
    }

    public class MultipartFormFileSection : IMultipartFormSection
    {
        public MultipartFormFileSection(string data, string fileName) { Text = fileName + ":" + data; }

        public string Text { get; private set; }
    }
}

namespace UnityEngine
{
    /// <summary>The old download class: the request is made when it is created.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly Networking.UnityWebRequest request;

        public WWW(string url)
        {
            request = new Networking.UnityWebRequest(url, "GET") { downloadHandler = new Networking.DownloadHandlerBuffer() };
            // Unity starts the download in the background. This stub finishes the whole exchange
            // inside the constructor, so keepWaiting is already false by the first yield.
            request.SendWebRequest();
        }

        public override bool keepWaiting { get { return !request.isDone; } }

        public bool isDone { get { return request.isDone; } }

        public string error { get { return request.error; } }

        public string text { get { return request.downloadHandler.text; } }

        public byte[] bytes { get { return request.downloadHandler.data; } }

        public Texture2D texture
        {
            get
            {
                Texture2D t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }

        public void LoadImageIntoTexture(Texture2D texture) { texture.LoadImage(bytes); }

        public void Dispose() { }
    }
}
