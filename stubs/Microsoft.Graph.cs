// Stand-in for the Microsoft Graph client library (v1-v4 style; the served package does not compile here).
// Only the members the login calls. A plain local host: a request is built and handed to the
// authentication provider, and answered here when it carries a bearer token; nothing is sent.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Microsoft.Graph
{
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

    public class DriveItem { }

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

    public class UserRequestBuilder
    {
        private readonly GraphServiceClient m_Client;
        private readonly string m_strUrl;

        internal UserRequestBuilder(GraphServiceClient p_Client, string p_strUrl) { m_Client = p_Client; m_strUrl = p_strUrl; }

        public DriveRequestBuilder Drive { get { return new DriveRequestBuilder(m_Client, m_strUrl + "/drive"); } }
    }

    public class DriveRequestBuilder
    {
        private readonly GraphServiceClient m_Client;
        private readonly string m_strUrl;

        internal DriveRequestBuilder(GraphServiceClient p_Client, string p_strUrl) { m_Client = p_Client; m_strUrl = p_strUrl; }

        public DriveItemRequestBuilder Root { get { return new DriveItemRequestBuilder(m_Client, m_strUrl + "/root"); } }
    }

    public class DriveItemRequestBuilder
    {
        private readonly GraphServiceClient m_Client;
        private readonly string m_strUrl;

        internal DriveItemRequestBuilder(GraphServiceClient p_Client, string p_strUrl) { m_Client = p_Client; m_strUrl = p_strUrl; }

        public DriveItemRequest Request() { return new DriveItemRequest(m_Client, m_strUrl); }
    }

    public class DriveItemRequest
    {
        private readonly GraphServiceClient m_Client;
        private readonly string m_strUrl;
        private string m_strExpand;

        internal DriveItemRequest(GraphServiceClient p_Client, string p_strUrl) { m_Client = p_Client; m_strUrl = p_strUrl; }

        public string RequestUrl { get { return m_strExpand == null ? m_strUrl : m_strUrl + "?$expand=" + Uri.EscapeDataString(m_strExpand); } }

        public DriveItemRequest Expand(string value) { m_strExpand = value; return this; }

        /// <summary>Lets the provider sign the request; answers with the drive root when it holds a bearer token.</summary>
        public async Task<DriveItem> GetAsync()
        {
            using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, RequestUrl))
            {
                await m_Client.AuthenticationProvider.AuthenticateRequestAsync(request);
                if (request.Headers.Authorization == null || string.IsNullOrEmpty(request.Headers.Authorization.Parameter))
                    throw new ServiceException("InvalidAuthenticationToken: Access token is empty.");
                return new DriveItem();
            }
        }
    }
}
