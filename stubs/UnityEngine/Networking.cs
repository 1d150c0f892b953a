// Stand-in for Unity's web requests (UnityWebRequest, DownloadHandler, WWWForm, WWW): real HTTP through HttpClient,
// file:// URLs read the file. A request runs on a Task; the frame loop observes its completion.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine.Networking {
    public class UnityWebRequest {
        static readonly HttpClient http = new HttpClient();
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        string url, method;
        WWWForm form;
        volatile float progress;
        bool done, failed;
        long code;
        internal Task task;
        internal byte[] body;
        string failure;

        public bool useHttpContinue { get; set; } = true;
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public bool isDone => done;
        public bool isNetworkError => done && failed;
        public bool isHttpError => done && !failed && code >= 400;
        public string error => done ? failure : null;
        public float downloadProgress => done ? 1 : progress;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest { url = uri, method = "GET" };
        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest { url = uri, method = "POST", form = formData };

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest() {
            Begin();
            PlayerLoopHost.requests.Add(this);
            return new UnityWebRequestAsyncOperation { finished = () => done };
        }

        public void Abort() => cancel.Cancel();

        internal void Begin() => task = Task.Run(Run);

        // Called by the frame loop: publishes the result once the task has ended.
        internal bool Poll() {
            if (!task.IsCompleted) return false;
            downloadHandler.data = body ?? new byte[0];
            done = true;
            return true;
        }

        async Task Run() {
            try {
                if (url.StartsWith("file://")) {
                    body = await File.ReadAllBytesAsync(Uri.UnescapeDataString(url.Substring(7)), cancel.Token);
                    code = 200;
                    return;
                }
                using var req = new HttpRequestMessage(new HttpMethod(method), url);
                if (form != null) req.Content = new FormUrlEncodedContent(form.fields);
                // Content headers such as Content-Type are not request headers in HttpClient, so
                // TryAddWithoutValidation refuses them and they are dropped without any error,
                // while Unity sends such a header with the request.
                foreach (var h in headers) req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                req.Headers.ExpectContinue = useHttpContinue;
                using var resp = await http.SendAsync(req, HttpCompletionOption.ResponseHeadersRead, cancel.Token);
                code = (long)resp.StatusCode;
                var total = resp.Content.Headers.ContentLength ?? 0;
                using var stream = await resp.Content.ReadAsStreamAsync(cancel.Token);
                var buffer = new MemoryStream();
                var chunk = new byte[65536];
                int n;
                while ((n = await stream.ReadAsync(chunk, cancel.Token)) > 0) {
                    buffer.Write(chunk, 0, n);
                    if (total > 0) progress = Math.Min(1f, (float)buffer.Length / total);
                }
                body = buffer.ToArray();
                if (code >= 400) failure = "HTTP/1.1 " + code + " " + resp.ReasonPhrase;
            }
            catch (Exception) when (cancel.IsCancellationRequested) { failed = true; failure = "Request aborted"; }
            catch (Exception) { failed = true; failure = "Cannot connect to destination host"; }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class DownloadHandler {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
    }
}

namespace UnityEngine {
    // Form fields posted as application/x-www-form-urlencoded.
    public class WWWForm {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
    }

    // Fetches on a Task; isDone can be polled without running frames.
    public class WWW {
        readonly UnityWebRequest req;
        public WWW(string url) {
            req = UnityWebRequest.Get(url);
            req.Begin();
        }
        public bool isDone => req.task.IsCompleted;
        public byte[] bytes => req.body ?? new byte[0];
        public string text => Encoding.UTF8.GetString(bytes);
    }
}
