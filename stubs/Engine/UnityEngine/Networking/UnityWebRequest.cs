// Stand-in for UnityEngine.Networking.UnityWebRequest: real HTTP through HttpClient. The request
// runs on a worker; its result is handed over on the frame loop, where the operation completes.
// A GET to this machine (localhost) of a file in the folder "localhost" beside the stand-in is
// answered with that file, as the game's web server would.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking {
    public class UnityWebRequestAsyncOperation : AsyncOperation {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class DownloadHandler {
        internal byte[] bytes = new byte[0];
        public byte[] data { get { return bytes; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
    }

    public class DownloadHandlerTexture : DownloadHandler {
        public static Texture2D GetContent(UnityWebRequest www) {
            Texture2D t = new Texture2D(2, 2);
            t.LoadImage(www.downloadHandler.data);
            return t;
        }
    }

    public static class UnityWebRequestTexture {
        public static UnityWebRequest GetTexture(string uri) { return new UnityWebRequest(uri, null) { downloadHandler = new DownloadHandlerTexture() }; }
    }

    public class UnityWebRequest : IDisposable {
        /// <summary>
        /// Every request here gives up after 100 seconds, while Unity's timeout defaults to 0,
        /// which means it never times out.
        /// </summary>
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(100) };

        private readonly byte[] body;
        private UnityWebRequestAsyncOperation operation;

        internal UnityWebRequest(string url, byte[] body) {
            this.url = url;
            this.body = body;
            downloadHandler = new DownloadHandler();
        }

        public string url { get; private set; }
        public DownloadHandler downloadHandler { get; internal set; }
        public bool disposeDownloadHandlerOnDispose { get; set; } = true;
        public bool disposeUploadHandlerOnDispose { get; set; } = true;
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public ulong downloadedBytes { get { return (ulong)downloadHandler.data.Length; } }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, null); }

        // A url-encoded form post, as Unity sends it.
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields) {
            StringBuilder form = new StringBuilder();
            foreach (KeyValuePair<string, string> f in formFields) {
                if (form.Length > 0) form.Append('&');
                form.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value ?? ""));
            }
            return new UnityWebRequest(uri, Encoding.UTF8.GetBytes(form.ToString()));
        }

        public UnityWebRequestAsyncOperation SendWebRequest() {
            if (operation != null) return operation;
            operation = new UnityWebRequestAsyncOperation { webRequest = this };
            Task.Run(Transfer);
            return operation;
        }

        private async Task Transfer() {
            string failure = null;
            byte[] received = new byte[0];
            try {
                Uri uri;
                string local = Uri.TryCreate(url, UriKind.Absolute, out uri) && uri.IsLoopback && body == null
                    ? System.IO.Path.Combine(AppContext.BaseDirectory, "localhost", uri.AbsolutePath.TrimStart('/')) : null;
                if (local != null && System.IO.File.Exists(local)) received = System.IO.File.ReadAllBytes(local);
                else using (HttpRequestMessage request = new HttpRequestMessage(body == null ? HttpMethod.Get : HttpMethod.Post, url)) {
                    if (body != null) {
                        request.Content = new ByteArrayContent(body);
                        request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                    }
                    using (HttpResponseMessage response = await client.SendAsync(request)) {
                        received = await response.Content.ReadAsByteArrayAsync();
                        if ((int)response.StatusCode >= 400) failure = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            } catch (Exception e) {
                failure = e is OperationCanceledException ? "Request timeout" : e.Message;
            }
            EngineLoop.Post(() => {
                downloadHandler.bytes = received;
                error = failure;
                isDone = true;
                operation.Complete();
            });
        }

        /// <summary>
        /// Dispose does nothing here and never reads the two dispose flags, while Unity's releases
        /// the request and, as those flags say, its download and upload handlers.
        /// </summary>
        public void Dispose() { }
    }
}
