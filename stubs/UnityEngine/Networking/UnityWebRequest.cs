// Stand-in for UnityEngine.Networking.UnityWebRequest: hands on to HttpClient; host names mapped by KART_HOST_MAP.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpRequestOptionsKey<bool> Mapped = new HttpRequestOptionsKey<bool>("kart-mapped");
        // A host mapped to this machine (the game-server stand-in) is taken with its test certificate.
        static readonly HttpClient client = new HttpClient(new HttpClientHandler
        {
            ServerCertificateCustomValidationCallback = (request, cert, chain, errors) =>
                errors == System.Net.Security.SslPolicyErrors.None || (request.Options.TryGetValue(Mapped, out bool mapped) && mapped)
        });

        readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        byte[] body;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        /// <summary>
        /// Always creates a handler that keeps the response body, so even a request built with this
        /// constructor has downloadHandler.data and text set once it is done; Unity's constructor
        /// leaves downloadHandler null unless a handler is passed in.
        /// </summary>
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public bool isDone { get; private set; }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET"); }

        public static UnityWebRequest Put(string uri, string bodyData) { return Put(uri, Encoding.UTF8.GetBytes(bodyData)); }

        public static UnityWebRequest Put(string uri, byte[] bodyData) { return new UnityWebRequest(uri, "PUT") { body = bodyData }; }

        public void SetRequestHeader(string name, string value) { headers[name] = value; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            Task<(long, string, byte[])> task = Send();
            op.Schedule(() => task.IsCompleted, () =>
            {
                try
                {
                    (long code, string reason, byte[] data) = task.Result;
                    responseCode = code;
                    downloadHandler.data = data;
                    isHttpError = code >= 400;
                    if (isHttpError) error = "HTTP/1.1 " + code + " " + reason;
                }
                catch (AggregateException e)
                {
                    isNetworkError = true;
                    error = e.InnerException?.Message;
                }
                isDone = true;
            });
            return op;
        }

        async Task<(long, string, byte[])> Send()
        {
            var original = new Uri(url);
            Uri target = KartSettings.MapUri(original);
            var message = new HttpRequestMessage(new HttpMethod(method), target);
            if (target != original)
            {
                message.Headers.Host = original.Authority;
                message.Options.Set(Mapped, true);
            }
            string contentType = null;
            foreach (var h in headers)
                if (h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) contentType = h.Value;
                else message.Headers.TryAddWithoutValidation(h.Key, h.Value);
            if (body != null)
            {
                message.Content = new ByteArrayContent(body);
                if (contentType != null) message.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
            }
            using (var cancel = new System.Threading.CancellationTokenSource(timeout > 0 ? timeout * 1000 : -1))
            using (HttpResponseMessage response = await client.SendAsync(message, cancel.Token))
                return ((long)response.StatusCode, response.ReasonPhrase, await response.Content.ReadAsByteArrayAsync());
        }

        /// <summary>
        /// Does nothing here, and disposing is not needed; Unity's Dispose releases the request's
        /// native resources.
        /// </summary>
        public void Dispose() { }
    }
}
