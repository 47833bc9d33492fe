/*
 * Unzips downloaded archives into a folder and encrypts or decrypts files with a Rijndael key
 * built from a fixed string. Both extract methods skip directory entries. They also skip any entry
 * whose resolved path would land outside the target folder. Each file is streamed out in 4 KB
 * chunks. The update variant also calls BooksController.verrardel once the archive closes.
 * EncryptFile and DecryptFile use the same key and IV, so one reverses the other.
 */
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.BZip2;
using System;
using System.Text;
using System.IO;

using System.Security.Cryptography;
using MELLATEC.Offline.Player.Web.UI.Controllers;

namespace MELLATEC.Offline.Player.Web.UI.Helpers
{
    internal class SharpZipLibHelper
    {
        /// <summary>
        /// An empty or null password leaves entries read without one. Existing files at the same
        /// paths are overwritten by File.Create.
        /// </summary>
        public static void ExtractZipFile(String archiveFilenameIn, String password, String outFolder)
        {
            ZipFile zf = null;
            try
            {
                FileStream fs = File.OpenRead(archiveFilenameIn);
                zf = new ZipFile(fs);

                if (!String.IsNullOrEmpty(password))
                {
                    zf.Password = password;     // AES encrypted entries are handled automatically
                }

                foreach (ZipEntry zipEntry in zf)
                {
                    if (!zipEntry.IsFile)
                    {
                        continue;           // Ignore directories
                    }
                    String entryFileName = zipEntry.Name;

                    String fullZipToPath = Path.Combine(outFolder, entryFileName);
                    // Entry names such as "../x.txt" resolve outside outFolder and are skipped,
                    // not written.
                    if (!IsInsideFolder(fullZipToPath, outFolder))
                    {
                        continue;
                    }

                    byte[] buffer = new byte[4096];     // 4K is optimum
                    Stream zipStream = zf.GetInputStream(zipEntry);
                    string directoryName = Path.GetDirectoryName(fullZipToPath);
                    // Creates any subfolders the entry name contains, for example "img/a.jpg"
                    // needs outFolder/img first.
                    if (directoryName.Length > 0)
                        Directory.CreateDirectory(directoryName);

                    // Unzip file in buffered chunks. This is just as fast as unpacking
                    // to a buffer the full size of the file, but does not waste memory.
                    // The "using" will close the stream even if an exception occurs.
                    using (FileStream streamWriter = File.Create(fullZipToPath))
                    {
                        StreamUtils.Copy(zipStream, streamWriter, buffer);
                    }
                }
            }
            finally
            {
                if (zf != null)
                {
                    // Set in finally so that closing the ZipFile also closes the FileStream opened
                    // above, even after an exception.
                    zf.IsStreamOwner = true; // Makes close also shut the underlying stream
                    zf.Close(); // Ensure we release resources

                }
            }
        }

        /// <summary>
        /// Same extraction as ExtractZipFile without a password.
        /// </summary>
        public static void ExtractUpdateZipFile(String archiveFilenameIn, String outFolder)
        {
            ZipFile zf = null;
            try
            {
                FileStream fs = File.OpenRead(archiveFilenameIn);
                zf = new ZipFile(fs);



                foreach (ZipEntry zipEntry in zf)
                {
                    if (!zipEntry.IsFile)
                    {
                        continue;           // Ignore directories
                    }
                    String entryFileName = zipEntry.Name;

                    String fullZipToPath = Path.Combine(outFolder, entryFileName);
                    if (!IsInsideFolder(fullZipToPath, outFolder))
                    {
                        continue;
                    }

                    byte[] buffer = new byte[4096];     // 4K is optimum
                    Stream zipStream = zf.GetInputStream(zipEntry);
                    string directoryName = Path.GetDirectoryName(fullZipToPath);
                    if (directoryName.Length > 0)
                        Directory.CreateDirectory(directoryName);

                    // Unzip file in buffered chunks. This is just as fast as unpacking
                    // to a buffer the full size of the file, but does not waste memory.
                    // The "using" will close the stream even if an exception occurs.
                    using (FileStream streamWriter = File.Create(fullZipToPath))
                    {
                        StreamUtils.Copy(zipStream, streamWriter, buffer);
                    }
                }
            }
            finally
            {
                if (zf != null)
                {
                    zf.IsStreamOwner = true; // Makes close also shut the underlying stream
                    zf.Close(); // Ensure we release resources
                    // Runs whenever the archive was opened, including when extraction throws.
                    BooksController.verrardel();
                }
            }
        }

        /// <summary>
        /// Reads inputFile byte by byte and writes its encrypted form to outputFile, replacing any
        /// existing file.
        /// </summary>
        public static void EncryptFile(string inputFile, string outputFile)
        {
            string password = "CHANGEME";
            // UnicodeEncoding gives two bytes per character. The same bytes serve as both key and
            // IV. The IV must match the default 16-byte block, so the string has to be 8
            // characters long.
            byte[] key = new UnicodeEncoding().GetBytes(password);
            FileStream outFileStream = new FileStream(outputFile, FileMode.Create);
            RijndaelManaged rmCryptoText = new RijndaelManaged();
            CryptoStream crStream = new CryptoStream(outFileStream, rmCryptoText.CreateEncryptor(key, key), CryptoStreamMode.Write);
            FileStream fsInput = new FileStream(inputFile, FileMode.Open);
            

            int data;
            while ((data = fsInput.ReadByte()) != -1)
                crStream.WriteByte((byte)data);
            
            fsInput.Close();
            // Closing the CryptoStream writes the final padded block, so it must close before
            // outFileStream.
            crStream.Close();
            outFileStream.Close();
        }

        /// <summary>
        /// Reads the encrypted inputFile and writes the plain bytes to outputFile. The variable
        /// names are the other way round from what they hold.
        /// </summary>
        public static void DecryptFile(string inputFile, string outputFile)
        {
            string password = "CHANGEME";
            byte[] key = new UnicodeEncoding().GetBytes(password);
            FileStream outFileStream = new FileStream(inputFile, FileMode.Open);
            RijndaelManaged rmCryptoText = new RijndaelManaged();
            CryptoStream crStream = new CryptoStream(outFileStream, rmCryptoText.CreateDecryptor(key, key), CryptoStreamMode.Read);

            FileStream fsInput = new FileStream(outputFile, FileMode.Create);
           int data;
            // ReadByte returns -1 only after the final block has been unpadded, so the output has
            // the original length.
            while ((data = crStream.ReadByte()) != -1)
                fsInput.WriteByte((byte)data);

            fsInput.Close();
            crStream.Close();
            outFileStream.Close();
        }

        /// <summary>
        /// Resolves both paths to absolute form and checks a prefix. An empty folder means the
        /// current directory.
        /// </summary>
        private static bool IsInsideFolder(string fullPath, string folder)
        {
            string basePath = Path.GetFullPath(String.IsNullOrEmpty(folder) ? "." : folder);
            // The trailing separator stops "C:\out" from accepting "C:\outside\a.txt" as inside
            // it.
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;
            // The comparison ignores case, so "C:\Out\a.txt" counts as inside "C:\out".
            return Path.GetFullPath(fullPath).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

    }
}
