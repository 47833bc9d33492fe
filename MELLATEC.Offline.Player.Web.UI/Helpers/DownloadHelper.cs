/*
 * Downloads images, book packages and updates from URLs to local files. Package and update
 * downloads start in the background and report through the shared static packageProgress. Callers
 * poll packageProgress to follow them. A finished package is encrypted, its plain copy deleted,
 * and its BookPackages row updated with the encrypted path.
 */
using System;
using System.Linq;
using System.Net;
using System.IO;
using MELLATEC.Offline.Player.Web.UI.DB;
using System.Resources;

namespace MELLATEC.Offline.Player.Web.UI.Helpers
{
    public class DownloadHelper
    {
        /// <summary>
        /// Shared by every download: 0 to 100 follows WebClient's percentage, and 101 means a
        /// package has been encrypted and recorded.
        /// </summary>
        public static int packageProgress = 0;
        /// <summary>
        /// Blocks until the file is written and returns false on any exception, such as an invalid
        /// URL or a failed request.
        /// </summary>
        public static bool DownloadImage(string url, string destination)
        {
            try
            {
                Uri uri = new Uri(url);
                using (var client = new WebClient()) client.DownloadFile(uri, destination);

                return true;
            }
            catch (Exception)
            {

                return false;
            }
        }
        /// <summary>
        /// Returns true as soon as the download is scheduled, not when it finishes. Only errors
        /// thrown before then, such as a malformed URL, give false.
        /// </summary>
        public static bool DownloadPackage(string url,string destination,string encryptedPath, long? unitId)
        {
            try
            {
                Uri uri = new Uri(url);
                using (var client = new WebClient())
                {
                    packageProgress = 0;
                    // Runs only after a download that has neither failed nor been cancelled.
                    // unitId selects the BookPackages row to mark as downloaded.
                    client.DownloadFileCompleted += (obj, arg) =>
                    {
                        if (arg.Error != null || arg.Cancelled)
                            return;
                        SharpZipLibHelper.EncryptFile(destination, encryptedPath);
                        File.Delete(destination);

                        YDContext cntx = new YDContext();
                        var model = cntx.BookPackages.FirstOrDefault(x => x.Id == unitId);
                        model.PackagePath = encryptedPath;
                        model.IsDownloaded = true;
                        cntx.SaveChanges();
                        // Set last, so a value of 101 means the encrypted file and the database
                        // row are both in place.
                        packageProgress = 101;
                    };
                    client.DownloadProgressChanged += client_DownloadProgressChanged;
                    new System.Threading.Tasks.Task(() =>
                        {
                            client.DownloadFileAsync(uri, destination);

                        }).Start();
                   
                }
                
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Works like DownloadPackage but with no completion step, so progress stops at 100 and
        /// never reaches 101.
        /// </summary>
        public static bool DownloadUpdate(string url, string destination)
        {
            try
            {
                Uri uri = new Uri(url);
                using (var client = new WebClient())
                {
                    client.DownloadProgressChanged += client_DownloadProgressChanged;
                    new System.Threading.Tasks.Task(() =>
                    {
                        client.DownloadFileAsync(uri, destination);

                    }).Start();

                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static void updatePackagePath(long? bookUnitPartId, string path)
        {
        }

        static void client_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
           
         
        }

        static void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            
             // Overwrites the single shared field, so two downloads running at once interleave
             // their values.
             packageProgress = e.ProgressPercentage;
        }

        /// <summary>
        /// Directory.CreateDirectory does nothing for a folder that already exists, so the method
        /// can be called repeatedly and always returns true.
        /// </summary>
        public static bool CreateDirectoryIfNeed(string path)
        {
            Directory.CreateDirectory(path);
            return true;
        }

        /// <summary>
        /// Returns the same extension whatever the URL.
        /// </summary>
        public static string GetImageExtension(string url)
        {
            return ".jpg";
        }
    }
}
