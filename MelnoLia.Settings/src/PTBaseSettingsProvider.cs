/*
 * Stores .NET application settings as a flat XML file with one child element per setting under a
 * Settings root. Reads and writes go through one lazily loaded XmlDocument that is cached per
 * provider instance. GetPropertyValues reads each value from that document, falling back to the
 * property's default. SetPropertyValues patches the document and rewrites the whole file. Reset
 * drops both the file and the cache. Upgrade seeds a missing file from the standard
 * LocalFileSettingsProvider. Static helpers find settings still bound to that standard provider.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace MelnoLia.Settings
{
    public abstract class PTBaseSettingsProvider : SettingsProvider, IApplicationSettingsProvider
    {
        private const string SettingsRootNode = "Settings";

        /// <summary>
        /// The flag is static, so setting it stops saving for every provider instance of every
        /// subclass at once.
        /// </summary>
        public static bool DiscardChanges { get; set; }

        /// <summary>
        /// A null value means the file has not been read yet or was dropped by Reset.
        /// </summary>
        private XmlDocument settingsXml;

        #region Abstract Methods

        protected abstract string GetSettingsFilePath();

        #endregion

        #region Properties

        private XmlDocument SettingsXml
        {
            get
            {
                if (settingsXml == null)
                {
                    settingsXml = new XmlDocument();
                    try
                    {
                        // A missing, unreadable or malformed file falls into the catch. The result
                        // is an in-memory document with a declaration and an empty Settings root,
                        // and nothing is written to disk until a save.
                        settingsXml.Load(GetSettingsFilePath());
                    }
                    catch (Exception)
                    {
                        XmlDeclaration xmldecl = settingsXml.CreateXmlDeclaration("1.0", "utf-8", string.Empty);
                        settingsXml.AppendChild(xmldecl);

                        XmlNode node = settingsXml.CreateNode(XmlNodeType.Element, SettingsRootNode, "");
                        settingsXml.AppendChild(node);
                    }
                }
                return settingsXml;
            }
        }

        #endregion

        #region Private Methods
        private string getValue(SettingsProperty setting)
        {
            try
            {
                // A setting name that is not a valid XPath step makes SelectSingleNode throw. The
                // catch below then sends it to the default like a missing node.
                XmlNode node = SettingsXml.SelectSingleNode(SettingsRootNode + "/" + setting.Name);
                if (node != null)
                    return node.InnerText;
            }
            catch
            { }
            // A missing node or a lookup error gives the default's string form, or "" when the
            // property has no default.
            if (setting.DefaultValue == null)
                return "";
            return setting.DefaultValue.ToString();
        }

        private void setValue(SettingsPropertyValue propVal)
        {
            try
            {
                XmlElement settingNode = null;
                try
                {
                    settingNode = (XmlElement)SettingsXml.SelectSingleNode(SettingsRootNode + "/" + propVal.Name);
                }
                catch (Exception)
                {
                    settingNode = null;
                }

                // An existing element is overwritten in place, so each name appears at most once
                // as long as the file is only written here.
                if (settingNode != null)
                {
                    settingNode.InnerText = propVal.SerializedValue.ToString();
                }
                else
                {
                    settingNode = SettingsXml.CreateElement(propVal.Name);
                    settingNode.InnerText = propVal.SerializedValue.ToString();
                    // Any failure in this block is wrapped with the file path: a null
                    // SerializedValue, a name CreateElement rejects, or a loaded file whose root
                    // is not Settings (SelectSingleNode returns null).
                    SettingsXml.SelectSingleNode(SettingsRootNode).AppendChild(settingNode);
                }
            }
            catch (Exception ex)
            {
                throw new ConfigurationErrorsException("Setting file corrupted!", ex, GetSettingsFilePath(), 0);
            }
        }
        #endregion

        #region Overriden Methods

        public override void Initialize(string name, NameValueCollection col)
        {
            // The incoming name is ignored and the product-derived ApplicationName is registered
            // instead.
            base.Initialize(ApplicationName, col);
        }

        public override string ApplicationName
        {
            get
            {
                return AppData.GetProductNameWithoutVersion(Application.ProductName);
            }
            // Assignments are discarded, so the name always comes from Application.ProductName.
            set
            {
                //do nothing
            }
        }

        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection propvals)
        {
            // Nothing is patched or saved while DiscardChanges is set, including the writes made
            // by Upgrade.
            if (DiscardChanges) return;

            foreach (SettingsPropertyValue propVal in propvals)
                setValue(propVal);

            // The whole document is rewritten on every call, even when the collection is empty.
            SettingsXml.Save(GetSettingsFilePath());
        }

        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection props)
        {
            SettingsPropertyValueCollection values = new SettingsPropertyValueCollection();
            foreach (SettingsProperty setting in props)
            {
                SettingsPropertyValue value = new SettingsPropertyValue(setting);
                // Only the serialized string is supplied here. SettingsPropertyValue converts it
                // to the property's type when PropertyValue is first read.
                value.IsDirty = false;
                value.SerializedValue = getValue(setting);
                values.Add(value);
            }
            return values;
        }

        #endregion

        #region IApplicationSettingsProvider Methods
        public SettingsPropertyValue GetPreviousVersion(SettingsContext context, SettingsProperty property)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Deletes the file and drops the loaded document, so the next read starts from the defaults.
        /// </summary>
        public void Reset(SettingsContext context)
        {
            if (File.Exists(GetSettingsFilePath()))
                File.Delete(GetSettingsFilePath());
            settingsXml = null;
        }

        public void Upgrade(SettingsContext context, SettingsPropertyCollection properties)
        {
            // Migration runs only once, while this provider has no file yet. The first successful
            // save creates the file, and later calls then do nothing.
            if (!File.Exists(GetSettingsFilePath()))
            {
                LocalFileSettingsProvider lfsp = new LocalFileSettingsProvider();

                lfsp.Initialize(null, null);
                lfsp.Upgrade(context, properties);

                SettingsPropertyValueCollection oldValues = lfsp.GetPropertyValues(context, properties);

                // The values are written through the normal save path, so they land in this
                // provider's file unless DiscardChanges is set.
                SetPropertyValues(context, oldValues);
            }
        }
        #endregion

        #region Static Methods
        /// <summary>
        /// Collects user-scoped settings that are still served by LocalFileSettingsProvider.
        /// Settings with ApplicationScopedSettingAttribute are allowed to stay on the standard
        /// provider. Settings with any other provider are skipped.
        /// </summary>
        public static SettingsPropertyCollection GetSettingsWithoutCustomProvider(SettingsPropertyCollection allPropos)
        {
            SettingsPropertyCollection errorSettings = new SettingsPropertyCollection();
            foreach (SettingsProperty item in allPropos)
            {
                if (item.Provider is LocalFileSettingsProvider)
                {
                    bool isLocalApplicationScopeSetting = false;
                    foreach (System.Collections.DictionaryEntry attr in item.Attributes)
                    {
                        if (attr.Value is ApplicationScopedSettingAttribute)
                        {
                            isLocalApplicationScopeSetting = true;
                            break;
                        }
                    }
                    if (isLocalApplicationScopeSetting == false)
                        errorSettings.Add(item);
                }
            }
            return errorSettings;
        }

        public static void ThrowExceptionIfAnySettingHasNotCustomProvider(SettingsPropertyCollection allPropos)
        {
            SettingsPropertyCollection errorSettings = GetSettingsWithoutCustomProvider(allPropos);
            if (errorSettings.Count > 0)
            {
                string settingNames = string.Empty;
                foreach (SettingsProperty item in errorSettings)
                {
                    // For settings A and B the message ends with a newline, "   * A", a newline
                    // and "   * B".
                    settingNames = settingNames + Environment.NewLine + "   * " + item.Name;
                }
                throw new Exception("Internal Error! Some of settings have not set custom provider:" + settingNames);
            }
        }
        #endregion
    }
}
