using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Collections;
using System.Xml.Linq;
using System.Globalization;


namespace Belnelia.SupplyChain.DotNet.Util
{
    /// <summary>
    /// This class contains methods that are useful to store settings in an Xml file.
    /// </summary>
    public class Configuration : IEnumerable
    {
        /// <summary>
        /// The field is volatile so the unlocked first check in Instance cannot see a partly
        /// constructed object.
        /// </summary>
        private static volatile Configuration instance = null;
        private static object syncRoot = new Object();

        /// <summary>
        /// This property is used for singleton implementation. If there is no instance it creates one. 
        /// </summary>
        public static Configuration Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        // This second check inside the lock stops two threads that both passed the
                        // outer check from each creating an instance.
                        if (instance == null)
                            instance = new Configuration();
                    }
                }

                return instance;
            }
        }

        private const string CONFIGURATION = "Configuration";
        private const string SETTINGS = "Settings";

        /// <summary>
        /// These categories hold only the settings added through AddSetting. The Get* methods read
        /// the loaded file, not this dictionary, so a setting that is added but not yet written and
        /// reloaded is not visible to them.
        /// </summary>
        private Dictionary<string, Hashtable> Categories =
            new Dictionary<string, Hashtable>();

        private string xmlRoot = CONFIGURATION;
        private XmlDocument xmlDoc = null;

        /// <summary>
        /// This constructor is responsible for establishing the 
        /// structure of application settings.
        /// </summary>
        public Configuration(string rootElement = null)
        {
            if (rootElement != null)
            {
                xmlRoot = rootElement;
            }
        }

        public string DefaultCategory
        {
            get
            {
                return SETTINGS;
            }
        }

        public string XmlRootElment
        {
            set
            {
                xmlRoot = value;
            }
        }

        /// <summary>
        /// Adds a new category.
        /// </summary>
        /// <param name="categoryName">
        /// Name of the category.
        /// </param>
        public void AddCategory(string categoryName)
        {
            // Dictionary.Add throws on a duplicate name. AddSetting checks ContainsKey first for
            // this reason.
            Categories.Add(categoryName,
                                   new Hashtable());
        }

        /// <summary>
        /// Gets an existing category.
        /// </summary>
        /// <param name="categoryName">
        /// Name of the category.
        /// </param>
        /// <returns>
        /// Category containing settings.
        /// </returns>
        public Hashtable GetCategory(string categoryName)
        {
            // Throws KeyNotFoundException for an unknown category rather than returning null.
            return Categories[categoryName];
        }

        /// <summary>
        /// Adds a setting to a category.
        /// </summary>
        /// <param name="settingName">
        /// Name of the setting.
        /// </param>
        /// <param name="value">
        /// Value of the setting.
        /// </param>
        /// <param name="category">
        /// Category where of the setting.
        /// </param>
        public void AddSetting(string settingName,
                               Object value,
                               string category)
        {
            if (category == null)
                category = SETTINGS;

            Setting setting =
                 new Setting(settingName, value);

            // If the specified category does not exist, create it.
            if (Categories.ContainsKey(category) == false)
                AddCategory(category);

            // If the specifed setting already exists within the category, replace it.
            if (GetCategory(category).ContainsKey(settingName))
                GetCategory(category).Remove(settingName);

            GetCategory(category).Add(settingName, setting);
        }

        /// <summary>
        /// Gets the number of settings in a category of the loaded Xml file.
        /// </summary>
        /// <param name="category">
        /// Name of the category to inspect.
        /// </param>
        /// <returns>
        /// Number of settings in the category.
        /// </returns>
        public int GetCategorySettingCount(string category)
        {
            // Determine if the file has been read.
            if (xmlDoc == null)
                return 0;

            // Correct for the "s" in Settings.
            string xPath = (category.EndsWith("s") ? category + "/" + category.TrimEnd('s') : category);
            // A category ending in "s" is stored as repeated singular children. For example,
            // "Settings" selects "Settings/Setting", so the count is the number of entries. Other
            // categories match the category element itself.
            XmlNodeList xmlNodeLst = xmlDoc.DocumentElement.SelectNodes(xPath);
            return xmlNodeLst.Count;
        }

        /// <summary>
        /// Gets a table containing the names and values of the settings in a category.
        /// </summary>
        /// <param name="category">
        /// Name of the category to inspect.
        /// </param>
        /// <returns>
        /// Table containing settings.
        /// </returns>
        public string[,] GetCategorySettings(string category, out int nCount)
        {
            nCount = 0;
            // Determine if the file has been read.
            if (xmlDoc == null)
                return null;

            // Correct for the "s" in Settings.
            string xPath = (category.EndsWith("s") ? category + "/" + category.TrimEnd('s') : category);
            XmlNodeList xmlNodeLst = xmlDoc.DocumentElement.SelectNodes(xPath);
            nCount = xmlNodeLst.Count;
            // Rows for nodes without Name or Value are not filled, so trailing rows stay null. A
            // Name or Value with no child content leaves its row null but still uses up an index.
            string[,] settingArray = new string[nCount, 2];
            int i = 0;
            foreach (XmlNode xmlNode in xmlNodeLst)
            {
                XmlNode xmlNodeName = xmlNode.SelectSingleNode("Name");
                XmlNode xmlNodeValue = xmlNode.SelectSingleNode("Value");

                if (xmlNodeName != null && xmlNodeValue != null)
                {
                    if (xmlNodeName.FirstChild != null && xmlNodeValue.FirstChild != null)
                    {
                        settingArray[i, 0] = xmlNodeName.FirstChild.Value;
                        settingArray[i, 1] = xmlNodeValue.FirstChild.Value;
                    }
                    i++;
                }
            }

            return settingArray;
        }

        /// <summary>
        /// Gets the value of a setting.
        /// </summary>
        /// <param name="settingName">
        /// Name of the setting to get.
        /// </param>
        /// <param name="category">
        /// Category containing the setting.
        /// </param>
        /// <returns>
        /// An object containing the value of a setting.
        /// </returns>
        public string GetSetting(string settingName,
                               string category)
        {
            if (category == null)
                category = SETTINGS;

            // Determine if the Xml model has been read.
            if (xmlDoc == null)
                return null;

            // Correct for the "s" in Settings.
            string xPath = (category.EndsWith("s") ? category + "/" + category.TrimEnd('s') : category);

            foreach (XmlNode node in xmlDoc.DocumentElement.SelectNodes(xPath))
            {
                XmlNode xmlNodeName = node.SelectSingleNode("Name");

                // The Name element must have a child node. An empty Name element throws
                // NullReferenceException here.
                if (xmlNodeName != null && xmlNodeName.FirstChild.Value.CompareTo(settingName) == 0)
                {
                    XmlNode xmlNodeValue = node.SelectSingleNode("Value");
                    // A matching entry with no value content gives string.Empty, while no match at
                    // all gives null, so callers can tell the two apart.
                    if (xmlNodeValue != null && xmlNodeValue.FirstChild != null)
                        return xmlNodeValue.FirstChild.Value;
                    else
                        return string.Empty;
                }
            }

            return null;
        }

        /// <summary>
        /// Loads the Xml configuration file into memory in preparation for inspection.
        /// </summary>
        /// <param name="fileName">
        /// Fully qualified filename of the Xml configuration file to inspect.
        /// </param>
        /// <returns>
        /// A boolean indicating wether the Xml configuration file was successfully loaded.
        /// </returns>
        public bool LoadXmlFile(string fileName)
        {
            if (File.Exists(fileName))
            {
                xmlDoc = new XmlDocument();
                // The file is checked for existence first, but malformed XML still throws from
                // Load.
                xmlDoc.Load(fileName);

                // This replaces any earlier document, so all later reads use only this file.
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the configuration settings to an Xml file.
        /// </summary>
        /// <param name="fileName">
        /// Fully qualified filename of the Xml configuration file to write settings to.
        /// </param>
        public void WriteXmlFile(string fileName)
        {
            XDocument doc = Convert2XDocument();
            var xmlWriterSettings = new XmlWriterSettings { Indent = true };
            using (var xmlWriter = XmlWriter.Create(fileName, xmlWriterSettings))
            {
                doc.WriteTo(xmlWriter);
                xmlWriter.Close();
            }
        }

        public XDocument Convert2XDocument()
        {
            // The root name comes from the constructor or XmlRootElment, and defaults to
            // "Configuration".
            XDocument doc = new XDocument(new XElement(xmlRoot));

            foreach (KeyValuePair<string, Hashtable> pair in Categories)
            {
                XElement element = new XElement(pair.Key);
                doc.Root.Add(element);

                XElement parent = element;

                foreach (DictionaryEntry entry in pair.Value)
                {
                    Setting setting = entry.Value as Setting;

                    object settingValue = setting.SettingValue;

                    // A null SettingValue throws here because GetType is called on it.
                    if (typeof(System.DateTime) == setting.SettingValue.GetType())
                    {
                        // DateTime values are written with the invariant "G" pattern so that the
                        // text does not depend on the current culture.
                        settingValue = Convert.ToDateTime(setting.SettingValue).ToString("G", DateTimeFormatInfo.InvariantInfo);
                    }

                    XElement val = new XElement("Value", settingValue);

                    // This mirrors the read path. "Settings" writes one
                    // <Setting><Name/><Value/></Setting> per entry, which the readers can find
                    // again. Other categories get flat Name/Value pairs that the readers do not
                    // parse as entries.
                    if (pair.Key.EndsWith("s"))
                    {
                        string settingCategoryName = pair.Key.TrimEnd('s');
                        parent.Add(new XElement(settingCategoryName,
                            new XElement("Name", setting.SettingName),
                            val));
                    }
                    else
                    {
                        parent.Add(new XElement("Name", setting.SettingName));
                        parent.Add(val);
                    }
                }
            }

            return doc;
        }

        /// <summary>
        /// Clears all the generated categories
        /// </summary>
        internal void Clear()
        {
            // Categories are kept and only their settings are emptied, so the category elements
            // are still written, empty.
            foreach (KeyValuePair<string, Hashtable> pair in Categories)
            {
                pair.Value.Clear();
            }
        }

        /// <summary>
        /// Returns an enumerator over the categories.
        /// </summary>
        /// <returns></returns>
        public System.Collections.IEnumerator GetEnumerator()
        {
            // Enumerates KeyValuePair<string, Hashtable> items, not Setting objects.
            return Categories.GetEnumerator();
        }
    }

    /// <summary>
    /// This class keeps set of settings.
    /// </summary>
    public class Setting
    {
        public Setting(string settingname, object value)
        {
            SettingName = settingname;
            SettingValue = value;
        }

        public string SettingName { get; set; }
        public object SettingValue { get; set; }

    }
}
