using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MELLATECOfflinePlayer.Tests
{
    /// <summary>
    /// xUnit creates one Host for all classes in the "host" collection and disposes it after the
    /// last of them.
    /// </summary>
    [CollectionDefinition("host")]
    public class HostCollection : ICollectionFixture<Host> { }

    // The web UI runs from host/start (host/test starts it); the LMS stand-in runs here, on a copy of its data that tests change.
    public class Host : IDisposable
    {
        /// <summary>
        /// FindRoot walks up from the test binaries' folder until it finds a folder holding
        /// host/start.
        /// </summary>
        public static readonly string Root = FindRoot(AppDomain.CurrentDomain.BaseDirectory);
        public static readonly string App = Path.Combine(Root, "MELLATEC.Offline.Player.Web.UI");
        static readonly string StandIn = Path.Combine(Root, "stubs", "LmsStandIn");
        /// <summary>
        /// A new GUID per Host keeps each run's copied data apart.
        /// </summary>
        public readonly string LmsData = Path.Combine(Path.GetTempPath(), "lms-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Port 8086 is the web UI. Redirects are left unfollowed so their Location can be
        /// asserted.
        /// </summary>
        readonly HttpClient client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri("http://127.0.0.1:8086/") };
        Process lms;

        public Host()
        {
            foreach (var file in Directory.GetFiles(Path.Combine(StandIn, "data"), "*", SearchOption.AllDirectories))
            {
                // The file's path relative to the data folder is appended to LmsData, so
                // data/packages/x is copied to LmsData/packages/x.
                var copy = LmsData + file.Substring(Path.Combine(StandIn, "data").Length);
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            StartLms();
        }

        static string FindRoot(string folder) => File.Exists(Path.Combine(folder, "host", "start")) ? folder : FindRoot(Path.GetDirectoryName(folder.TrimEnd('/')));

        public void StartLms()
        {
            lms = Process.Start(new ProcessStartInfo("mono", $"\"{StandIn}/bin/LmsStandIn.exe\" \"{LmsData}\"") { UseShellExecute = false });
            Until(() => { try { return new WebClient().DownloadData("http://127.0.0.1:5080/blank.gif").Length > 0; } catch (WebException) { return false; } });
        }

        public void StopLms()
        {
            // WaitForExit after Kill makes sure the old process is gone before StartLms launches a
            // new one on the same port.
            lms.Kill();
            lms.WaitForExit();
        }

        public void EditLms(Action<JObject> edit)
        {
            var file = Path.Combine(LmsData, "lms.json");
            var data = JObject.Parse(File.ReadAllText(file));
            edit(data);
            File.WriteAllText(file, data.ToString());
        }

        /// <summary>
        /// Only lms.json is copied back, overwriting the edited one; the other copied files are
        /// left as they are.
        /// </summary>
        public void ResetLms() => File.Copy(Path.Combine(StandIn, "data", "lms.json"), Path.Combine(LmsData, "lms.json"), true);

        public HttpResponseMessage Get(string path) => client.GetAsync(path).Result;

        public HttpResponseMessage Post(string path, params string[] form)
        {
            // The arguments are name/value pairs, so ("id", "11") becomes id=11. An odd last
            // element is dropped, and a repeated name makes ToDictionary throw.
            var fields = Enumerable.Range(0, form.Length / 2).ToDictionary(i => form[2 * i], i => form[2 * i + 1]);
            return client.PostAsync(path, new FormUrlEncodedContent(fields)).Result;
        }

        /// <summary>
        /// HTML-decoding lets assertions compare Turkish text that a page may write as entities.
        /// </summary>
        public static string Text(HttpResponseMessage response) => WebUtility.HtmlDecode(response.Content.ReadAsStringAsync().Result);

        public JToken Json(string path, params string[] form) => JToken.Parse(Text(Post(path, form)));

        public HttpResponseMessage SignIn(string user, string password = "1234") => Post("Account/SignIn", "UserName", user, "Password", password);

        public void SignInAndSync(string user)
        {
            SignIn(user);
            // A successful sync answers true, so a failed sync stops the test here.
            Assert.Equal(true, Json("Books/InitBooks").ToObject<bool>());
        }

        // The host writes the Location header in UTF-8; Mono's client reads it as Latin-1.
        public static string Location(HttpResponseMessage response) =>
            Encoding.UTF8.GetString(Encoding.GetEncoding("ISO-8859-1").GetBytes(response.Headers.Location.OriginalString));

        /// <summary>
        /// Until polls up to 150 times at 200 ms, about 30 seconds. It then calls done once more
        /// and asserts the result, so a condition still false fails the test.
        /// </summary>
        public static void Until(Func<bool> done)
        {
            for (var i = 0; i < 150 && !done(); i++)
                Thread.Sleep(200);
            Assert.True(done());
        }

        public void Dispose()
        {
            StopLms();
            Directory.Delete(LmsData, true);
        }
    }
}
