/*
 * Keeps named values in memory and saves them as XML under a "Settings" root, with one child
 * element per key holding a "type" attribute with the value's runtime type name and the value's
 * text. The constructor loads the file at once, and Save writes the whole dictionary back. Load
 * turns DateTime, Double, Int32 and Boolean text back into those types and keeps any other type as
 * a string, so other objects come back only as their ToString text.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;

namespace Belnelia.SupplyChain.DotNet.Util
{
    public class Settings : ISettings
    {
        const string SettingsText="Settings";
        const string NewLine="\r\n";
        const string Type="type";
        const string Tab = "\t";

        const string dataTypeDateTime = "DateTime";
        const string dataTypeDouble = "Double";
        const string dataTypeInt32 = "Int32";
        const string dataTypeBoolean = "Boolean";
        
        /// <summary>
        /// The keys also serve as XML element names on Save.
        /// </summary>
        Dictionary<string,object> SettingsDictionary = new Dictionary<string, object>();

        public Settings(string pathFilename)
        {
            PathFilename=pathFilename;
            Load();
        }

        private Settings()
        {
        }
        public void Save(string commentForFile)
        {
           
            // We want to ensure that we create the target all users 
            // settings directory before attempting to serialize
            
            FileInfo fileInfo = new FileInfo(PathFilename);
            if (!fileInfo.Directory.Exists)
            {
                Utilities.CreateSetAccessRuleAllowEveryone(PathFilename);
            }
            using(XmlTextWriter tw=new XmlTextWriter(PathFilename,null))
            {
                tw.WriteStartDocument();
                tw.WriteWhitespace(NewLine);
                tw.WriteComment(commentForFile);
                tw.WriteWhitespace(NewLine);
                tw.WriteStartElement(SettingsText);
                tw.WriteWhitespace(NewLine);
                foreach(KeyValuePair<string,object> kvp in SettingsDictionary)
                {
                    tw.WriteWhitespace(Tab);
                    tw.WriteStartElement(kvp.Key);
                    // Value text comes from ToString and is read back with Convert under the
                    // current culture, so a file saved under one culture may not parse under
                    // another. DateTime text keeps no fractions of a second.
                    string typeName = kvp.Value.GetType().Name;
                    tw.WriteAttributeString(Type,typeName);
                    tw.WriteString(kvp.Value.ToString() );
                    tw.WriteEndElement();
                    tw.WriteWhitespace(NewLine);
                }
                // Closes the still-open Settings element before the trailing newline.
                tw.WriteEndDocument();
                tw.WriteWhitespace(NewLine);

                tw.Close();
            }
        }

        public bool Load()
        {
            bool loaded = true;
            // A missing file counts as a successful load and leaves the dictionary as it is. Load
            // never clears the dictionary, so values from the file overwrite same-named keys and
            // other entries remain.
            if (File.Exists(PathFilename))
            {
                string key;
                string val;
                // FileShare.ReadWrite lets the file be read while another handle has it open for
                // writing.
                FileStream filestream = new FileStream(PathFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                   
                XmlDocument xmlDoc = new XmlDocument();
                // A null resolver stops the document from fetching external DTDs or entities.
                xmlDoc.XmlResolver = null;
                try
                {
                    xmlDoc.Load(filestream);
                    XmlNodeList nodeList = xmlDoc.GetElementsByTagName(SettingsText);

                    // In a file with no Settings element, nodeList[0] is null; the resulting
                    // exception is caught and Load returns false.
                    if (nodeList[0].HasChildNodes)
                    {
                        string typeName, attName;
                        foreach (XmlNode node in nodeList[0].ChildNodes)
                        {
                            // Get the element key name
                            key = node.Name;
                            // An empty element yields an empty string, which Convert rejects for
                            // the numeric, DateTime and Boolean types.
                            if (node.FirstChild == null)
                                val = string.Empty;
                            else
                                val = node.FirstChild.InnerText;

                            foreach (XmlAttribute att in node.Attributes)
                            {
                                attName = att.Name;
                                typeName = att.Value;
                                // Only elements carrying a type attribute are stored; the rest are
                                // skipped.
                                if(attName == Type)
                                {
                                    switch(typeName)
                                    {
                                        
                                        case dataTypeDateTime:
                                            SettingsDictionary[key] = Convert.ToDateTime(val);
                                            break;
                                        case dataTypeDouble:
                                            SettingsDictionary[key] = Convert.ToDouble(val);
                                            break;
                                        case dataTypeInt32:
                                            SettingsDictionary[key] = Convert.ToInt32(val);
                                            break;
                                        case dataTypeBoolean:
                                            SettingsDictionary[key] = Convert.ToBoolean(val);
                                            break;
                                        default:
                                            SettingsDictionary[key] = val;
                                            break;
                                    }
                                }
                            }
                        }
                    }
                } 
                catch(Exception)
                {
                    // A parse failure stops reading, and entries already read stay in the
                    // dictionary.
                    loaded = false;
                }
                finally
                {
                    filestream.Close();
                }
            }
            return loaded;
        }

        public int Count
        {
            get { return SettingsDictionary.Count; }
        }

        public object this[string  key]
        {
            get
            {
                // A missing key returns null instead of throwing; the setter adds or replaces.
                try
                {
                    return SettingsDictionary[key];
                }
                catch
                {
                    return null;
                }
            }
            set
            {
                SettingsDictionary[key] = value;
            }
        }

        public bool ContainsKey(string key)
        {
            return SettingsDictionary.ContainsKey(key);
        }

        public bool ContainsValue(object val)
        {
            // Compares with Equals, so a boxed Int32 5 does not match a Double 5.0.
            return SettingsDictionary.ContainsValue(val);
        }

        private string PathFilename
        {
            get ;
            set;
        }
    }

    public class SettingsFactory
    {
        private SettingsFactory(){}

        /// <summary>
        /// The returned manager has already tried to load the file.
        /// </summary>
        public static ISettings CreateSettingsManager(string PathFilename)
        {
            return new Settings(PathFilename);
        }
    }
}
