/*
 * Tests the web UI's program-level actions: keeping statements per account, the program date from
 * sign-in, downloading and applying an update with a restart, cleaning folders in arabellek, and
 * the registry check. The update test waits for the web UI to come back under a new process id. It
 * also checks that the update zip was unpacked and removed.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace MELLATECOfflinePlayer.Tests
{
    [Collection("host")]
    public class ProgramTests
    {
        readonly Host host;
        public ProgramTests(Host host) { this.host = host; }

        /// <summary>
        /// arabellek is the folder inside the app where the update is downloaded and unpacked.
        /// </summary>
        static readonly string Arabellek = Path.Combine(Host.App, "arabellek");

        string[] Statements(string action) => host.Json("Books/" + action).Select(x => x.ToObject<string>()).ToArray();

        [Fact]
        public void StatementsAreKeptPerAccountUntilDeleted()
        {
            host.SignIn("ogretmen");
            // Clearing each account before saving makes it start with only the statement saved
            // here.
            host.Post("Books/deletelocal", "value", "true");
            host.Post("Books/savestatement", "statement", "{\"verb\":\"ogretmen\"}");
            host.SignIn("ogrenci");
            host.Post("Books/deletelocal", "value", "true");
            host.Post("Books/savestatement", "statement", "{\"verb\":\"completed\"}");

            // getStatements returns only the signed-in account's statements, while
            // GetAllLocalStatements also returns the other account's.
            Assert.Equal(new[] { "{\"verb\":\"completed\"}" }, Statements("getStatements"));
            Assert.Contains("{\"verb\":\"ogretmen\"}", Statements("GetAllLocalStatements"));
            // deletelocal with false answers false and keeps the statements.
            Assert.Equal(false, host.Json("Books/deletelocal", "value", "false").ToObject<bool>());
            Assert.Single(Statements("getStatements"));
            Assert.Equal(true, host.Json("Books/deletelocal", "value", "true").ToObject<bool>());
            Assert.Empty(Statements("getStatements"));
        }

        [Fact]
        public void VersionIsTheProgramDateFromSignIn()
        {
            host.SignIn("ogrenci");
            Assert.Equal(new DateTime(2026, 12, 1, 10, 0, 0), DateTime.Parse(Host.Text(host.Post("Books/verskontrol"))));
        }

        [Fact]
        public void UpdateIsDownloadedExtractedAndTheProgramComesBack()
        {
            host.SignIn("ogrenci");
            // Removing arabellek makes the download start from nothing.
            if (Directory.Exists(Arabellek)) Directory.Delete(Arabellek, true);
            var zip = Path.Combine(Arabellek, "dosya1.zip");
            Assert.Equal(true, host.Json("Books/verguncelle").ToObject<bool>());
            // The test waits for a non-empty dosya1.zip and a background status of 100.
            Host.Until(() => File.Exists(zip) && new FileInfo(zip).Length > 0 && host.Json("AsyncState/GetPackageStatus2").ToObject<int>() == 100);

            // The web UI's process id before the update, compared after the restart.
            var process = File.ReadAllText(Path.Combine(Host.Root, "host", "run", "fastcgi.pid"));
            host.Post("Books/verrarac");
            // While the web UI restarts, requests fail with an AggregateException from .Result or
            // answer 5xx; both count as not back yet.
            Host.Until(() => { try { return (int)host.Get("Account/SignIn").StatusCode < 500; } catch (AggregateException) { return false; } });
            Assert.NotEqual(process, File.ReadAllText(Path.Combine(Host.Root, "host", "run", "fastcgi.pid")));
            // The zip is gone and surum.txt exists, so the update was unpacked.
            Assert.False(File.Exists(zip));
            Assert.True(File.Exists(Path.Combine(Arabellek, "surum.txt")));
        }

        [Fact]
        public void CleaningEmptiesOnlyFoldersInsideArabellek()
        {
            host.SignIn("ogrenci");
            var inside = Path.Combine(Arabellek, "eski");
            var outside = Path.Combine(Path.GetTempPath(), "arabellek-disi-" + Guid.NewGuid().ToString("N"));
            foreach (var folder in new[] { inside, outside })
            {
                Directory.CreateDirectory(Path.Combine(folder, "alt"));
                File.WriteAllText(Path.Combine(folder, "alt", "a.txt"), "a");
                // The same action is given one folder inside arabellek and one outside it; only
                // the inside one may be removed.
                host.Post("Books/arabellekfoldertemz", "klasor", folder);
            }
            Assert.False(Directory.Exists(inside));
            Assert.True(File.Exists(Path.Combine(outside, "alt", "a.txt")));
            // The outside folder is the test's own and is deleted here.
            Directory.Delete(outside, true);
        }

        [Fact]
        public void RegistryVersionIsReported()
        {
            host.SignIn("ogrenci");
            // On this host the UI reports that .NET Framework 4.5 or later is not detected.
            Assert.Equal(".NET Framework Version 4.5 or later is not detected.", Host.Text(host.Post("Books/Get45PlusFromRegistry")));
        }
    }
}
