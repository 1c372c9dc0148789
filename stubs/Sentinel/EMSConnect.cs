// Stand-in for the EMS web-service client (Gemalto.PSC.Utils), which can't be had here: a small
// working replacement that sends real HTTP requests to emsURL + "/" + emsWSVersion + path.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace Gemalto.PSC.Utils
{
    public class EMSConnectConfig
    {
        public string emsURL;
        public string emsPort;
        public string emsWSVersion;
    }

    public class EMSResponse
    {
        /// <summary>The HTTP status's name as .NET spells it: "OK", "Created", "Unauthorized".</summary>
        public string serverCode;
        public string serverMessage;
        /// <summary>The id at the end of a Created reply's Location header.</summary>
        public string successLocation;
    }

    public class EMSConnect
    {
        public string EMSSessionId;
        public EMSResponse emsResponse = new EMSResponse();

        /// <summary>Sends the parameters as a form body.</summary>
        public void Post(EMSConnectConfig config, string body, string path, Dictionary<string, string> parameters)
        {
            Send("POST", Url(config, path, null), "application/x-www-form-urlencoded", Encode(parameters));
        }

        public void Get(EMSConnectConfig config, string body, string path, Dictionary<string, string> parameters)
        {
            Send("GET", Url(config, path, parameters), null, null);
        }

        /// <summary>Sends the body as XML.</summary>
        public void Put(EMSConnectConfig config, string body, string path, Dictionary<string, string> parameters)
        {
            Send("PUT", Url(config, path, parameters), "application/xml", body);
        }

        static string Encode(Dictionary<string, string> parameters)
        {
            return string.Join("&", parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? "")));
        }

        /// <summary>emsPort is the port unless emsURL names its own.</summary>
        static Uri Url(EMSConnectConfig config, string path, Dictionary<string, string> parameters)
        {
            var url = new UriBuilder(config.emsURL.TrimEnd('/') + "/" + config.emsWSVersion + path);
            if (new Uri(config.emsURL).IsDefaultPort)
            {
                url.Port = int.Parse(config.emsPort);
            }
            if (parameters != null && parameters.Count > 0)
            {
                url.Query = Encode(parameters);
            }
            return url.Uri;
        }

        /// <summary>
        /// An error status fills emsResponse like any other; a request that reaches no server throws.
        /// </summary>
        void Send(string method, Uri url, string contentType, string body)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            if (!string.IsNullOrEmpty(EMSSessionId))
            {
                request.Headers.Add(HttpRequestHeader.Cookie, "JSESSIONID=" + EMSSessionId);
            }
            if (body != null)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                request.ContentType = contentType;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                response = (HttpWebResponse)e.Response;
            }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                string location = response.Headers["Location"];
                emsResponse = new EMSResponse
                {
                    serverCode = response.StatusCode.ToString(),
                    serverMessage = reader.ReadToEnd(),
                    successLocation = location == null ? null : Path.GetFileNameWithoutExtension(new Uri(url, location).AbsolutePath),
                };
            }
        }
    }
}
