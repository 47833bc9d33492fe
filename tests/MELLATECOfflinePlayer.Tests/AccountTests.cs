using System.IO;
using MELLATEC.Offline.LMSIntegration;
using Xunit;

namespace MELLATECOfflinePlayer.Tests
{
    [Collection("host")]
    public class AccountTests
    {
        readonly Host host;
        public AccountTests(Host host) { this.host = host; }

        /// <summary>
        /// The web UI keeps the signed-in user's name in ui.j and empties it on Exit, as the
        /// sign-out test shows.
        /// </summary>
        static string UiJ => File.ReadAllText(Path.Combine(Host.App, "ui.j"));

        [Fact]
        public void SignInPageShowsTheFormAndIndexLeadsThere()
        {
            // Signing out first makes Index find no account, so it redirects to SignIn whatever an
            // earlier test left behind.
            host.Get("Account/Exit");
            Assert.Equal("/Account/SignIn", Host.Location(host.Get("Account/Index")));
            var page = Host.Text(host.Get("Account/SignIn"));
            Assert.Contains("action=\"/Account/SignIn\"", page);
            Assert.Contains("name=\"UserName\"", page);
            Assert.Contains("name=\"Password\"", page);
        }

        [Fact]
        public void EmptyFieldIsRefused()
        {
            // An empty Password alone is enough to be refused, and the text shown is the UI's own
            // message, not the LMS's.
            var page = Host.Text(host.Post("Account/SignIn", "UserName", "ogrenci", "Password", ""));
            Assert.Contains("Tüm alanları doldurmanız gerekmektedir.", page);
        }

        [Fact]
        public void WrongPasswordShowsTheLmsMessage()
        {
            var page = Host.Text(host.SignIn("ogrenci", "yanlis"));
            Assert.Contains("HATA!", page);
            Assert.Contains("Kullanıcı adı veya şifre hatalı.", page);
        }

        [Fact]
        public void UnreachableLmsIsToldAndCheckAccessTurnsFalse()
        {
            host.SignIn("ogrenci");
            Assert.Equal(true, host.Json("Books/CheckAccess").ToObject<bool>());
            host.StopLms();
            // The finally block restarts the LMS even when an assertion fails, so later tests in
            // the shared host find it running.
            try
            {
                Assert.Equal(false, host.Json("Books/CheckAccess").ToObject<bool>());
                Assert.Contains("Sunucuya erişim sağlanamadı!", Host.Text(host.SignIn("ogrenci")));
            }
            finally { host.StartLms(); }
        }

        [Fact]
        public void SignInStoresTheAccountAndSignOutEndsIt()
        {
            // A successful sign-in also redirects to SignIn, and SignIn then forwards a signed-in
            // user to /Books.
            Assert.Equal("/Account/SignIn", Host.Location(host.SignIn("ogrenci")));
            Assert.Equal("Ayşe Yılmaz", UiJ);
            Assert.Equal("/Books", Host.Location(host.Get("Account/SignIn")));

            Assert.Equal("/Account/SignIn", Host.Location(host.Get("Account/Exit")));
            // After Exit, both a page action and a POST action of Books send the browser back to
            // SignIn.
            Assert.Equal("", UiJ);
            Assert.Equal("/Account/SignIn", Host.Location(host.Get("Books/Index")));
            Assert.Equal("/Account/SignIn", Host.Location(host.Post("Books/InitBooks")));
        }

        [Fact]
        public void ExpiredAccountIsSentBackToSignIn()
        {
            // For the eski account a sign-in leaves no session: the form is shown again and Books
            // redirects.
            host.SignIn("eski");
            Assert.Contains("name=\"UserName\"", Host.Text(host.Get("Account/SignIn")));
            Assert.Equal("/Account/SignIn", Host.Location(host.Get("Books/Index")));
        }

        [Fact]
        public void LibraryReportsAConnectionFailure()
        {
            // The manager is built inside the test process rather than the host. Here the test
            // expects each of its three calls to report the connection failure as Status false
            // with a message, or as false, rather than throw.
            var manager = new LMSIntegrationManager();
            var user = manager.Login(new LMSLoginModel("ogrenci", "1234"));
            var books = manager.GetBooks("ogrenci", "1234");
            Assert.False(user.Status);
            Assert.Equal("Bağlantı sırasında bir hata oluştu.", user.ErrorMessage);
            Assert.False(books.Status);
            Assert.Equal("Bağlantı sırasında bir hata oluştu.", books.ErrorMessage);
            Assert.False(manager.CheckAccess());
        }
    }
}
