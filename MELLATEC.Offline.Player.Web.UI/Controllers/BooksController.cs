/*
 * Keeps a per-user offline library of books, units and unit parts. InitBooks pulls the book tree
 * from the integration service into the local database, downloads cover images and removes rows
 * the service no longer lists. Other actions return that local tree as JSON, download or delete
 * encrypted packages, and open a package by decrypting and unzipping it, then redirecting to its
 * launch page. The constructor reads the current member; its lms_user_id filters queries and names
 * the user's folder under Packages. Another group of actions downloads an update archive into
 * arabellek, extracts it, deletes it and restarts through a launcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.IO;
using System.Xml;
using MELLATEC.Offline.LMSIntegration;
using MELLATEC.Offline.Player.Web.UI.DB;
using Helper = MELLATEC.Offline.Player.Web.UI.Helpers;
using Ionic.Zip;
using System.Diagnostics;
using MELLATEC.Offline.Player.Web.UI.DB.Entities;
using DownloadHelper = MELLATEC.Offline.Player.Web.UI.Helpers.DownloadHelper;
using Microsoft.Win32;

namespace MELLATEC.Offline.Player.Web.UI.Controllers
{
    /// <summary>
    /// Every action works for loggedMember, which is fixed when the controller is built, so one
    /// instance serves one member.
    /// </summary>
    public class BooksController : ProtectedController
    {
        private LMSIntegrationManager ServiceManager { get; set; }

        private YDContext Dbcontext { get; set; }

        /// <summary>
        /// Falls back to an empty Account when no member is current. Field initializers run before
        /// this body, so appFolder already holds the Packages path when the user id is added. For
        /// user 42 it becomes AppDomainAppPath plus Packages\42.
        /// </summary>
        public BooksController()
        {
            loggedMember = Helper.UserManager.GetCurrentMember() ?? new Account();
            ServiceManager = new LMSIntegrationManager();
            Dbcontext = new YDContext();
            appFolder += "\\" + loggedMember.lms_user_id;
        }

        /// <summary>
        /// Root of this user's packages and images. Stored PicturePath values are this path with
        /// the appFolder prefix removed.
        /// </summary>
        private string appFolder = HttpRuntime.AppDomainAppPath + "Packages";
        /// <summary>
        /// Goes between appFolder and the book id, so covers land in appFolder\img\{bookId}\.
        /// </summary>
        private string ImagesPath = "\\img\\";
        private Account loggedMember = new Account();


        // GET: Books
        public ActionResult Index()
        {

            ViewBag.role_id = loggedMember.role_id;
            return View(loggedMember.lms_user_id);
        }

        public ActionResult OpenPackage(int id)
        {
            XmlDocument doc = new XmlDocument();

            {

                // Walks from the part to its unit and then to its book to read OpenId, using 0
                // when OpenId is null. Only the part lookup is filtered by user.
                var unitpart = Dbcontext.BookUnitParts.FirstOrDefault(x => x.Id == id && x.LmsUserId == loggedMember.lms_user_id);
                var bookunit = Dbcontext.BookUnits.FirstOrDefault(x => x.Id == unitpart.BookUnitId);
                var openid = Dbcontext.Books.FirstOrDefault(x => x.Id == bookunit.BookId).OpenId ?? 0;
                // Every package this user opens is extracted into this same tmp\z folder.
                var unzipFileFolder = appFolder + "\\tmp\\z\\";
                var zipFile = unzipFileFolder + "temp.z";

               // Keeps the current install root and takes the rest of the stored path. With
               // appFolder C:\site\Packages\42 and a stored path of
               // D:\old\Packages\42\7\9\9.sbencrypt, the result is
               // C:\site\Packages\42\7\9\9.sbencrypt.
               var path = (System.Text.RegularExpressions.Regex.Split(appFolder, @"Packages"))[0] + "Packages" + (System.Text.RegularExpressions.Regex.Split(unitpart.Package.PackagePath, @"Packages"))[1];

                Helpers.DownloadHelper.CreateDirectoryIfNeed(unzipFileFolder);
                // Decrypts to temp.z, extracts it and then deletes it, so only the unpacked files
                // stay in tmp\z.
                Helpers.SharpZipLibHelper.DecryptFile(path, zipFile);
                Helpers.SharpZipLibHelper.ExtractZipFile(zipFile, "", unzipFileFolder);
                System.IO.File.Delete(zipFile);
               // The archive must have tincan.xml at its root.
               doc.Load(unzipFileFolder + "tincan.xml");

                // Reads the launch element of the first child of the first child of the root. The
                // result is a path relative to the unpacked folder.
                var adr = doc.DocumentElement.ChildNodes[0].ChildNodes[0]["launch"].InnerText;

                    // is_offline_platform is "true" when CheckAccess returns false. Only the LRS
                    // endpoint is escaped; the other values are inserted as they are.
                    string encodeurl = string.Format(
                   @"is_offline_platform={0}&is_win_player=true&lrsendpoint={1}&lrsuname={2}&lrspass={3}&lrsactorname={4}&lrsactormail={5}&open_id={6}&SubeAdi={7}",
                   ServiceManager.CheckAccess() ? "false" : "true",
                   Uri.EscapeDataString(ServiceManager.LRSpath),
                   loggedMember.username,
                  loggedMember.password,
                  loggedMember.lms_name_surname,
                  loggedMember.lms_user_mail,
                   openid,loggedMember.sube
                  );

                // Removing appFolder from unzipFileFolder leaves \tmp\z\, which becomes /tmp/z/.
                // For user 42 the URL base is "/Packages/42/" plus "/tmp/z/".
                string unzipFolderUrl = "/Packages/" + loggedMember.lms_user_id + "/" + unzipFileFolder.Replace(appFolder, "").Replace('\\', '/');

               return Redirect(unzipFolderUrl + adr + "?" + encodeurl);
            }
        }

        /// <summary>
        /// Uses its own context and sets sube on every account whose is_exited is false, not only
        /// the current one. It always returns true once the save succeeds.
        /// </summary>
        public bool _savesube(String secsube)
        {
            var accountsContext = new YDContext();

            foreach (var item in accountsContext.Accounts.Where(x => x.is_exited == false))
            {
                item.sube = secsube;
            }


            accountsContext.SaveChanges();
            return true;

        }

        /// <summary>
        /// Stores the statement string exactly as received, keyed by the member's Id rather than
        /// lms_user_id.
        /// </summary>
        public void savestatement(String statement)
        {

            var newStatement = new Statement();
            newStatement.user_id = loggedMember.Id;
            newStatement.statement_json = statement;
            Dbcontext.Statements.Add(newStatement);
            Dbcontext.SaveChanges();


        }

        [HttpPost]
        public JsonResult getStatements()
        {

            var currID = loggedMember.Id;

            // Returns only the raw JSON strings for the current member.
            var statements = Dbcontext.Statements.Where(x => x.user_id == currID).Select(x => x.statement_json).ToList();

            return Json(statements);
        }

        [HttpPost]
        public JsonResult deletelocal(bool value)
        {
            // Deletes nothing unless the client passes true.
            if (!value) return Json(false);

            var currID = loggedMember.Id;
            var statements = Dbcontext.Statements.Where(x => x.user_id == currID).ToList();
            Dbcontext.Statements.RemoveRange(statements);
            Dbcontext.SaveChanges();

            return Json(true);
        }


        /// <summary>
        /// Rebuilds the book without its unit list, so updateBook only sees the top-level fields.
        /// It then prunes this user's local units that the service no longer lists and upserts each
        /// listed unit.
        /// </summary>
        private bool InitBook(LMSBook LMSbk)
        {

            updateBook(new LMSBook
            {
                Id = LMSbk.Id,
                Name = LMSbk.Name,
                PictureUrl = LMSbk.PictureUrl,
                ModifiedDate = LMSbk.ModifiedDate,
                OpenId = LMSbk.OpenId,
                SubeAd = LMSbk.SubeAd
            });

            // Ids are cast to long? so the list can be used in Contains against x.Id inside the
            // query.
            var BookUnitIdList = LMSbk.UnitList.Select(x => (long?)x.Id).ToList();
            var BookUnitList = Dbcontext.BookUnits.Where(x => BookUnitIdList.Contains(x.Id) == false && x.BookId == LMSbk.Id && x.LmsUserId == loggedMember.lms_user_id);
            // The removal is only staged here; the next SaveChanges, in updateBookUnit or
            // InitBooks, commits it.
            if (BookUnitList.Count() > 0)
                Dbcontext.BookUnits.RemoveRange(BookUnitList);
            foreach (var LMSbkUnit in LMSbk.UnitList)
            {
                updateBookUnit(LMSbkUnit, LMSbk.Id);
            }
            return true;
        }

        /// <summary>
        /// Runs two independent upserts, each only when the row is missing or its local
        /// ModifiedDate is older than the service's. ModifiedDate is then set to the local
        /// DateTime.Now, so later runs compare the service date with the local save time.
        /// </summary>
        private void updateBook(LMSBook book)
        {
            var DbBook = Dbcontext.Books.FirstOrDefault(x => x.Id == book.Id && x.LmsUserId == loggedMember.lms_user_id);

            // The Subeler row is keyed by OpenId, book id and user. It is written only when SubeAd
            // is not null.
            var dbsube = Dbcontext.Subelers.FirstOrDefault(x => x.subeid == book.OpenId && x.bookid == book.Id && x.userid == loggedMember.lms_user_id);
            if (book.SubeAd != null) { 
            if (dbsube == null || dbsube.ModifiedDate < book.ModifiedDate)

            {
                bool isNewDbObject = dbsube == null;

                if (dbsube == null)
                    dbsube = new Subeler();
                dbsube.subeid = book.OpenId;
                dbsube.userid = loggedMember.lms_user_id;
                dbsube.bookid = book.Id;
                dbsube.ModifiedDate = DateTime.Now;
                dbsube.booksubead = book.SubeAd;

                // Only new objects are added; changes to existing tracked rows are saved by change
                // tracking.
                if (isNewDbObject)
                    dbsube = Dbcontext.Subelers.Add(dbsube);
                Dbcontext.SaveChanges();
            }
            }
            if ((DbBook == null || DbBook.ModifiedDate < book.ModifiedDate))
            {
                bool isNewDbObject = DbBook == null;

                // For book 5 the image goes to appFolder\img\5\5 plus the extension from
                // GetImageExtension. PicturePath then stores \img\5\5 with that extension.
                string destFolder = appFolder + ImagesPath + book.Id.ToString() + "\\";
                string destImageFile = destFolder + book.Id + DownloadHelper.GetImageExtension(book.PictureUrl);
                DownloadHelper.CreateDirectoryIfNeed(destFolder);
                DownloadHelper.DownloadImage(book.PictureUrl, destImageFile);


                if (DbBook == null)
                    DbBook = new Book();
                DbBook.Name = book.Name;
                DbBook.PicturePath = destImageFile.Replace(appFolder, "");
                DbBook.Id = book.Id;
                DbBook.OpenId = book.OpenId;
                DbBook.LmsUserId = loggedMember.lms_user_id;
                DbBook.ModifiedDate = DateTime.Now;


                if (isNewDbObject)
                    DbBook = Dbcontext.Books.Add(DbBook);
                Dbcontext.SaveChanges();
            }
        }

        private void updateBookUnit(LMSBookUnit bookUnit, int bookId)
        {
            var DbBookUnit = Dbcontext.BookUnits.FirstOrDefault(x => x.Id == bookUnit.Id && x.LmsUserId == loggedMember.lms_user_id);
            if (DbBookUnit == null || DbBookUnit.ModifiedDate < bookUnit.ModifiedDate)
            {
                bool isNewDbObject = DbBookUnit == null;
                string destFolder = appFolder + ImagesPath + bookId + "\\u\\";
                string destImageFile = destFolder + bookUnit.Id + DownloadHelper.GetImageExtension(bookUnit.PictureUrl);
                DownloadHelper.CreateDirectoryIfNeed(destFolder);
                DownloadHelper.DownloadImage(bookUnit.PictureUrl, destImageFile);


                if (DbBookUnit == null)
                    DbBookUnit = new BookUnit();
                DbBookUnit.Name = bookUnit.Name;
                DbBookUnit.PicturePath = destImageFile.Replace(appFolder, "");
                DbBookUnit.Id = bookUnit.Id;
                DbBookUnit.BookId = bookId;
                DbBookUnit.LmsUserId = loggedMember.lms_user_id;
                DbBookUnit.ModifiedDate = DateTime.Now;


                if (isNewDbObject)
                    DbBookUnit = Dbcontext.BookUnits.Add(DbBookUnit);
                Dbcontext.SaveChanges();
            }

            var BookUnitPartIdList = bookUnit.UnitPartList.Select(x => (long?)x.Id).ToList();
            // Parts of this unit missing from the service list are staged for removal; the
            // SaveChanges in updateBookUnitPart commits them.
            var BookUnitPartList = Dbcontext.BookUnitParts.Where(x => BookUnitPartIdList.Contains(x.Id) == false && x.BookUnitId == bookUnit.Id && x.LmsUserId == loggedMember.lms_user_id);
            if (BookUnitPartList.Count() > 0)
                Dbcontext.BookUnitParts.RemoveRange(BookUnitPartList);

            foreach (var BookUnitPart in bookUnit.UnitPartList)
            {
                updateBookUnitPart(BookUnitPart, bookUnit.Id, bookId);
            }
        }

        private void updateBookUnitPart(LMSBookUnitPart bookUnitPart, int bookUnitId, int bookId)
        {
            var DbBookUnitPart = Dbcontext.BookUnitParts.FirstOrDefault(x => x.Id == bookUnitPart.Id && x.LmsUserId == loggedMember.lms_user_id);
            if (DbBookUnitPart == null || DbBookUnitPart.ModifiedDate < bookUnitPart.ModifiedDate)
            {
                bool isNewDbObject = DbBookUnitPart == null;
                string destFolder = appFolder + ImagesPath + bookId + "\\u\\" + bookUnitId + "\\";
                string destImageFile = destFolder + bookUnitPart.Id + DownloadHelper.GetImageExtension(bookUnitPart.PictureUrl);
                DownloadHelper.CreateDirectoryIfNeed(destFolder);
                DownloadHelper.DownloadImage(bookUnitPart.PictureUrl, destImageFile);


                if (DbBookUnitPart == null)
                    DbBookUnitPart = new BookUnitParts();
                DbBookUnitPart.Name = bookUnitPart.Name;
                DbBookUnitPart.PicturePath = destImageFile.Replace(appFolder, "");
                DbBookUnitPart.Id = bookUnitPart.Id;
                DbBookUnitPart.Order = bookUnitPart.Order;
                DbBookUnitPart.BookUnitId = bookUnitId;
                DbBookUnitPart.UnitMediaId = bookUnitPart.UnitMediaId;
                DbBookUnitPart.PackageSize = bookUnitPart.PackageSize;
                DbBookUnitPart.ModifiedDate = DateTime.Now;
                DbBookUnitPart.LmsUserId = loggedMember.lms_user_id;

                // A new part starts with IsUpdateAvailable false and gets a BookPackage row. A
                // changed existing part gets IsUpdateAvailable true, and _DownloadPackage clears
                // it again.
                if (isNewDbObject)
                {
                    DbBookUnitPart.IsUpdateAvailable = false;

                    DbBookUnitPart = Dbcontext.BookUnitParts.Add(DbBookUnitPart);
                    // PackageId always equals the part's own Id.
                    DbBookUnitPart.PackageId = createBookPackageIfNecessary(DbBookUnitPart.Id);
                }
                else
                    DbBookUnitPart.IsUpdateAvailable = true;

                Dbcontext.SaveChanges();
            }
        }

        /// <summary>
        /// Package rows share the unit part's Id. A new row gets an empty PackagePath, which
        /// _checkPackageStatus reads as not downloaded. The input id is returned unchanged.
        /// </summary>
        private long? createBookPackageIfNecessary(long? bookUnitPackageId)
        {
            var DbBookPackage = Dbcontext.BookPackages.FirstOrDefault(x => x.Id == bookUnitPackageId);
            if (DbBookPackage == null)
            {
                DbBookPackage = new BookPackage();
                DbBookPackage.Id = bookUnitPackageId;
                DbBookPackage.IsDownloaded = false;
                DbBookPackage.PackagePath = string.Empty;
                DbBookPackage = Dbcontext.BookPackages.Add(DbBookPackage);
                Dbcontext.SaveChanges();
            }
            return bookUnitPackageId;
        }

        /// <summary>
        /// Uses the member's own credentials. On failure the client receives the error message
        /// instead of true.
        /// </summary>
        public JsonResult InitBooks()
        {
            var result = ServiceManager.GetBooks(loggedMember.username, loggedMember.password);

            if (!result.Status)
                return Json(result.ErrorMessage);

            var BookIdList = result.BookList.Select(x => (long?)x.Id).ToList();
            // Books of this user that the service no longer lists are staged for removal.
            var BooktoRemove = Dbcontext.Books.Where(x => BookIdList.Contains(x.Id) == false && x.LmsUserId == loggedMember.lms_user_id);


            if (BooktoRemove.Count() > 0)
                Dbcontext.Books.RemoveRange(BooktoRemove);

            foreach (var LMSbook in result.BookList)
            {
                InitBook(LMSbook);
            }
            // Commits any removals still pending when nothing later in the loop saved.
            Dbcontext.SaveChanges();



            return Json(true);
        }

        /// <summary>
        /// Fetches with the StaffUserName and StaffPassword app settings and skips the removal
        /// pass. Rows are still stored under the logged member's lms_user_id, because the update
        /// methods use loggedMember.
        /// </summary>
        public JsonResult InitBooks2()
        {
            var result = ServiceManager.GetBooks(System.Web.Configuration.WebConfigurationManager.AppSettings["StaffUserName"], System.Web.Configuration.WebConfigurationManager.AppSettings["StaffPassword"]);

            if (!result.Status)
                return Json(result.ErrorMessage);

            foreach (var LMSbook in result.BookList)
            {
                InitBook(LMSbook);
            }
            return Json(true);
        }


        public JsonResult CheckAccess()
        {
            return Json(ServiceManager.CheckAccess());
        }

        /// <summary>
        /// Returns books of every user. UnitList is replaced with an empty list so the JSON has no
        /// nested units. Backslashes become slashes so paths work as URLs.
        /// </summary>
        public JsonResult GetOnlineBookList()
        {

            var root = Dbcontext.Books.ToList();

            foreach (Book b in root) { b.UnitList = new List<BookUnit>(); b.PicturePath = b.PicturePath.Replace('\\', '/'); }

            return Json(root);
        }

        /// <summary>
        /// When openId is 1 and role_id is not 2, only books with a nonzero OpenId are returned;
        /// otherwise all of this user's books are returned.
        /// </summary>
        public JsonResult GetLocalList(int openId)
        {
            List<Book> arananobj;

            if (openId == 1 && this.loggedMember.role_id != 2) arananobj = Dbcontext.Books.Where(x => x.LmsUserId == loggedMember.lms_user_id && x.OpenId != 0).ToList();
            else  arananobj = Dbcontext.Books.Where(x => x.LmsUserId == loggedMember.lms_user_id).ToList();

            foreach (Book b in arananobj)
            {
                b.UnitList = new List<BookUnit>();
                b.PicturePath = b.PicturePath.Replace('\\', '/');
            }

            return Json(arananobj);
        }

        /// <summary>
        /// Same filter as GetLocalList, applied to subeid.
        /// </summary>
        public JsonResult GetLocalSubeList(int openId)
        {
            List<Subeler> arananobj;

            if (openId == 1 && this.loggedMember.role_id != 2) arananobj = Dbcontext.Subelers.Where(x => x.userid == loggedMember.lms_user_id && x.subeid != 0).ToList();
            else arananobj = Dbcontext.Subelers.Where(x => x.userid == loggedMember.lms_user_id).ToList();

            return Json(arananobj);
        }

        public JsonResult GetLocalBookUnits(int id)
        {
            var sendobj = Dbcontext.BookUnits.Where(x => x.BookId == id && x.LmsUserId == loggedMember.lms_user_id).ToList();

            foreach (BookUnit b in sendobj)
            {
                b.PicturePath = b.PicturePath.Replace('\\', '/');
            }

            return Json(sendobj);
        }

        public JsonResult GetLocalUnitParts(int id)
        {
            // Parts come back in their Order value for display.
            var sendobj = Dbcontext.BookUnitParts.Where(x => x.BookUnitId == id && x.LmsUserId == loggedMember.lms_user_id).OrderBy(x => x.Order).ToList();

            foreach (BookUnitParts b in sendobj)
            {
                b.PicturePath = b.PicturePath.Replace('\\', '/');
            }

            return Json(sendobj);
        }

        public JsonResult CheckPackageStatus(int id)
        {

            return Json(_checkPackageStatus(id));
        }
        public bool savesube(String id)
        {
            return _savesube(id);
        }


        /// <summary>
        /// True only when the part exists for this user and its package has a non-empty
        /// PackagePath.
        /// </summary>
        private bool _checkPackageStatus(int id)
        {
            var unitPart = Dbcontext.BookUnitParts.FirstOrDefault(x => x.Id == id && x.LmsUserId == loggedMember.lms_user_id);
            return string.IsNullOrEmpty(unitPart?.Package?.PackagePath) ? false : true;
        }

        public JsonResult DownloadPackage(int id)
        {
            return Json(_DownloadPackage(id));
        }

        /// <summary>
        /// Downloads the member's verurl into arabellek\dosya1.zip, which verrarac extracts.
        /// </summary>
        public JsonResult verguncelle()
        {

            return Json(_downloadsonversyon(loggedMember.verurl, "dosya1.zip"));
        }


        /// <summary>
        /// Builds a fresh controller, which reads the current member again, then deletes the update
        /// archive and restarts.
        /// </summary>
        public static void verrardel() {

            new BooksController()._verrardel();
        }

        public void verrarac()
        {
            // arabellek sits directly under the app root, the same folder that _downloadsonversyon
            // writes to.
            var unzipFileFolder = (System.Web.HttpRuntime.AppDomainAppPath) + @"\arabellek";
            var zipFile = unzipFileFolder + "\\" + "dosya1.zip";
            Helpers.DownloadHelper.CreateDirectoryIfNeed(unzipFileFolder);
            // Passes false, so files that already exist are kept and not overwritten.
            Decompress(zipFile, unzipFileFolder, "", false);

        }

        public void _verrardel() {

         
            System.IO.File.Delete(System.Web.HttpRuntime.AppDomainAppPath + @"\arabellek" + "\\" + "dosya1.zip");
            veryenle();
        }

        /// <summary>
        /// Starts launceher.exe and ends the whole process with exit code 1, which also ends any
        /// request still in progress.
        /// </summary>
        public void veryenle() {

            Process.Start(System.Web.HttpRuntime.AppDomainAppPath + @"\launceher.exe");
            Environment.Exit(1);

        }

        /// <summary>
        /// Clears and removes a folder only when it is arabellek itself or lies under it. Requiring
        /// the separator after the root means arabellek\x passes and arabellek2 does not.
        /// </summary>
        public void arabellekfoldertemz(String klasor) {
         
            var arabellekKlasoru = Path.GetFullPath(System.Web.HttpRuntime.AppDomainAppPath + @"\arabellek").TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            var hedefKlasor = Path.GetFullPath(@klasor).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if (!string.Equals(hedefKlasor, arabellekKlasoru, StringComparison.OrdinalIgnoreCase)
                && !hedefKlasor.StartsWith(arabellekKlasoru + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
                return;

            var directory = new DirectoryInfo(hedefKlasor);

            // Files are deleted first, then subfolders recursively, and the now empty folder last.
            foreach (var file in directory.GetFiles())
            {
                file.Delete();
            }

            foreach (var subDirectory in directory.GetDirectories())
            {
                subDirectory.Delete(true);
            }

            directory.Delete();

        }

        /// <summary>
        /// Reads the archive with Ionic.Zip and extracts each entry. It then calls verrardel, which
        /// deletes the archive and restarts the process.
        /// </summary>
        public void Decompress(string ZipFilePath, string TargetPath, string Password, bool OverwriteExistingFiles)
        {
            try
            {
                //zip dosyasını okuma ve ilgili konuma decompress işlemi
                using (ZipFile zip1 = ZipFile.Read(ZipFilePath))//dosya yolu
                {
                    // A password is set only when one is given.
                    if (!string.IsNullOrEmpty(Password))//şifre ile korumalı ise
                        zip1.Password = Password;

                    foreach (var entry in zip1)
                        entry.Extract(TargetPath, OverwriteExistingFiles ? ExtractExistingFileAction.OverwriteSilently : ExtractExistingFileAction.DoNotOverwrite);


                }
                verrardel();
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Lists the unit's parts without a user filter. Each part is downloaded only when the
        /// per-user status check finds no package path.
        /// </summary>
        public JsonResult DownloadAllPackage(int id)
        {
            var DbBookUnitParts = Dbcontext.BookUnitParts.Where(x => x.BookUnitId == id).ToList();
            foreach (var part in DbBookUnitParts)
            {
                if (!_checkPackageStatus(Convert.ToInt32(part.Id)))
                    _DownloadPackage(Convert.ToInt32(part.Id));
            }
            return Json(true);
        }

        private bool _DownloadPackage(int id)
        {
            var unitPart = Dbcontext.BookUnitParts.FirstOrDefault(x => x.Id == id && x.LmsUserId == loggedMember.lms_user_id);
            // Layout is appFolder\{unitId}\{partId}\, holding {partId}.zip and {partId}.sbencrypt.
            string destFolder = appFolder + "\\" + unitPart.BookUnitId + "\\" + unitPart.Id + "\\";
            string destPackageFile = destFolder + unitPart.Id + ".zip";
            string destSecurePackageFile = destFolder + unitPart.Id + ".sbencrypt";
            DownloadHelper.CreateDirectoryIfNeed(destFolder);
            // The download link is requested from the service with the member's credentials for
            // the part's UnitMediaId.
            DownloadHelper.DownloadPackage(ServiceManager.GetBookDownloadLink(unitPart.UnitMediaId, loggedMember.username, loggedMember.password), destPackageFile, destSecurePackageFile, unitPart.Id);
            // Clears the update flag that updateBookUnitPart sets for changed parts.
            unitPart.IsUpdateAvailable = false;
            Dbcontext.SaveChanges();
            return true;
        }

        private bool _downloadsonversyon(string adres, string dosyad)

        {
            string Hedefklasor = (System.Web.HttpRuntime.AppDomainAppPath) + @"\arabellek" + "\\";
             string destPackageFile = Hedefklasor + dosyad;

            Helpers.DownloadHelper.CreateDirectoryIfNeed(Hedefklasor);

            DownloadHelper.DownloadUpdate(adres, destPackageFile);

            return true;
        }

        /// <summary>
        /// Returns the part's BookUnitId in both paths. Nothing is deleted when no package path is
        /// stored.
        /// </summary>
        public JsonResult DeletePackage(int id)
        {
            var unitPackage = Dbcontext.BookUnitParts.FirstOrDefault(x => x.Id == id && x.LmsUserId == loggedMember.lms_user_id);
            var bookPackage = Dbcontext.BookPackages.FirstOrDefault(x => x.Id == id);

           if (string.IsNullOrEmpty(bookPackage?.PackagePath)) return Json(unitPackage.BookUnitId);
           var appfolderup = System.Web.HttpRuntime.AppDomainAppPath +@"Packages\";
           
            // Takes the text after the first "Packages" in the stored path, for example
            // \42\7\9\9.sbencrypt.
            var packagePathInPackages = bookPackage.PackagePath.Split(new[] { "Packages" }, StringSplitOptions.None)[1];
            


            // Index 1 of that text split on backslash is the user folder, 42 in the example. That
            // gives AppPath\Packages\42\{unitId}\{partId}\.
            var partFolder = appfolderup + packagePathInPackages.Split(new[] { "\\" }, StringSplitOptions.None)[1]+"\\"+ unitPackage.BookUnitId + "\\" + unitPackage.Id +"\\";

            var di = new DirectoryInfo(partFolder);

            // Deletes the part folder with its zip, encrypted file and anything else inside it.
            di.Delete(true);


            // PackagePath is cleared and IsDownloaded reset, so _checkPackageStatus reports false
            // afterwards.
            if (bookPackage != null)
            {
                bookPackage.PackagePath = string.Empty;
                bookPackage.IsDownloaded = false;
            }
            Dbcontext.SaveChanges();
            return Json(unitPackage.BookUnitId);
        }

        /// <summary>
        /// Returns statements of every user, not only the current member.
        /// </summary>
        public JsonResult GetAllLocalStatements()
        {
            return Json(Dbcontext.Statements.Select(x => x.statement_json).ToList());
        }

        /// <summary>
        /// Returns the version date stored on the logged member.
        /// </summary>
        public DateTime? verskontrol()
        {
            return loggedMember.versno;

        }


        public string Get45PlusFromRegistry()
        {
            const string subkey = @"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\";

            // Reads the Release value from the 32-bit registry view of the local machine.
            using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(subkey))
            {
                if (ndpKey != null && ndpKey.GetValue("Release") != null)
                {
                    return $".NET Framework Version: {CheckFor45PlusVersion((int)ndpKey.GetValue("Release"))}";
                }
                else
                {
                    return ".NET Framework Version 4.5 or later is not detected.";
                }
            }
        }

        /// <summary>
        /// Thresholds are checked from highest to lowest, so the first match wins. For example,
        /// 394271 fails 394802 and passes 394254, which gives "4.6.1".
        /// </summary>
        private static string CheckFor45PlusVersion(int releaseKey)
        {
            if (releaseKey >= 394802) return "4.6.2 or later";
            if (releaseKey >= 394254) return "4.6.1";
            if (releaseKey >= 393295) return "4.6";
            if (releaseKey >= 379893) return "4.5.2";
            if (releaseKey >= 378675) return "4.5.1";
            if (releaseKey >= 378389) return "4.5";
            // This code should never execute. A non-null release key should mean
            // that 4.5 or later is installed.
            return "No 4.5 or later version detected";
        }

    }

}
