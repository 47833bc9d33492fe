/*
 * Calls the LMS web service over HTTP. Login and GetBooks send a GET to the service root plus a
 * path, with the escaped user name and password in the query string, and deserialize the UTF-8
 * JSON reply. Any exception, whether from the network, a non-success status or bad JSON, is
 * swallowed and turned into a result with Status false and a fixed connection error message. The
 * base address comes from the LMSAddress app setting, with a default used when the setting is
 * absent. GetBookDownloadLink and LRSpath only build URLs, and CheckAccess probes reachability.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using System.Net;

namespace MELLATEC.Offline.LMSIntegration
{
    public class LMSIntegrationManager
    {
        public LMSUser Login(LMSLoginModel Model)
        {
            return _Login(Model);
        }

        private LMSUser _Login(LMSLoginModel Model)
        {
            try
            {
                using (var wc = new WebClient())
                {
                    wc.Encoding = Encoding.UTF8;
                    return JsonConvert.DeserializeObject<LMSUser>(wc.DownloadString(string.Format("{0}?{1}", ServiceUrl + LoginPath, GetUserParameters(Model.Name, Model.Password))));
                }
            }
            catch { return new LMSUser() { ErrorMessage = ConnectErrorMessage, Status = false }; }
        }

        public LMSBookList GetBooks(string u, string p)
        {
            return _GetBooks(u, p);
        }

        private LMSBookList _GetBooks(string u, string p)
        {
            try
            {
                using (var wc = new WebClient())
                {
                    wc.Encoding = Encoding.UTF8;
                    return JsonConvert.DeserializeObject<LMSBookList>(wc.DownloadString(string.Format("{0}?{1}", ServiceUrl + BookListPath, GetUserParameters(u, p))));
                }
            }
            catch { return new LMSBookList() { ErrorMessage = ConnectErrorMessage, Status = false }; }
        }

        private string LMSAddress
        {
            get { return System.Configuration.ConfigurationManager.AppSettings["LMSAddress"] ?? "http://lms.example"; }
        }

        private string ServiceUrl
        {
            get { return LMSAddress + "/Services"; }
        }

        private string LoginPath { get { return "/Login"; } }
        private string PingPath { get { return "/ping"; } }
        private string BookListPath { get { return "/GetBookList2"; } }
        private string ConnectErrorMessage { get { return "Bağlantı sırasında bir hata oluştu."; } }
        
        private string DownloadPath { get { return "/BookDownload"; } }

        private string GetUserParameters(string u, string p)
        {
            // Null becomes empty and each value is percent-escaped, so u = "a b" and p = null give
            // "user_name=a%20b&password=".
            return string.Format("user_name={0}&password={1}", Uri.EscapeDataString(u ?? string.Empty), Uri.EscapeDataString(p ?? string.Empty));
        }

        public string GetBookDownloadLink(long id, string u, string p)
        {
            // This builds the link without contacting the server, and id is appended as a plain
            // number.
            return string.Format("{0}{1}?user_name={2}&password={3}&file_id={4}", ServiceUrl, DownloadPath, Uri.EscapeDataString(u ?? string.Empty), Uri.EscapeDataString(p ?? string.Empty), id);
        }

        public string LRSpath {
            get { return LMSAddress + "/Tincan/"; }
        }

        public bool CheckAccess()
        {
            string url = string.Format("{0}{1}", ServiceUrl, LoginPath);
            string parameters = "sender=yd";

            try
            {
                System.Net.WebClient client = new System.Net.WebClient();
                // This is a static, process-wide setting, so it also applies to other HTTP
                // requests, not only this one.
                System.Net.ServicePointManager.Expect100Continue = false;
                client.UploadString(url, parameters);

                // Any reply that raises no exception counts as access; the response body is not
                // examined.
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
