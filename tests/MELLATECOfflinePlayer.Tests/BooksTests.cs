using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MELLATECOfflinePlayer.Tests
{
    [Collection("host")]
    public class BooksTests
    {
        readonly Host host;
        public BooksTests(Host host) { this.host = host; }

        /// <summary>
        /// Ids posts the form, parses the answer as a JSON array and takes each element's Id as a
        /// long in order, so Assert.Equal also checks the order.
        /// </summary>
        long[] Ids(string path, params string[] form) => host.Json(path, form).Select(x => x.Value<long>("Id")).ToArray();

        [Fact]
        public void ShelfPageRendersForTheSignedInUser()
        {
            host.SignIn("ogrenci");
            var page = Host.Text(host.Get("Books/Index"));
            Assert.Contains("Kitaplarım", page);
            // The shelf page refers to the user's package folder, '/Packages/5', which the sync
            // test below also uses for pictures.
            Assert.Contains("'/Packages/5'", page);
        }

        [Fact]
        public void SyncStoresBooksUnitsPartsPicturesAndBranches()
        {
            host.SignInAndSync("ogrenci");
            Assert.Equal(new long[] { 1, 2 }, Ids("Books/GetLocalList", "openId", "0"));
            Assert.Equal(new long[] { 11, 12 }, Ids("Books/GetLocalBookUnits", "id", "1"));
            // The parts come back as 112 then 111, the store's order, not sorted by Id.
            Assert.Equal(new long[] { 112, 111 }, Ids("Books/GetLocalUnitParts", "id", "11"));
            Assert.Contains(1L, Ids("Books/GetOnlineBookList"));
            Assert.Equal("Merkez Şube", host.Json("Books/GetLocalSubeList", "openId", "0").Single().Value<string>("booksubead"));
            // The picture path follows the ids of the synced data: book 1, unit 11, part 111 give
            // Packages/5/img/1/u/11/111.jpg.
            Assert.True(File.Exists(Path.Combine(Host.App, "Packages", "5", "img", "1", "u", "11", "111.jpg")));
        }

        [Fact]
        public void SyncRemovesWhatTheLmsNoLongerListsAndMarksUpdates()
        {
            host.SignInAndSync("ogrenci");
            // With the first user listing only book 1, the next InitBooks deletes book 2 from the
            // local store.
            host.EditLms(data => data["users"][0]["books"] = new JArray(1));
            host.Json("Books/InitBooks");
            Assert.Equal(new long[] { 1 }, Ids("Books/GetLocalList", "openId", "0"));
            host.EditLms(data =>
            {
                // The edit drops the book's second unit and the first part of unit 11. It then
                // dates the remaining part, 112 per the asserts below, a day ahead in dd/MM/yyyy
                // HH:mm, so the sync sees it as newer than the stored copy.
                var book = data["books"][0];
                ((JArray)book["unit_list"]).RemoveAt(1);
                var parts = (JArray)book["unit_list"][0]["unit_parts_list"];
                parts.RemoveAt(0);
                parts[0]["modified_date"] = DateTime.Now.AddDays(1).ToString("dd/MM/yyyy HH:mm");
            });
            try
            {
                Assert.Equal(true, host.Json("Books/InitBooks").ToObject<bool>());
                Assert.Equal(new long[] { 1 }, Ids("Books/GetLocalList", "openId", "0"));
                Assert.Equal(new long[] { 11 }, Ids("Books/GetLocalBookUnits", "id", "1"));
                var part = host.Json("Books/GetLocalUnitParts", "id", "11").Single();
                Assert.Equal(112, part.Value<long>("Id"));
                Assert.True(part.Value<bool>("IsUpdateAvailable"));
            }
            finally { host.ResetLms(); }
            // lms.json is reset, and a new sync brings book 2 back.
            host.Json("Books/InitBooks");
            Assert.Equal(new long[] { 1, 2 }, Ids("Books/GetLocalList", "openId", "0"));
        }

        [Fact]
        public void SyncRefusedByTheLmsGivesItsMessage()
        {
            host.SignIn("ogrenci");
            // With the LMS password changed, the password the UI stored at sign-in no longer
            // matches, so InitBooks returns the LMS's message string instead of true.
            host.EditLms(data => data["users"][0]["password"] = "degisti");
            try { Assert.Equal("Kullanıcı adı veya şifre hatalı.", host.Json("Books/InitBooks").ToObject<string>()); }
            finally { host.ResetLms(); }
        }

        [Fact]
        public void StaffSyncAddsTheStaffBooksAndKeepsTheUsersOwn()
        {
            host.SignInAndSync("ogrenci");
            // InitBooks2 adds book 4 to the user's own books 1 and 2, and a plain InitBooks
            // narrows the list back to what the LMS lists for the user.
            Assert.Equal(true, host.Json("Books/InitBooks2").ToObject<bool>());
            Assert.Equal(new long[] { 1, 2, 4 }, Ids("Books/GetLocalList", "openId", "0"));
            host.Json("Books/InitBooks");
            Assert.Equal(new long[] { 1, 2 }, Ids("Books/GetLocalList", "openId", "0"));
        }

        [Fact]
        public void BranchFilterKeepsAllBooksOnlyForRoleTwo()
        {
            host.SignInAndSync("ogrenci");
            // With openId 1 the list is filtered: ogrenci keeps only book 1 of its two, while
            // ogretmen gets books 3 and 5.
            Assert.Equal(new long[] { 1 }, Ids("Books/GetLocalList", "openId", "1"));
            host.SignInAndSync("ogretmen");
            Assert.Equal(new long[] { 3, 5 }, Ids("Books/GetLocalList", "openId", "1"));
        }

        [Fact]
        public void OneUsersBooksDoNotShowForAnother()
        {
            host.SignInAndSync("ogrenci");
            // The second user's sign-in and sync replace what is shown: book 1, its unit 11 and
            // that unit's parts no longer appear, and the branch list holds ogretmen's single
            // branch.
            host.SignInAndSync("ogretmen");
            Assert.DoesNotContain(1L, Ids("Books/GetLocalList", "openId", "0"));
            Assert.Empty(Ids("Books/GetLocalBookUnits", "id", "1"));
            Assert.Empty(Ids("Books/GetLocalUnitParts", "id", "11"));
            Assert.Equal("Kuzey Şube", host.Json("Books/GetLocalSubeList", "openId", "0").Single().Value<string>("booksubead"));
        }
    }
}
