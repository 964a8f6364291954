/*
 * Reads a configuration section that holds a keyed list of settings. Each `add` entry becomes an
 * element with a required key and an optional value, and the collection indexes its entries by
 * that key.
 */
using System.Configuration;



namespace GmailBackup.Data.Configuration
{
    /// <summary>
    /// Declared without an access modifier, so the section class is internal to its assembly while
    /// its collection and element types are public.
    /// </summary>
    class ApplicationSetting: ConfigurationSection
    {
        [ConfigurationProperty("AppSettingCollection")]
        [ConfigurationCollection(typeof(ApplicationSettingCollection),
                               AddItemName = "add")]
        public ApplicationSettingCollection AppSettingCollection
        {
            get
            {
                return (ApplicationSettingCollection)this["AppSettingCollection"];
            }
        }
    }

    public class ApplicationSettingCollection : ConfigurationElementCollection
    {

        protected override ConfigurationElement CreateNewElement()
        {
            return new ApplicationSettingElement();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            // Entries are keyed by Key, so two entries with the same key map to one slot and can't
            // both be kept as separate entries.
            return ((ApplicationSettingElement)element).Key;
        }
    }

    public class ApplicationSettingElement : ConfigurationElement
    {
        [ConfigurationProperty("key", IsRequired = true)]
        public string Key
        {
            get
            {
                return (string)this["key"];
            }
            set
            {
                this["key"] = value;
            }
        }

        /// <summary>
        /// Not required, so an entry may give only a key and no value.
        /// </summary>
        [ConfigurationProperty("value", IsRequired = false)]
        public string Value
        {
            get
            {
                return (string)this["value"];
            }
            set
            {
                this["value"] = value;
            }
        }
    }
}
