/*
 * Tests the three file-backed providers through PhotoSettings, which puts one user-scoped setting
 * on each. Values are read back either through a fresh settings object or straight from each
 * provider's XML file, where a "Settings" root holds one element per setting name. xUnit builds a
 * new SettingsTests for each test and disposes it afterwards, so Dispose deletes the three files
 * and the next test starts from none. OldPhotoSettings keeps the same names on the standard
 * provider and serves the upgrade and custom-provider-check tests.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Xml;
using MelnoLia.Settings;
using Xunit;

namespace Tests
{
    public class PhotoSettings : ApplicationSettingsBase
    {
        [UserScopedSetting, DefaultSettingValue("red"), SettingsProvider(typeof(PTApplicationSettingsProvider))]
        public string Color { get { return (string)this["Color"]; } set { this["Color"] = value; } }

        [UserScopedSetting, DefaultSettingValue("small"), SettingsProvider(typeof(PTLocalUserSettingsProvider))]
        public string Size { get { return (string)this["Size"]; } set { this["Size"] = value; } }

        [UserScopedSetting, DefaultSettingValue("left"), SettingsProvider(typeof(PTRoamingUserSettingsProvider))]
        public string Side { get { return (string)this["Side"]; } set { this["Side"] = value; } }
    }

    /// <summary>
    /// The same settings as an older version of the program kept them: on the standard provider.
    /// </summary>
    public class OldPhotoSettings : ApplicationSettingsBase
    {
        [UserScopedSetting, DefaultSettingValue("red")]
        public string Color { get { return (string)this["Color"]; } set { this["Color"] = value; } }

        [UserScopedSetting, DefaultSettingValue("small")]
        public string Size { get { return (string)this["Size"]; } set { this["Size"] = value; } }

        [UserScopedSetting, DefaultSettingValue("left")]
        public string Side { get { return (string)this["Side"]; } set { this["Side"] = value; } }

        [ApplicationScopedSetting, DefaultSettingValue("1")]
        public string Edition { get { return (string)this["Edition"]; } }
    }

    /// <summary>
    /// All in one class, so that no two tests share the providers' files at once.
    /// </summary>
    public class SettingsTests : IDisposable
    {
        /// <summary>
        /// The order matches PhotoSettings: index 0 is the application file holding Color, 1 the
        /// local-user file holding Size, and 2 the roaming file holding Side. AssertStored and
        /// StoredValue depend on that order. Getting the paths also creates the product folders.
        /// </summary>
        private static readonly string[] Files =
        {
            AppData.GetAppSettingFilePath(), AppData.GetLocalUserSettingFilePath(), AppData.GetRoamingUserSettingFilePath()
        };

        public void Dispose()
        {
            // File.Delete does not throw for a missing file, so tests that leave some or all files
            // unwritten, such as DiscardChangesSavesNothing, still clean up.
            foreach (string file in Files)
                File.Delete(file);
        }

        private static PhotoSettings SaveValues(string color, string size, string side)
        {
            PhotoSettings settings = new PhotoSettings { Color = color, Size = size, Side = side };
            settings.Save();
            return settings;
        }

        private static string StoredValue(string file, string name)
        {
            XmlDocument xml = new XmlDocument();
            xml.Load(file);
            // SelectSingleNode returns null when the element is absent, so a missing setting ends
            // the test with an exception rather than a failed equality.
            return xml.SelectSingleNode("Settings/" + name).InnerText;
        }

        private static void AssertStored(string color, string size, string side)
        {
            // Comparing all three values in one assertion shows every stored value when any of
            // them differs.
            Assert.Equal(new[] { color, size, side },
                new[] { StoredValue(Files[0], "Color"), StoredValue(Files[1], "Size"), StoredValue(Files[2], "Side") });
        }

        [Fact]
        public void SavedValuesComeBackFromEachProvidersFile()
        {
            SaveValues("blue", "large", "right");

            PhotoSettings loaded = new PhotoSettings();
            Assert.Equal(new[] { "blue", "large", "right" }, new[] { loaded.Color, loaded.Size, loaded.Side });
            AssertStored("blue", "large", "right");
        }

        [Fact]
        public void MissingOrUnreadableFileGivesDefaultsAndSaveReplacesIt()
        {
            // Only the application file is made unreadable and the other two are absent, so all
            // three values must fall back to their defaults. Saving must then overwrite the bad
            // file with valid XML.
            File.WriteAllText(Files[0], "not xml");

            PhotoSettings settings = new PhotoSettings();
            Assert.Equal(new[] { "red", "small", "left" }, new[] { settings.Color, settings.Size, settings.Side });
            settings.Color = "blue";
            settings.Save();
            Assert.Equal("blue", StoredValue(Files[0], "Color"));
        }

        [Fact]
        public void DiscardChangesSavesNothing()
        {
            // DiscardChanges is static and shared by every provider, so it is cleared in finally.
            // Left set, it would make later tests save nothing.
            PTBaseSettingsProvider.DiscardChanges = true;
            try
            {
                SaveValues("blue", "large", "right");
            }
            finally
            {
                PTBaseSettingsProvider.DiscardChanges = false;
            }
            // Dispose removed the files after the previous test, so any file found here was
            // written by this Save.
            Assert.All(Files, file => Assert.False(File.Exists(file)));
        }

        [Fact]
        public void ResetBringsTheDefaultsBack()
        {
            PhotoSettings settings = SaveValues("blue", "large", "right");

            // As .NET Framework's ApplicationSettingsBase.Reset does; Mono's saves the current values
            // again between these two steps.
            foreach (SettingsProperty property in settings.Properties)
                ((IApplicationSettingsProvider)property.Provider).Reset(settings.Context);
            settings.Reload();

            // After the reset, Reload reads the defaults again: "red", "small", "left".
            Assert.Equal(new[] { "red", "small", "left" }, new[] { settings.Color, settings.Size, settings.Side });
            // Saving after the reset must write files holding the defaults, so reset leaves the
            // providers able to save.
            settings.Save();
            AssertStored("red", "small", "left");
        }

        [Fact]
        public void UpgradeImportsTheStandardProvidersValuesOnlyWhenNoFileExists()
        {
            OldPhotoSettings old = new OldPhotoSettings { Color = "blue", Size = "large", Side = "right" };
            try
            {
                old.Save();
                // No provider file exists yet, so each provider takes the value the standard
                // provider stored: "blue", "large", "right".
                Upgrade(new PhotoSettings(), old.Context);
                AssertStored("blue", "large", "right");

                old.Color = "green";
                old.Save();
                // The files written by the first upgrade now exist, so the new "green" is not
                // taken and Color stays "blue".
                Upgrade(new PhotoSettings(), old.Context);
                AssertStored("blue", "large", "right");
            }
            finally
            {
                // Mono keeps no path to the standard user.config in reach: put its values back.
                old.Reset();
            }
        }

        /// <summary>
        /// As ApplicationSettingsBase.Upgrade calls each provider, with the older settings' context.
        /// </summary>
        private static void Upgrade(PhotoSettings settings, SettingsContext context)
        {
            // Each property is passed alone to its own provider, so each provider sees only the
            // setting it stores.
            foreach (SettingsProperty property in settings.Properties)
                ((IApplicationSettingsProvider)property.Provider).Upgrade(context, new SettingsPropertyCollection { property });
        }

        [Fact]
        public void CustomProviderCheckNamesEachUserScopedSettingOnTheStandardProvider()
        {
            // PhotoSettings puts every user-scoped setting on a custom provider, so this call must
            // return without throwing.
            PTBaseSettingsProvider.ThrowExceptionIfAnySettingHasNotCustomProvider(new PhotoSettings().Properties);

            Exception error = Assert.Throws<Exception>(
                () => PTBaseSettingsProvider.ThrowExceptionIfAnySettingHasNotCustomProvider(new OldPhotoSettings().Properties));
            string[] lines = error.Message.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            Assert.Equal("Internal Error! Some of settings have not set custom provider:", lines[0]);
            // Edition is application-scoped and is not listed; only the three user-scoped names
            // are. The lines are sorted before comparing, so the test does not depend on the order
            // in which the properties are enumerated.
            Assert.Equal(new[] { "   * Color", "   * Side", "   * Size" }, lines.Skip(1).OrderBy(line => line));
        }
    }
}
