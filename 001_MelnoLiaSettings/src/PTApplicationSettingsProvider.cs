using System.Windows.Forms;

namespace MelnoLia.Settings
{
    /// <summary>
    /// Settings kept in the application-wide XML file; each provider type owns exactly one file
    /// path.
    /// </summary>
    public class PTApplicationSettingsProvider : PTBaseSettingsProvider
    {
        public override string Name => "PTApplicationSettingsProvider";

        protected override string GetSettingsFilePath()
        {
            return AppData.GetAppSettingFilePath();
        }
    }

    /// <summary>
    /// Settings kept in the per-machine user XML file.
    /// </summary>
    public class PTLocalUserSettingsProvider : PTBaseSettingsProvider
    {
        public override string Name => "PTLocalUserSettingsProvider";

        protected override string GetSettingsFilePath()
        {
            return AppData.GetLocalUserSettingFilePath();
        }
    }

    public class PTRoamingUserSettingsProvider : PTBaseSettingsProvider
    {
        public override string Name => "PTRoamingUserSettingsProvider";

        /// <summary>
        /// Returns the roaming user data path, which is used directly as the file to load and save.
        /// </summary>
        protected override string GetSettingsFilePath()
        {
            return AppData.GetRoamingUserDataPath();
        }
    }
}
