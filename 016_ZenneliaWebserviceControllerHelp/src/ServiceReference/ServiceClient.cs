using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Serialization;

namespace Zennelia.Webservice.Controller.ServiceReference
{
    /// <summary>
    /// HTTP transport to the customer web services. Bodies are XML (XmlSerializer), plain
    /// answers are text. The base URL is the HKCU value Globals\Settings\WebserviceUrl.
    /// </summary>
    internal class ServiceClient : IDisposable
    {
        private const string KeySettings = @"Software\Valsatec + Beldevan GmbH\Globals\Settings";

        private const string DefaultUrl = "https://webservice.zennelia.example/zennelia/";

        /// <summary>
        /// This Encoding applies to DownloadString; Post encodes and decodes with UTF-8 itself.
        /// </summary>
        private readonly WebClient _webClient = new WebClient { Encoding = Encoding.UTF8 };

        internal static string BaseUrl
        {
            get
            {
                // Read on every call, so a changed registry value applies to the next request.
                using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(KeySettings))
                {
                    var url = key?.GetValue("WebserviceUrl") as string;
                    // A stored URL ends in exactly one slash, e.g. "x/api//" becomes "x/api/", so
                    // paths can be appended directly.
                    return string.IsNullOrEmpty(url) ? DefaultUrl : url.TrimEnd('/') + "/";
                }
            }
        }

        /// <summary>
        /// True when the service answers "ping" within 2 seconds.
        /// </summary>
        internal static bool IsReachable()
        {
            try
            {
                // Any exception, including an HTTP error status or the timeout, counts as
                // unreachable.
                var request = WebRequest.Create(BaseUrl + "ping");
                request.Timeout = 2000;
                using (request.GetResponse())
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        internal string Get(string path)
        {
            return _webClient.DownloadString(BaseUrl + path);
        }

        internal T Get<T>(string path)
        {
            using (var reader = new StringReader(Get(path)))
            {
                // Throws InvalidOperationException when the answer is not XML of T.
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        internal string Post<T>(string path, T body)
        {
            using (var stream = new MemoryStream())
            {
                new XmlSerializer(typeof(T)).Serialize(stream, body);
                // The body XmlSerializer writes to a stream is UTF-8, matching this header.
                _webClient.Headers[HttpRequestHeader.ContentType] = "text/xml; charset=utf-8";
                // Trimmed so callers can compare with "true" directly.
                return Encoding.UTF8.GetString(_webClient.UploadData(BaseUrl + path, "POST", stream.ToArray())).Trim();
            }
        }

        public void Dispose()
        {
            _webClient.Dispose();
        }
    }
}
