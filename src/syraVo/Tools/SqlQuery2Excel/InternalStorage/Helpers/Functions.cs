using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace syraVo.Tools.SqlQuery2Excel.InternalStorage.Helpers
{
    /// <summary>
    /// Single shared helper for per-user encryption, text normalizing and storage paths.
    /// </summary>
    public sealed class Functions
    {

        private static readonly object padlock = new object();
        private static Functions instance = null;
        private const string DOWNLOAD_URL = "https://downloads.example/SqlQuery2Excel/update.xml";

        private Functions()
        {
        }

        public static Functions Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new Functions();
                    }
                    return instance;
                }
            }
        }

        #region Methods

        public string DownloadUrl
        {
            get
            {
                return DOWNLOAD_URL;
            }
        }


        /// <summary>
        /// Decrypt the given content with current user key
        /// </summary>
        /// <param name="messageToDecrypt"></param>
        /// <returns></returns>
        public string Decrypt(string messageToDecrypt)
        {
            // Reverses Encrypt with the same entropy and scope. Only the same Windows user can
            // read the data; text that isn't valid Base64 or wasn't protected this way throws.
            return Encoding.Unicode.GetString(ProtectedData.Unprotect(Convert.FromBase64String(messageToDecrypt), this.entropy, DataProtectionScope.CurrentUser));
        }




        /// <summary>
        /// Encrypt the given content with current user key
        /// </summary>
        /// <param name="messageToEncrypt"></param>
        /// <returns></returns>
        public string Encrypt(string messageToEncrypt)
        {
            // UTF-16 bytes are protected for the current user, then Base64-encoded so they fit in
            // the XML file.
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.Unicode.GetBytes(messageToEncrypt), this.entropy, DataProtectionScope.CurrentUser));
        }




        /// <summary>
        /// Normalize the given string. i.e.: trim and replace continously arranged whitespaces with single whitespaces
        /// </summary>
        /// <param name="stringToCheck"></param>
        /// <returns></returns>
        public string GetNormalizedStringForChecks(string stringToCheck)
        {
            // For example "  Select   *\n From T " becomes "select * from t".
            return Regex.Replace(stringToCheck.Trim(), @"\s+", " ").ToLower();
        }





        /// <summary>
        /// Return the directory path and file name of the local storage file
        /// </summary>
        /// <returns></returns>
        public string GetStorageDbPath()
        {
            // The file holds XML despite its .bin extension.
            return GetStorageDirPath() + "\\SqlQuery2Excel.bin";
        }





        /// <summary>
        /// Return the directory path  of the local storage
        /// </summary>
        /// <returns></returns>
        public string GetStorageDirPath()
        {
            string path = "";

            //check if app data path exists
            path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            // Falls back to the user profile when the special folder isn't available.
            if (string.IsNullOrEmpty(path))
            {
                //App-Daten-Ordner wurde nicht gefunden über Appfoldermethode also Appdata\Local
                path = Environment.GetEnvironmentVariable("USERPROFILE");
                if (Directory.Exists(path + @"\AppData\Local"))
                {
                    path = path + @"\AppData\Local";
                }
            }

            //check if last char is backslash
            if (!path.EndsWith(@"\"))
                path = path + @"\";

            // The check above leaves exactly one backslash before the folder name.
            path = path + "SqlQuery2Excel";
            // The folder is created here so that saving with FileMode.Create finds its directory.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return path;
        }
        #endregion Methods

        #region Helpers
        /// <summary>
        /// Additional entropy for the encryption
        /// </summary>
        private byte[] entropy
        {
            // The same bytes must go to Protect and Unprotect; changing them makes all stored
            // projects unreadable.
            get
            {
                return new byte[] { 0x00, 0x00, 0x00, 0x00 };
            }
        }
        #endregion Helpers
    }
}
