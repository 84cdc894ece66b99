/*
 * Gives the program a static settings store in the System.Configuration namespace. The static
 * constructor fills AppSettings from the appSettings entries of an embedded App.config resource.
 * Load(path) reads a user.config file, stores its settings under their names with underscores
 * removed, and calls OverrideSettings. OverrideSettings writes each matching key into a public
 * static property of SettingsCore, converting the text by the property type. Errors are logged
 * through NLog rather than thrown, and embedded values reach SettingsCore only when a Load(path)
 * call gets that far.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using Cyrinor;
using static Cyrinor.Enumeration;
using Cyrinor.ECG;
using NLog;
using System.IO;

namespace System.Configuration
{
    public static class ConfigurationManager
    {
        /// <summary>
        /// Embedded entries are appended with Add, so a key repeated there keeps every value.
        /// Load(path) uses Set and replaces them all, and OverrideSettings reads only the first
        /// value.
        /// </summary>
        public static NameValueCollection AppSettings = new NameValueCollection();
        private static Logger myLogger = LogManager.GetLogger("default");

        /// <summary>
        /// Runs once before the class is first used. Load() catches its own exceptions, so a broken
        /// resource leaves AppSettings empty or partly filled instead of failing type
        /// initialization.
        /// </summary>
        static ConfigurationManager()
        {
            Load();
        }

        /// <summary>
        /// Override the settings with values contained in the App.Config
        /// Used in order to customize the application
        /// </summary>
        private static void OverrideSettings()
        {
            foreach (PropertyInfo pI in typeof(SettingsCore).GetProperties(BindingFlags.Static | BindingFlags.Public))
            {
                // Keys are matched to the upper-cased property name. Load(string) strips
                // underscores, so a setting named "PRINT_RATE" reaches the property PrintRate.
                string[] val = AppSettings.GetValues(pI.Name.ToUpperInvariant());
                if (val != null)
                {
                    try
                    {
                        object value = null;
                        if (pI.PropertyType.IsEnum)
                        {
                            value = Enum.Parse(pI.PropertyType, val[0]);
                        }
                        else if (pI.PropertyType == typeof(Dictionary<string, string>))
                        {
                            // The setting holds XML for a string array, whose items are taken in
                            // pairs as key then value, so [a, 1, b, 2] becomes {a: 1, b: 2}. An
                            // odd item count or a repeated key throws, and the catch below skips
                            // the property.
                            var xmlSerializer = new XmlSerializer(typeof(string[]));
                            var xTR = new XmlTextReader(val[0], XmlNodeType.Element, null);
                            var tmp = (string[])xmlSerializer.Deserialize(xTR);
                            value = new Dictionary<string, string>();
                            for (int i = 0; i < tmp.Count(); i += 2)
                                ((Dictionary<string, string>)value).Add(tmp[i], tmp[i + 1]);
                        }
                        else
                        {
                            switch (pI.Name)
                            {
                                // These int properties are given as RATE or GAIN member names and
                                // stored as the member's integer value.
                                case "Rate":
                                case "PrintRate":
                                    value = (int)Enum.Parse(typeof(RATE), val[0]);
                                    break;
                                case "Gain":
                                    value = (int)Enum.Parse(typeof(GAIN), val[0]);
                                    break;
                                default:
                                    value = Convert.ChangeType(val[0], pI.PropertyType);
                                    break;
                            }
                        }

                        pI.SetValue(null, value);
                        myLogger.Info($"Name={pI.Name};Value={value}");
                    }
                    catch (Exception ex)
                    {
                        // A failed conversion or set only skips this property; the loop goes on
                        // with the rest.
                        if (pI != null) { myLogger.Warn($"Name={pI.Name}"); }
                        myLogger.Warn(ex.ToString());
                    }  // END of try-catch
                } // END of if
            }
        }

        /// <summary>
        /// Returns true only when the file was read and the overrides applied. A missing path makes
        /// GetAttributes throw, which lands in the catch and returns false.
        /// </summary>
        public static bool Load(string sPathFile)
        {
            bool flag = false;
            try
            {

                FileAttributes fileAttributes = System.IO.File.GetAttributes(sPathFile);
                if (fileAttributes.HasFlag(FileAttributes.Directory))
                {
                    // Only the top level of the directory is searched, and the first match is
                    // used.
                    string[] files = System.IO.Directory.GetFiles(sPathFile, "user.config");

                    if (files.Length == 0)
                    {
                        myLogger.Info($"{sPathFile} doesnt contains the 'user.config' file");
                        return false;
                    }

                    sPathFile = files[0];
                }


                if (!System.IO.File.Exists(sPathFile))
                {
                    myLogger.Info($"{sPathFile} doesnt exists");
                    return false;
                }

                XmlDocument xmlDocument = new XmlDocument();
                // Without a resolver the parser does not fetch external DTDs or entities that the
                // file refers to.
                xmlDocument.XmlResolver = null;
                using (StreamReader streamReader = new StreamReader(sPathFile)) { xmlDocument.LoadXml(streamReader.ReadToEnd()); }

                // The inner path starts with //, so it matches setting elements anywhere in the
                // document, not only under userSettings. A file without userSettings throws, and
                // Load returns false.
                foreach (XmlElement pNode in xmlDocument.SelectSingleNode("//userSettings").SelectNodes("//Cyrinor.Properties.Settings/setting"))
                {
                    string key = string.Empty;
                    string value = string.Empty;

                    if (pNode.Attributes["name"] != null)
                    {
                        key = pNode.Attributes["name"].Value.Replace("_", "");
                        // InnerXml of the first child keeps any markup as text, which is what the
                        // Dictionary case in OverrideSettings parses.
                        value = pNode.FirstChild.InnerXml;
                        // Set replaces any value already stored under the key.
                        AppSettings.Set(key, value);
                        myLogger.Trace($"sKey={key};sValue={value}");
                    }
                }                

                // Runs after every key is stored, so the embedded App.config values are applied
                // here too.
                OverrideSettings();
                flag = true;
            }
            catch (Exception ex)
            {
                myLogger.Error(ex.ToString());
            }

            return flag;
        }

        /// <summary>
        /// Load AppSetting section of app.config
        /// </summary>
        private static void Load()
        {
            try
            {
                XmlDocument xmlDocument = new XmlDocument();

                string Target = string.Empty;
                Type type = typeof(ConfigurationManager);
                // If the resource is missing, GetManifestResourceStream returns null and the
                // StreamReader throws, which the catch logs.
                string manifestResourceName = $"Cyrinor.App.config";
                using (Stream stream = type.Assembly.GetManifestResourceStream(manifestResourceName))
                {
                    using (var reader = new StreamReader(stream))
                    {
                        xmlDocument.LoadXml(reader.ReadToEnd());
                    }
                }


                foreach (XmlElement pNode in xmlDocument.SelectSingleNode("//appSettings").SelectNodes("//add"))
                {
                    string key = string.Empty;
                    string value = string.Empty;

                    if (pNode.Attributes["key"] != null)
                    {
                        key = pNode.Attributes["key"].Value;
                        // An entry with a key but no value attribute throws and ends the loop;
                        // entries added before it stay.
                        value = pNode.Attributes["value"].Value;
                        AppSettings.Add(key, value);
                    }
                }                
            }
            catch (Exception ex)
            {
                myLogger.Error(ex.ToString());
            }
        }
    }
}
