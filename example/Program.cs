/*
 * Declares three user-scoped string settings, each on its own file-backed provider. Main checks
 * that every setting has a custom provider, then applies "name=value" arguments, saves, and prints
 * each setting's value. It then prints the skin name and resource prefix, and returns 1 for an
 * unknown setting name or 0 otherwise.
 */
using System;
using System.Configuration;
using MelnoLia.Settings;

namespace Example
{
    /// <summary>
    /// One user-scoped setting on each of the three providers.
    /// </summary>
    public class ExampleSettings : ApplicationSettingsBase
    {
        [UserScopedSetting, DefaultSettingValue("English"), SettingsProvider(typeof(PTApplicationSettingsProvider))]
        public string Language { get { return (string)this["Language"]; } set { this["Language"] = value; } }

        [UserScopedSetting, DefaultSettingValue("Passport"), SettingsProvider(typeof(PTLocalUserSettingsProvider))]
        public string PhotoFormat { get { return (string)this["PhotoFormat"]; } set { this["PhotoFormat"] = value; } }

        [UserScopedSetting, DefaultSettingValue("Photos"), SettingsProvider(typeof(PTRoamingUserSettingsProvider))]
        public string OutputFolder { get { return (string)this["OutputFolder"]; } set { this["OutputFolder"] = value; } }
    }

    public static class Program
    {
        public static int Main(string[] args)
        {
            ExampleSettings settings = new ExampleSettings();
            // The check runs before any value is read or written, so a setting left on the
            // standard provider stops the program by throwing before anything is saved.
            PTBaseSettingsProvider.ThrowExceptionIfAnySettingHasNotCustomProvider(settings.Properties);

            foreach (string arg in args)
            {
                // A limit of 2 keeps any further '=' in the value: "OutputFolder=a=b" gives the
                // name "OutputFolder" and the value "a=b". An argument with no '=' gives one
                // element, so the setting is set to the empty string.
                string[] pair = arg.Split(new[] { '=' }, 2);
                try
                {
                    settings[pair[0]] = pair.Length > 1 ? pair[1] : string.Empty;
                }
                catch (SettingsPropertyNotFoundException)
                {
                    // Returning here skips Save, so values set by earlier arguments in the same
                    // run are not stored either.
                    Console.WriteLine("No setting named " + pair[0]);
                    return 1;
                }
            }
            // Save runs even with no arguments, writing the current values, defaults included,
            // through each setting's provider.
            settings.Save();

            foreach (SettingsProperty property in settings.Properties)
                Console.WriteLine(property.Name + " = " + settings[property.Name]);

            // SkinInfo1 holds the skin name first and the resource prefix second, as
            // SkinAndAppDataTests checks.
            string[] skin = new DevExpress.UserSkins.IdPhotos.Default().SkinInfo1;
            Console.WriteLine("Skin " + skin[0] + ", resource prefix " + skin[1]);
            return 0;
        }
    }
}
