/*
 * Reads and writes key-value user settings in an XML file in the program's folder. Each call loads
 * the file anew under one lock, and SetSettingValue saves it at once, so the next read sees a
 * value that was just set. The lock also keeps one call's load from interleaving with another
 * call's save. A key missing from the file, or any error while reading the file, falls back to
 * appSettings, and after that to null.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;

namespace MailBackup.Common
{
    /// <summary>
    /// User settings kept in Settings.xml beside the program
    /// (&lt;Settings&gt;&lt;Setting Key=".." Value=".."/&gt;&lt;/Settings&gt;). A key not stored
    /// there falls back to the appSettings of the program's .config file.
    /// </summary>
    internal static class Settings
    {
        private const string CLASS_NAME = "Settings";
        private static readonly object m_objLock = new object();
        internal static string m_strSettingsFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings.xml");

        /// <summary>
        /// Stored value of the key, else its appSettings value, else null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string GetSettingValue(string p_strKey)
        {
            try
            {
                lock (m_objLock)
                {
                    XmlElement f_Node = FindSetting(LoadDocument(), p_strKey);
                    // A stored key without a Value attribute returns an empty string here, not the
                    // appSettings fallback.
                    if (f_Node != null)
                        return f_Node.GetAttribute("Value");
                }
            }
            catch (Exception ex)
            {
                // A malformed file ends up here; the error is logged and the appSettings value is
                // used instead.
                MessageConst.m_ExceptionLogger.LogError(CLASS_NAME, "GetSettingValue", ex);
            }
            return AppSettings.GetValue(p_strKey, null);
        }

        /// <summary>
        /// Stores the value of the key in the settings file.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSettingValue(string p_strKey, string p_strValue)
        {
            try
            {
                lock (m_objLock)
                {
                    XmlDocument f_Doc = LoadDocument();
                    XmlElement f_Node = FindSetting(f_Doc, p_strKey);
                    if (f_Node == null)
                    {
                        f_Node = f_Doc.CreateElement("Setting");
                        f_Node.SetAttribute("Key", p_strKey);
                        f_Doc.DocumentElement.AppendChild(f_Node);
                    }
                    // A null value is stored as an empty string, so a later GetSettingValue
                    // returns "" rather than falling back to appSettings.
                    f_Node.SetAttribute("Value", p_strValue ?? string.Empty);
                    // Save writes the whole document and creates the file on the first set.
                    f_Doc.Save(m_strSettingsFilePath);
                }
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError(CLASS_NAME, "SetSettingValue", ex);
            }
        }

        private static XmlDocument LoadDocument()
        {
            XmlDocument f_Doc = new XmlDocument();
            if (File.Exists(m_strSettingsFilePath))
                f_Doc.Load(m_strSettingsFilePath);
            else
                f_Doc.AppendChild(f_Doc.CreateElement("Settings"));
            return f_Doc;
        }

        private static XmlElement FindSetting(XmlDocument p_Doc, string p_strKey)
        {
            foreach (XmlNode f_Node in p_Doc.DocumentElement.ChildNodes)
            {
                XmlElement f_Element = f_Node as XmlElement;
                // The key comparison is ordinal and case-sensitive, and with duplicate keys the
                // first match wins, both for reading and for updating.
                if (f_Element != null && f_Element.Name == "Setting" && f_Element.GetAttribute("Key") == p_strKey)
                    return f_Element;
            }
            return null;
        }
    }
}
