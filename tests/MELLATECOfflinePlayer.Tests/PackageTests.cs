/*
 * Tests downloading, opening and deleting one user's packages through the web UI. xUnit builds a
 * new instance for each test, so the constructor signs in and syncs ogrenci before every test.
 * Downloads run in the background, so the tests poll AsyncState/GetPackageStatus or
 * CheckPackageStatus. Tests that need a fresh download delete the package first, because the
 * shared host keeps packages from earlier tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using Xunit;

namespace MELLATECOfflinePlayer.Tests
{
    [Collection("host")]
    public class PackageTests
    {
        readonly Host host;
        public PackageTests(Host host)
        {
            this.host = host;
            host.SignInAndSync("ogrenci");
        }

        /// <summary>
        /// Parts of unit 11 are stored under Packages/5/11/&lt;part&gt;.
        /// </summary>
        static string PartFolder(int part) => Path.Combine(Host.App, "Packages", "5", "11", part.ToString());

        bool Downloaded(int part) => host.Json("Books/CheckPackageStatus", "id", part.ToString()).ToObject<bool>();

        void Download(int part)
        {
            // Download skips parts that are already stored.
            if (Downloaded(part)) return;
            Assert.Equal(true, host.Json("Books/DownloadPackage", "id", part.ToString()).ToObject<bool>());
            // It waits until the background status reads 101.
            Host.Until(() => host.Json("AsyncState/GetPackageStatus").ToObject<int>() == 101);
        }

        [Fact]
        public void DownloadStoresTheEncryptedPackage()
        {
            if (Downloaded(111)) host.Post("Books/DeletePackage", "id", "111");
            Download(111);
            Assert.True(Downloaded(111));
            var stored = File.ReadAllBytes(Path.Combine(PartFolder(111), "111.sbencrypt"));
            // A stored file whose first two bytes are not "PK" is not a plain zip, and the
            // downloaded zip must not be left beside it.
            Assert.NotEqual("PK", System.Text.Encoding.ASCII.GetString(stored, 0, 2));
            Assert.False(File.Exists(Path.Combine(PartFolder(111), "111.zip")));
            Assert.Equal("101", Host.Text(host.Get("AsyncState/GetPackageStatus2")));
        }

        [Fact]
        public void FailedDownloadIsNotMarkedDownloaded()
        {
            if (Downloaded(112)) host.Post("Books/DeletePackage", "id", "112");
            host.StopLms();
            try
            {
                // DownloadPackage only starts the download, so it answers true even with the LMS
                // stopped. The two-second sleep gives the background download time to fail.
                Assert.Equal(true, host.Json("Books/DownloadPackage", "id", "112").ToObject<bool>());
                System.Threading.Thread.Sleep(2000);
                Assert.False(Downloaded(112));
            }
            finally { host.StartLms(); }
        }

        [Fact]
        public void DownloadAllFetchesEveryPartOfTheUnit()
        {
            foreach (var part in new[] { 111, 112 })
                if (Downloaded(part)) host.Post("Books/DeletePackage", "id", part.ToString());
            // Given the unit id 11, DownloadAllPackage fetches both of the unit's parts.
            Assert.Equal(true, host.Json("Books/DownloadAllPackage", "id", "11").ToObject<bool>());
            Host.Until(() => Downloaded(111) && Downloaded(112));
        }

        [Fact]
        public void OpenRedirectsToTheServedLaunchPage()
        {
            Download(111);
            // The branch saved here comes back as SubeAdi in the launch URL.
            Assert.Equal("True", Host.Text(host.Post("Books/savesube", "id", "Merkez Şube")));
            var location = Host.Location(host.Get("Books/OpenPackage/111"));
            // OpenPackage redirects to an unpacked copy under Packages/5/tmp/z, whose query
            // carries the LRS endpoint, the open id and the branch.
            Assert.StartsWith("/Packages/5/tmp/z/index.html?is_offline_platform=false&", location);
            var query = System.Web.HttpUtility.ParseQueryString(location.Split('?')[1]);
            Assert.Equal("http://127.0.0.1:5080/Tincan/", query["lrsendpoint"]);
            Assert.Equal("1", query["open_id"]);
            Assert.Equal("Merkez Şube", query["SubeAdi"]);
            Assert.Contains("<h1>Paket 100</h1>", Host.Text(host.Get(location)));
        }

        [Fact]
        public void DeleteRemovesThePackage()
        {
            Download(112);
            // DeletePackage answers with the part's unit id, 11.
            Assert.Equal(11, host.Json("Books/DeletePackage", "id", "112").ToObject<int>());
            Assert.False(Downloaded(112));
            Assert.False(Directory.Exists(PartFolder(112)));
        }
    }
}
