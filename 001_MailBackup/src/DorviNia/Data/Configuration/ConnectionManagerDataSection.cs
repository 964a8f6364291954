/*
 * Maps a configuration section onto typed objects. The section exposes one collection, and each
 * `add` entry in it becomes an endpoint element with a name, an address, an SSL flag and a string
 * of security groups. When the section is read, the configuration system calls CreateNewElement
 * for each entry and GetElementKey to index the entries by name.
 */
using System;
using System.Configuration;

namespace DorviNia.Data.Configuration
{
    /// <summary>
    /// Configuration section used for updating the web service url.
    /// </summary>
    public class ConnectionManagerDataSection : ConfigurationSection
    {        
        /// <summary>
        /// A lookup through this constant succeeds only if the configuration file registers the
        /// section under this same name.
        /// </summary>
        public const string SectionName = "ConnectionManagerDataSection";

        /// <summary>
        /// The attribute makes each `add` child an entry of this collection; the getter returns the
        /// collection the configuration system has already parsed, so no parsing happens here.
        /// </summary>
        [ConfigurationCollection(typeof(ConnectionManagerEndpointsCollection), AddItemName = @"add")]
        [ConfigurationProperty(@"ConnectionManagerEndpoints")]
        public ConnectionManagerEndpointsCollection ConnectionManagerEndpoints
        {
            get
            {
                return (ConnectionManagerEndpointsCollection)base[@"ConnectionManagerEndpoints"];
            }
        }
    }

    public class ConnectionManagerEndpointsCollection : ConfigurationElementCollection
    {
        protected override ConfigurationElement CreateNewElement()
        {
            return new ConnectionManagerEndpointElement();
        }

        /// <summary>
        /// Entries are keyed by Name, so two `add` entries with the same name map to one key and
        /// can't both be kept as separate entries.
        /// </summary>
        protected override Object GetElementKey(ConfigurationElement element)
        {
            return ((ConnectionManagerEndpointElement)element).Name;
        }
    }

    public class ConnectionManagerEndpointElement : ConfigurationElement
    {
        #region Properties

        /// <summary>
        /// Name and Address are both required, so an `add` entry that lacks either attribute fails
        /// validation when the section loads.
        /// </summary>
        [ConfigurationProperty(@"name", IsRequired = true)]
        public String Name
        {
            get
            {
                return (String)base[@"name"];
            }
            set
            {
                base[@"name"] = value;
            }
        }

        [ConfigurationProperty(@"address", IsRequired = true)]
        public String Address
        {
            get
            {
                return (String)base[@"address"];
            }
            set
            {
                base[@"address"] = value;
            }
        }

        /// <summary>
        /// Optional, and it reads as false when the attribute is absent because of the
        /// DefaultValue.
        /// </summary>
        [ConfigurationProperty(@"useSSL", IsRequired = false, DefaultValue = false)]
        public Boolean UseSSL
        {
            get
            {
                return (Boolean)base[@"useSSL"];
            }
            set
            {
                base[@"useSSL"] = value;
            }
        }

        /// <summary>
        /// Optional and kept as one raw string; nothing here splits it into separate group names.
        /// </summary>
        [ConfigurationProperty(@"securityGroupsAllowedToSaveChanges", IsRequired = false)]
        public String SecurityGroupsAllowedToSaveChanges
        {
            get
            {
                return (String)base[@"securityGroupsAllowedToSaveChanges"];
            }
            set
            {
                base[@"securityGroupsAllowedToSaveChanges"] = value;
            }
        }

        #endregion
    }
}
