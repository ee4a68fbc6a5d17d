using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace MelnoLia.Settings
{
    /// <summary>
    /// Where the settings files are kept: one folder, named after the product without its
    /// version, under each of the standard data folders.
    /// </summary>
    public static class AppData
    {
        /// <summary>
        /// Takes a trailing version number off, e.g. "IdPhotos 3.1" gives "IdPhotos".
        /// </summary>
        public static string GetProductNameWithoutVersion(string productName)
        {
            return Regex.Replace(productName, @"\s+\d+(\.\d+)*$", string.Empty);
        }

        public static string GetAppSettingFilePath()
        {
            return GetSettingFilePath(Environment.SpecialFolder.CommonApplicationData, "AppSettings.xml");
        }

        public static string GetLocalUserSettingFilePath()
        {
            return GetSettingFilePath(Environment.SpecialFolder.LocalApplicationData, "LocalUserSettings.xml");
        }

        public static string GetRoamingUserSettingFilePath()
        {
            return GetSettingFilePath(Environment.SpecialFolder.ApplicationData, "RoamingUserSettings.xml");
        }

        /// <summary>
        /// Creates the product's folder when it is missing, since saving the file does not.
        /// </summary>
        private static string GetSettingFilePath(Environment.SpecialFolder folder, string fileName)
        {
            string directory = Path.Combine(Environment.GetFolderPath(folder),
                GetProductNameWithoutVersion(Application.ProductName));
            Directory.CreateDirectory(directory);
            return Path.Combine(directory, fileName);
        }
    }
}
