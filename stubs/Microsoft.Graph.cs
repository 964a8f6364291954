// Stand-in for the Microsoft Graph client library (v1-v4 style; the served package does not compile here).
// Only the members the login and the document backup (ReadingManager) call. A plain local host: a request
// is built and handed to the authentication provider, and answered here when it carries a bearer token;
// nothing is sent. The OneDrive drive is the Drive subfolder of the account folder (setting
// ACCOUNT_DATA_FOLDER, see Microsoft.Exchange.WebServices.cs); an item's id is its path in the drive.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Microsoft.Graph
{
    /// <summary>
    /// Each builder passes on the client, a URL that grows one segment at a time, and the item id.
    /// Each request's GetAsync first has the provider sign a throwaway GET message for that URL. It
    /// then reads the folder or file that the id names under the account's Drive folder.
    /// </summary>
    public interface IAuthenticationProvider
    {
        Task AuthenticateRequestAsync(HttpRequestMessage request);
    }

    public class DelegateAuthenticationProvider : IAuthenticationProvider
    {
        private readonly Func<HttpRequestMessage, Task> m_Authenticate;

        public DelegateAuthenticationProvider(Func<HttpRequestMessage, Task> authenticateRequestAsyncDelegate) { m_Authenticate = authenticateRequestAsyncDelegate; }

        public Task AuthenticateRequestAsync(HttpRequestMessage request) { return m_Authenticate(request); }
    }

    public class ServiceException : Exception
    {
        public ServiceException(string message) : base(message) { }
    }

    public class DriveItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public Folder Folder { get; set; }
        public File File { get; set; }
    }

    public class Folder { }

    public class File { }

    public interface IDriveItemChildrenCollectionPage : IList<DriveItem>
    {
        DriveItemChildrenCollectionRequest NextPageRequest { get; }
    }

    /// <summary>All of a folder's children in one page.</summary>
    internal class DriveItemChildrenCollectionPage : List<DriveItem>, IDriveItemChildrenCollectionPage
    {
        /// <summary>
        /// Always null here, so callers that follow pages stop after one. The real page has a next
        /// request whenever the service splits a folder's children over several pages.
        /// </summary>
        public DriveItemChildrenCollectionRequest NextPageRequest { get { return null; } }
    }

    public class GraphServiceClient
    {
        public GraphServiceClient(string baseUrl, IAuthenticationProvider authenticationProvider)
        {
            BaseUrl = baseUrl.TrimEnd('/');
            AuthenticationProvider = authenticationProvider;
        }

        public string BaseUrl { get; }
        public IAuthenticationProvider AuthenticationProvider { get; }

        public UserRequestBuilder Me { get { return new UserRequestBuilder(this, BaseUrl + "/me"); } }
    }

    /// <summary>What every request and builder holds: the client, the request's URL and the drive item's id.</summary>
    public abstract class LocalRequestBase
    {
        protected readonly GraphServiceClient m_Client;
        protected readonly string m_strUrl;
        protected readonly string m_strId;

        internal LocalRequestBase(GraphServiceClient p_Client, string p_strUrl, string p_strId) { m_Client = p_Client; m_strUrl = p_strUrl; m_strId = p_strId; }
    }

    public class UserRequestBuilder : LocalRequestBase
    {
        internal UserRequestBuilder(GraphServiceClient p_Client, string p_strUrl) : base(p_Client, p_strUrl, null) { }

        public DriveRequestBuilder Drive { get { return new DriveRequestBuilder(m_Client, m_strUrl + "/drive"); } }
    }

    public class DriveRequestBuilder : LocalRequestBase
    {
        internal DriveRequestBuilder(GraphServiceClient p_Client, string p_strUrl) : base(p_Client, p_strUrl, null) { }

        public DriveItemRequestBuilder Root { get { return new DriveItemRequestBuilder(m_Client, m_strUrl + "/root", string.Empty); } }

        public DriveItemsCollectionRequestBuilder Items { get { return new DriveItemsCollectionRequestBuilder(m_Client, m_strUrl + "/items"); } }
    }

    public class DriveItemsCollectionRequestBuilder : LocalRequestBase
    {
        internal DriveItemsCollectionRequestBuilder(GraphServiceClient p_Client, string p_strUrl) : base(p_Client, p_strUrl, null) { }

        public DriveItemRequestBuilder this[string id] { get { return new DriveItemRequestBuilder(m_Client, m_strUrl + "/" + Uri.EscapeDataString(id), id); } }
    }

    public class DriveItemRequestBuilder : LocalRequestBase
    {
        internal DriveItemRequestBuilder(GraphServiceClient p_Client, string p_strUrl, string p_strId) : base(p_Client, p_strUrl, p_strId) { }

        public DriveItemRequest Request() { return new DriveItemRequest(m_Client, m_strUrl); }

        public DriveItemChildrenCollectionRequestBuilder Children { get { return new DriveItemChildrenCollectionRequestBuilder(m_Client, m_strUrl + "/children", m_strId); } }

        public DriveItemContentRequestBuilder Content { get { return new DriveItemContentRequestBuilder(m_Client, m_strUrl + "/content", m_strId); } }
    }

    public class DriveItemChildrenCollectionRequestBuilder : LocalRequestBase
    {
        internal DriveItemChildrenCollectionRequestBuilder(GraphServiceClient p_Client, string p_strUrl, string p_strId) : base(p_Client, p_strUrl, p_strId) { }

        public DriveItemChildrenCollectionRequest Request() { return new DriveItemChildrenCollectionRequest(m_Client, m_strUrl, m_strId); }
    }

    public class DriveItemContentRequestBuilder : LocalRequestBase
    {
        internal DriveItemContentRequestBuilder(GraphServiceClient p_Client, string p_strUrl, string p_strId) : base(p_Client, p_strUrl, p_strId) { }

        public DriveItemContentRequest Request() { return new DriveItemContentRequest(m_Client, m_strUrl, m_strId); }
    }

    public class DriveItemRequest : LocalRequestBase
    {
        private string m_strExpand;

        internal DriveItemRequest(GraphServiceClient p_Client, string p_strUrl) : base(p_Client, p_strUrl, null) { }

        public string RequestUrl { get { return m_strExpand == null ? m_strUrl : m_strUrl + "?$expand=" + Uri.EscapeDataString(m_strExpand); } }

        public DriveItemRequest Expand(string value) { m_strExpand = value; return this; }

        /// <summary>Answers with the drive root once the provider has signed the request.</summary>
        public async Task<DriveItem> GetAsync()
        {
            await LocalDrive.AuthorizeAsync(m_Client, RequestUrl);
            // This gives an empty DriveItem whatever the URL or Expand value. The real request
            // returns the item's metadata and any expanded children.
            return new DriveItem();
        }
    }

    public class DriveItemChildrenCollectionRequest : LocalRequestBase
    {
        internal DriveItemChildrenCollectionRequest(GraphServiceClient p_Client, string p_strUrl, string p_strId) : base(p_Client, p_strUrl, p_strId) { }

        /// <summary>The folder's files and subfolders (name order).</summary>
        public async Task<IDriveItemChildrenCollectionPage> GetAsync()
        {
            await LocalDrive.AuthorizeAsync(m_Client, m_strUrl);
            string folder = LocalDrive.PathOf(m_strId);
            if (!Directory.Exists(folder))
                throw new ServiceException("itemNotFound: " + m_strId);
            DriveItemChildrenCollectionPage page = new DriveItemChildrenCollectionPage();
            foreach (string entry in Directory.GetFileSystemEntries(folder).OrderBy(e => e, StringComparer.Ordinal))
            {
                bool isFolder = Directory.Exists(entry);
                string name = Path.GetFileName(entry);
                // Here an id is the item's path relative to the drive, for example "Docs/a.txt"
                // for a file a.txt in the folder Docs, and the root's id is empty. Real Graph ids
                // are opaque strings and cannot be built from names.
                page.Add(new DriveItem { Id = m_strId.Length == 0 ? name : m_strId + "/" + name, Name = name, Folder = isFolder ? new Folder() : null, File = isFolder ? null : new File() });
            }
            return page;
        }
    }

    public class DriveItemContentRequest : LocalRequestBase
    {
        internal DriveItemContentRequest(GraphServiceClient p_Client, string p_strUrl, string p_strId) : base(p_Client, p_strUrl, p_strId) { }

        /// <summary>The file's content.</summary>
        public async Task<Stream> GetAsync()
        {
            await LocalDrive.AuthorizeAsync(m_Client, m_strUrl);
            string file = LocalDrive.PathOf(m_strId);
            if (!System.IO.File.Exists(file))
                throw new ServiceException("itemNotFound: " + m_strId);
            return new FileStream(file, FileMode.Open, FileAccess.Read);
        }
    }

    internal static class LocalDrive
    {
        /// <summary>Lets the provider sign the request; refuses it without a bearer token.</summary>
        internal static async Task AuthorizeAsync(GraphServiceClient p_Client, string p_strUrl)
        {
            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, p_strUrl))
            {
                await p_Client.AuthenticationProvider.AuthenticateRequestAsync(request);
                // Here a missing or empty bearer token is refused before anything else happens.
                // The real client sends the request anyway and gets this error back from the
                // service.
                if (request.Headers.Authorization == null || string.IsNullOrEmpty(request.Headers.Authorization.Parameter))
                    throw new ServiceException("InvalidAuthenticationToken: Access token is empty.");
            }
        }

        internal static string PathOf(string p_strId)
        {
            return Path.Combine(Microsoft.Exchange.WebServices.Data.StandInAccountFolder.Get(), "Drive", p_strId);
        }
    }
}
