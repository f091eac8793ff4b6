/*
 * Sends HTTP requests through BestHTTP with certificate pinning. A static constructor loads a
 * client certificate and a set of server certificates from Resources. Each public verb builds its
 * request with CreateRequest, and GetResponse attaches the pinning validator and client
 * certificate, sends the request and wraps the reply in a Response for the caller. A server
 * certificate is accepted only when its subject and issuer common names differ and its public key
 * matches a loaded one. Completed requests and rejections are reported as events through a lazily
 * created Monitor.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using BestHTTP;
using BestHTTP.Authentication;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BRIBEVEL.Modules
{
    public static class SecureNetworking
    {
        /// <summary>
        /// Resources paths of the bundled server certificates that are pinned.
        /// </summary>
        private static string[] m_certificatesPaths;
        
        private const string m_certificatesClientPath = "Certificates/client.p12";

        /// <summary>
        /// Created on the first LogMonitorEvent call.
        /// </summary>
        private static Monitor _monitor;

        #region Properties

        /// <summary>
        /// Pinned server certificates; the validator compares only their public keys.
        /// </summary>
        private static IList<X509Certificate> m_certificates;
        private static X509Certificate m_certificatesClient;

        #endregion

        /// <summary>
        /// Runs once, on first use of the class. If any resource is missing, Load returns null and
        /// reading .bytes throws, which fails the type initializer and makes every later use of the
        /// class throw.
        /// </summary>
        static SecureNetworking()
        {
            m_certificatesPaths = new[]
            {
                "Certificates/bribevel.cer",
                "Certificates/bribevel_test_ca.cer",
            };
            
            m_certificatesClient = new X509Certificate(Resources.Load<TextAsset>(m_certificatesClientPath).bytes, "CLIENT_CERTIFICATE_PASSWORD", X509KeyStorageFlags.MachineKeySet | X509KeyStorageFlags.Exportable);
            
            // Fixed at startup; GetResponse and the validator only read it.
            m_certificates = m_certificatesPaths.Select(cp=> new X509Certificate(Resources.Load<TextAsset>(cp).bytes)).ToArray();
        }

        #region public methods                

        /// <summary>
        /// Returns immediately. The callback, if given, runs when BestHTTP completes the request.
        /// </summary>
        public static void Get(string url, string path, string login = null, string password = null, Action<Response> callback = null, NameValueCollection queryParameters = null)
        {
            var request = CreateRequest(url, path, HTTPMethods.Get, login, password, queryParameters: queryParameters);
            GetResponse(request, callback);
        }
        
        /// <summary>
        /// Raw-body overload: the bytes are sent exactly as given, without JSON encoding.
        /// </summary>
        public static void Post(string url, string path, string login = null, string password = null, byte[] data = null, Action<Response> callback = null, NameValueCollection queryParameters = null)
        {
            var request = CreateRequest(url, path, HTTPMethods.Post, login, password, data, queryParameters);
            request.RawData = data;
            GetResponse(request, callback);
        }

        /// <summary>
        /// The dictionary is sent as the flat JSON object built by DictionaryToDataArray, so a null
        /// dictionary sends {}.
        /// </summary>
        public static void Put(string url, string path, string login = null, string password = null, IDictionary<string, string> parameters = null, Action<Response> callback = null, NameValueCollection queryParameters = null)
        {
            var content = DictionaryToDataArray(parameters);
            var request = CreateRequest(url, path, HTTPMethods.Put, login, password, content, queryParameters);
            GetResponse(request, callback);
        }
        
        public static void Patch(string url, string path, string login = null, string password = null, IDictionary<string, string> parameters = null, Action<Response> callback = null, NameValueCollection queryParameters = null)
        {
            var content = DictionaryToDataArray(parameters);
            var request = CreateRequest(url, path, HTTPMethods.Patch, login, password, content, queryParameters);
            GetResponse(request, callback);
        }

        /// <summary>
        /// Encodes the dictionary as JSON and delegates to the byte-array Post.
        /// </summary>
        public static void Post(string url, string path, string login = null, string password = null, IDictionary<string, string> parameters = null, Action<Response> callback = null, NameValueCollection queryParameters = null)
        {
            var content = DictionaryToDataArray(parameters);
            Post(url, path, login, password, content, callback, queryParameters);
        }

        #endregion

        #region private methods

        /// <summary>
        /// This builds a flat JSON object of escaped string values. For example, {a:1,
        /// b:x} becomes {"a":"1","b":"x"}. A null or empty dictionary gives "{}".
        /// </summary>
        private static byte[] DictionaryToDataArray(IDictionary<string, string> parameters)
        {
            var content = string.Empty;
            if(parameters != null)
                foreach (var param in parameters)
                {
                    if (!string.IsNullOrEmpty(content))
                        content += ",";

                    content += "\"" + EscapeJson(param.Key) + "\":\"" + EscapeJson(param.Value) + "\"";
                }
                
            return Encoding.UTF8.GetBytes("{" + content + "}");
        }

        private static string EscapeJson(string s)
        {
            if (s == null) return s;
            var sb = new StringBuilder();
            foreach (var ch in s)
            {
                switch (ch)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (ch < ' ') sb.Append("\\u").Append(((int)ch).ToString("x4"));
                        else sb.Append(ch);
                        break;
                }
            }
            return sb.ToString();
        }

        private static void GetResponse(HTTPRequest request, Action<Response> callback)
        {
            // Logs noServerCertificates and throws before anything is sent when no pinned
            // certificates are loaded.
            if (m_certificates != null && m_certificates.Count > 0)
                request.CustomCertificationValidator += CustomCerticateValidator;
            else
            {
                LogMonitorEvent("noServerCertificates");
                throw new Exception("SecureNetwokring Exception: No server certificates found. Cannot verify server!");
            }
            
            //add client certificates if present. Client certificates enable the server to ensure the client is genuine
            if (m_certificatesClient != null)
            {
                request.ClientCertificate = m_certificatesClient;
            }

            // Taken before Send, so the logged duration covers the whole round trip.
            var sentTime = AppDateTime.UtcNow;
            request.Callback = (originalRequest, response) =>
            {
                if(callback != null)
                {
                    // A null BestHTTP response reaches the caller as a null Response, so callbacks
                    // must check for null before reading StatusCode.
                    callback.Invoke(response == null ? null : new Response(response.StatusCode, response.Data));
                }

                // This metrics event is logged after the caller's callback. The duration is in
                // whole milliseconds, and contentLength is added only when a body was set.
                var parameters = new Dictionary<string, string>();
                parameters.Add("url", originalRequest.Uri.AbsoluteUri);
                parameters.Add("method", originalRequest.MethodType.ToString());
                parameters.Add("statusCode", response == null ? "null" : response.StatusCode.ToString());
                parameters.Add("duration", ((int)(AppDateTime.UtcNow - sentTime).TotalMilliseconds).ToString());
                if(originalRequest.RawData != null)
                {
                    parameters.Add("contentLength", originalRequest.RawData.Length.ToString());
                }
                LogMonitorEvent("request", parameters);
            };

            request.Send();
        }

        /// <summary>
        /// Joins the base url and path with one slash. For example, url "base" and path "/users/"
        /// give "base/users". A path without a leading slash is left as is, including any trailing
        /// slash.
        /// </summary>
        private static HTTPRequest CreateRequest(string url, string path, HTTPMethods method, string login = null, string password = null, byte[] content = null, NameValueCollection queryParameters = null)
        {
            if (!url.EndsWith(('/').ToString()))
                url += "/";

            if (path.StartsWith(('/').ToString()))
            {
                path = path.TrimStart('/');
                path = path.TrimEnd('/');
            }

            if (queryParameters != null)
            {
                // A key may carry several values. Null or empty values are dropped, and keys and
                // values are percent-escaped, so a=1, a=2, b="" becomes "?a=1&a=2".
                var parameters = queryParameters.AllKeys
                    .SelectMany(
                        key => queryParameters.GetValues(key) ?? new string[0],
                        (key, value) => new { key, value }
                    )
                    .Where(a => !string.IsNullOrEmpty(a.value))
                    .Select(a => string.Format("{0}={1}", Uri.EscapeDataString(a.key), Uri.EscapeDataString(a.value)))
                    .ToArray();
                path += "?" + string.Join("&", parameters);
            }

            var request = new HTTPRequest(new Uri(url + path))
            {
                MethodType = method,
            };

            // Every request declares a JSON body, GETs included.
            request.SetHeader("Content-Type", "application/json; charset=UTF-8");

            //attach login information if present. Authentication enables the server to verify this request is coming from the player
            if (!string.IsNullOrEmpty(login) && !string.IsNullOrEmpty(password))
            {
                request.Credentials = new Credentials(AuthenticationTypes.Basic, login, password);
            }

            if (content != null)
            {
                request.RawData = content;
            }

            return request;
        }
        
        #endregion
        
        #region Certificate methods

        /// <summary>
        /// First rejects the certificate when its subject CN equals its issuer CN. It then accepts
        /// only if the server's public key bytes equal those of a pinned certificate. Each kind of
        /// rejection logs its own event.
        /// </summary>
        private static bool CustomCerticateValidator(HTTPRequest serverRequest, X509Certificate serverCertificate, X509Chain chain)
        {
            var serverCN =  GetSubjectCommonName(serverCertificate.Subject);
            var serverIssuer = GetSubjectCommonName(serverCertificate.Issuer);
            if (serverCN == serverIssuer)
            {
                LogMonitorEvent("selfSignedCertificate");
                return false;
            }

            var serverPublicKey = serverCertificate.GetPublicKey();
            if (m_certificates != null && m_certificates.Any(c => serverPublicKey.SequenceEqual(c.GetPublicKey())))
            {
                return true;
            }

            LogMonitorEvent("certificateDenied");
            return false;
        }

        /// <summary>
        /// Takes the first comma-separated part that contains CN= and returns the text after its
        /// last '='. For example, "CN=api, O=Org" gives "api".
        /// </summary>
        private static string GetSubjectCommonName(string subject)
        {
            var subjectInfo = subject.Split(new[] { ',' });
            if (subjectInfo.Length > 0)
            {
                return subjectInfo.First(s => s.Contains("CN=")).Split('=').LastOrDefault();
            }

            return null;
        }
        
        #endregion
        
        #region Housekeeping Metrics

        /// <summary>
        /// Creates the Monitor on first use and reuses it for every event.
        /// </summary>
        private static void LogMonitorEvent(string eventId, IDictionary<string, string> parameters = null)
        {
            if (_monitor == null)
            {
                _monitor = new Monitor(nameof(SecureNetworking));
            }
            _monitor.LogEvent(eventId, parameters);
        }
        
        #endregion

        #region Nested types

        /// <summary>
        /// Immutable status and body, with lazily cached text and texture views of the body.
        /// </summary>
        public class Response
        {
            #region Properties

            private string dataAsText;
            private Texture2D texture;

            #endregion
            
            public Response(int statusCode, byte[] data)
            {
                Data = data;
                StatusCode = statusCode;
            }

            public byte[] Data { get; private set; }
            public int StatusCode { get; private set; }

            public bool IsSuccess
            {
                get
                {
                    // && binds tighter than ||, so this means 2xx or 304: 204 counts as success,
                    // while 302 and 404 do not.
                    return StatusCode >= 200 && StatusCode < 300 || StatusCode == 304;
                }
            }
            
            public string DataAsText
            {
                get
                {
                    if (Data == null)
                        return string.Empty;

                    // An empty decoded string is not cached, so it is decoded again on the next
                    // read.
                    if (!string.IsNullOrEmpty(dataAsText)) return dataAsText;
                    dataAsText = Encoding.UTF8.GetString(Data, 0, Data.Length);
                    return dataAsText;
                }
            }

            public Texture2D DataAsTexture2D
            {
                get
                {
                    if (Data == null)
                        return null;
                    if (texture != null) return texture;
                    // LoadImage resizes this 0x0 placeholder to the decoded image's size. The
                    // texture is created once, so every caller shares the same instance.
                    texture = new Texture2D(0,0, TextureFormat.ARGB32, false);
                    texture.LoadImage(Data);
                    return texture;
                }
            }
        }
        #endregion
    }
}
