// Stand-in for Microsoft.Exchange.WebServices (EWS Managed API, not served here).
// Only the members the login's credential check (SysFrmLoginInfoPresenter) and the item backup
// (ReadingManager) call. No request leaves the machine: AutodiscoverUrl checks the address and points
// Url at a local endpoint, and the account's well-known folders are the subfolders of the folder the
// ACCOUNT_DATA_FOLDER setting names (relative to the program), one file per item, whose content is the
// item's MIME content and whose name is its subject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Mail;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum ExchangeVersion { Exchange2013_SP1 }

    public enum WellKnownFolderName { Calendar, Contacts, Tasks, Notes }

    public enum TraceFlags : long { All = long.MaxValue }

    public sealed class WebCredentials
    {
        public WebCredentials(string username, string password) { }
    }

    public class ExchangeService
    {
        public ExchangeService(ExchangeVersion requestedServerVersion) { }
        public int Timeout { get; set; } = 100000;
        public WebCredentials Credentials { get; set; }
        public bool TraceEnabled { get; set; }
        public TraceFlags TraceFlags { get; set; }
        public Uri Url { get; set; }

        /// <summary>Checks the address, asks the caller to accept the (local) redirection and sets Url.</summary>
        public void AutodiscoverUrl(string emailAddress, Func<string, bool> validateRedirectionUrlCallback)
        {
            string domain = new MailAddress(emailAddress).Host; // FormatException for a malformed address
            string redirection = "https://localhost/EWS/Exchange.asmx?domain=" + Uri.EscapeDataString(domain);
            if (!validateRedirectionUrlCallback(redirection))
                throw new Autodiscover.AutodiscoverLocalException("The redirection URL was refused: " + redirection);
            Url = new Uri(redirection);
        }

        /// <summary>One page of the folder's items (file name order), with their subjects.</summary>
        public FindItemsResults<Item> FindItems(WellKnownFolderName parentFolderName, ItemView view)
        {
            if (Url == null)
                throw new InvalidOperationException("The Url property on the ExchangeService object must be set.");
            string folder = Path.Combine(StandInAccountFolder.Get(), parentFolderName.ToString());
            string[] files = Directory.Exists(folder) ? Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal).ToArray() : new string[0];
            List<Item> page = files.Skip(view.Offset).Take(view.PageSize).Select(f => new Item(f)).ToList();
            return new FindItemsResults<Item>(page, view.Offset + page.Count < files.Length);
        }
    }

    public abstract class PropertyDefinitionBase { }

    public sealed class PropertyDefinition : PropertyDefinitionBase { }

    public static class ItemSchema
    {
        public static readonly PropertyDefinition Subject = new PropertyDefinition();
        public static readonly PropertyDefinition MimeContent = new PropertyDefinition();
    }

    public class PropertySet
    {
        internal readonly PropertyDefinitionBase[] m_Properties;

        public PropertySet(params PropertyDefinitionBase[] additionalProperties) { m_Properties = additionalProperties; }
    }

    public sealed class ItemView
    {
        public ItemView(int pageSize) { PageSize = pageSize; }
        public int PageSize { get; }
        public int Offset { get; set; }
    }

    public sealed class FindItemsResults<T> : IEnumerable<T>
    {
        internal FindItemsResults(IList<T> items, bool moreAvailable)
        {
            Items = new Collection<T>(items);
            MoreAvailable = moreAvailable;
        }

        public Collection<T> Items { get; }
        public bool MoreAvailable { get; }
        public IEnumerator<T> GetEnumerator() { return Items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public sealed class MimeContent
    {
        internal MimeContent(byte[] content) { Content = content; }
        public byte[] Content { get; }
    }

    public class Item
    {
        private readonly string m_strFile;

        internal Item(string p_strFile)
        {
            m_strFile = p_strFile;
            Subject = Path.GetFileNameWithoutExtension(p_strFile);
        }

        public string Subject { get; }

        /// <summary>Set by Load when the property set asks for it, as on the server.</summary>
        public MimeContent MimeContent { get; private set; }

        public void Load(PropertySet propertySet)
        {
            if (propertySet.m_Properties.Contains(ItemSchema.MimeContent))
                MimeContent = new MimeContent(File.ReadAllBytes(m_strFile));
        }
    }

    /// <summary>The folder that stands for the signed-in account's data (setting ACCOUNT_DATA_FOLDER).</summary>
    internal static class StandInAccountFolder
    {
        internal static string Get()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["ACCOUNT_DATA_FOLDER"] ?? "AccountData");
        }
    }
}

namespace Microsoft.Exchange.WebServices.Autodiscover
{
    public class AutodiscoverLocalException : Exception
    {
        public AutodiscoverLocalException(string message) : base(message) { }
    }
}
