/*
 * Three concrete settings stores that share all their reading, writing, reset and upgrade logic
 * with the base provider. Each one differs only in its fixed Name and in which AppData file path
 * it returns. That path decides whether its values are kept per application, per local user or per
 * roaming user.
 */
using System.Windows.Forms;

namespace MelnoLia.Settings
{
    public class PTApplicationSettingsProvider : PTBaseSettingsProvider
    {
        /// <summary>
        /// The name is fixed, so the value passed to Initialize has no effect on it.
        /// </summary>
        public override string Name => "PTApplicationSettingsProvider";

        protected override string GetSettingsFilePath()
        {
            return AppData.GetAppSettingFilePath();
        }
    }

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
        /// Returns the XML file in the product's folder under the roaming user data path.
        /// </summary>
        protected override string GetSettingsFilePath()
        {
            return AppData.GetRoamingUserSettingFilePath();
        }
    }
}
