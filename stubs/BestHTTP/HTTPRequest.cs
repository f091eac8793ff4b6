// Stands in for BestHTTP's HTTPRequest: sent through HttpClient, the answer handed back on the main thread.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using BestHTTP.Authentication;
using UnityEngine;

namespace BestHTTP
{
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public enum HTTPMethods
    {
        Get,
        Post,
        Put,
        Patch,
    }

    public class HTTPRequest
    {
        readonly Dictionary<string, string> headers = new Dictionary<string, string>();

        public Uri Uri { get; }

        public HTTPMethods MethodType { get; set; }

        public byte[] RawData { get; set; }

        public Credentials Credentials { get; set; }

        public X509Certificate ClientCertificate { get; set; }

        public OnRequestFinishedDelegate Callback { get; set; }

        /// <summary>
        /// When set, it alone decides whether the server's certificate is trusted.
        /// </summary>
        public event Func<HTTPRequest, X509Certificate, X509Chain, bool> CustomCertificationValidator;

        public HTTPRequest(Uri uri)
        {
            Uri = uri;
        }

        public void SetHeader(string name, string value)
        {
            headers[name] = value;
        }

        /// <summary>
        /// Sends in the background; Callback then gets the response, or null when the request
        /// failed without one.
        /// </summary>
        public HTTPRequest Send()
        {
            HTTPUpdateDelegator.CheckInstance();
            Task.Run(async () =>
            {
                HTTPResponse response = null;
                Exception error = null;
                try
                {
                    response = await SendAsync();
                }
                catch (Exception e)
                {
                    error = e;
                }

                HTTPUpdateDelegator.Enqueue(() =>
                {
                    if (error != null) Debug.LogWarning("BestHTTP: " + MethodType + " " + Uri + " failed: " + error.GetBaseException().Message);
                    Callback?.Invoke(this, response);
                });
            });
            return this;
        }

        async Task<HTTPResponse> SendAsync()
        {
            using (HttpClientHandler handler = new HttpClientHandler())
            using (HttpClient client = new HttpClient(handler))
            {
                if (ClientCertificate != null) handler.ClientCertificates.Add(new X509Certificate2(ClientCertificate));
                Func<HTTPRequest, X509Certificate, X509Chain, bool> validator = CustomCertificationValidator;
                // The code's validator is the only judge, as with BestHTTP: the name the server is
                // reached by (a mapped address) and the chain errors don't overrule it.
                if (validator != null) handler.ServerCertificateCustomValidationCallback = (message, certificate, chain, errors) => validator(this, certificate, chain);

                // The connection goes where KART_HOST_MAP sends the host; the Host header, and with
                // it the TLS server name, stays the code's.
                HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), KartSettings.MapUri(Uri));
                message.Headers.Host = Uri.Authority;
                if (RawData != null) message.Content = new ByteArrayContent(RawData);
                foreach (KeyValuePair<string, string> header in headers)
                {
                    if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value)) message.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }

                if (Credentials != null) message.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(Credentials.UserName + ":" + Credentials.Password)));

                using (HttpResponseMessage answer = await client.SendAsync(message))
                {
                    return new HTTPResponse((int)answer.StatusCode, await answer.Content.ReadAsByteArrayAsync());
                }
            }
        }
    }
}
