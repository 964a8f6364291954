/*
 * Obtains OneDrive access tokens for Microsoft Graph calls and keeps them in static fields shared
 * by the whole process. GetAuthenticatedClient builds a Graph client whose per-request handler
 * calls GetTokenForUserAsync. When no token is held or the user differs from Constants.UserName,
 * that method requests the authorize URL and, on a 200 or 202 reply, shows a sign-in form on its
 * own STA thread. The form's token event and renewRefreshToken's POST both end in
 * ObjonedriveAuthentication_eventOngetTokenValues, which stores the token pair in memory and
 * writes it to a per-user file. SignOut signs out MSAL accounts and drops the client and access
 * token.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http.Headers;
using System.IO;
using System.Text;
using MailBackup.Common;
using MailBackup.View;
using Microsoft.Identity.Client;
using Microsoft.Graph;

using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Responses;
using Google.Apis.Services;
using Google.Apis.Drive.v2;
using Google.Apis.Drive.v2.Data;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Http;
using Newtonsoft.Json.Linq;

namespace MailBackup.Model
{
    /// <summary>
    /// All state is static, so every caller in the process shares one token pair, one user name and
    /// one token file path, and the latest call to GetAuthenticatedClient decides m_userName.
    /// </summary>
    public class AuthenticationHelper
    {
        string CLASS_NAME = "AuthenticationHelper";

        // The Client ID is used by the application to uniquely identify itself to the v2.0 authentication endpoint.
        static string clientId = "00000000-0000-0000-0000-000000000000";
        public static string[] Scopes = { "Files.ReadWrite.All" };
        private static string redirectURL = "https://login.microsoftonline.com/common/oauth2/nativeclient";
        /// <summary>
        /// Used by the silent fallback in GetTokenForUserAsync and by SignOut.
        /// </summary>
        public static PublicClientApplication IdentityClientApp = new PublicClientApplication(clientId);

        public static GraphServiceClient m_graphClient { get; set; }
        /// <summary>
        /// Sent as refresh_token by renewRefreshToken and replaced by the refresh_token in its
        /// reply; it stays null until the form or a renewal supplies one.
        /// </summary>
        public static string RefreshTokenForUser =null;
        /// <summary>
        /// Bearer token put on each Graph request; a null or empty value makes GetTokenForUserAsync
        /// run the interactive sign-in again.
        /// </summary>
        public static string TokenForUser = null;
        /// <summary>
        /// Folder under local application data that holds one token file per user name; it is
        /// created on first save if missing.
        /// </summary>
        public static string m_TokenPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)+"/PrinoVex";
        public static string m_userName = "";
        public static string m_TokenFilePath = "";
        /// <summary>
        /// Until the silent fallback sets it, its default value lies before any current time, so
        /// the five-minute check in GetTokenForUserAsync passes.
        /// </summary>
        public static DateTimeOffset Expiration;

        private static GraphServiceClient graphClient = null;

        /// <summary>
        /// Records the user name used for the token file name, then returns a Graph client for the
        /// v1.0 endpoint whose handler runs before each request; if building it throws, the error
        /// is logged and the previous graphClient value, possibly null, is returned.
        /// </summary>
        public static GraphServiceClient GetAuthenticatedClient(string p_strUserName)
        {
            string CLASS_NAME = "AuthenticationHelper";
            m_userName = p_strUserName;

            try
            {
                graphClient = new GraphServiceClient("https://graph.microsoft.com/v1.0", new DelegateAuthenticationProvider(
                async (requestMessage) =>
                {
                    // The header below reads TokenForUser, which GetTokenForUserAsync sets as a
                    // side effect; it is the same string the call returns.
                    var accessToken = await GetTokenForUserAsync(p_strUserName);

                    // Append the access token to the request.
                    requestMessage.Headers.Authorization = new AuthenticationHeaderValue("bearer", TokenForUser);

                    // This header has been added to identify our sample in the Microsoft Graph service.  If extracting this code for your project please remove.
                    requestMessage.Headers.Add("SampleID", "uwp-csharp-apibrowser-sample");
                }));

                return graphClient;
            }

            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError(CLASS_NAME, "GetAuthenticatedClient", ex);
            }

            return graphClient;
        }

        /// <summary>
        /// Builds the same per-request handler as GetAuthenticatedClient, but puts the awaited
        /// return value on the header.
        /// </summary>
        private static async Task<DelegateAuthenticationProvider> CreateAuthenticationProvider(string p_strUserName)
        {
            return new DelegateAuthenticationProvider(
               async (requestMessage) =>
               {

                       string strToken = await GetTokenForUserAsync(p_strUserName);
                       // Append the access token to the request.
                       requestMessage.Headers.Authorization = new AuthenticationHeaderValue("bearer", strToken);

                       // This header has been added to identify our sample in the Microsoft Graph service.  If extracting this code for your project please remove.
                       requestMessage.Headers.Add("SampleID", "uwp-csharp-apibrowser-sample");
                   
               });
        }

        /// <summary>
        /// Trades RefreshTokenForUser for a new pair with a form-encoded refresh_token grant; the
        /// reply goes through the same handler as the form, so the new pair is also written to the
        /// token file. Any exception is logged and not rethrown.
        /// </summary>
        internal static void renewRefreshToken()
        {
            string client_id = "00000000-0000-0000-0000-000000000000"; //Active Directory application Id

            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create("https://" + Common.AppSettings.MicrosoftLoginHost + "/common/oauth2/v2.0/token");
                // Timeout is in milliseconds, so 1,000,000 allows about 16.7 minutes.
                request.Timeout = 1000000;
                request.Method = "POST";
                string postData = "client_id=" + HttpUtility.UrlEncode(client_id) + "&";
                postData += "redirect_uri=" + HttpUtility.UrlEncode("https://login.microsoftonline.com/common/oauth2/nativeclient") + "&";
                postData += "refresh_token=" + HttpUtility.UrlEncode(RefreshTokenForUser) + "&";
                // The scope is already percent-encoded (spaces as %20, the Graph URL's colon and
                // slashes as %3A and %2F), so it is appended without UrlEncode.
                postData += "scope=openid%20offline_access%20https%3A%2F%2Fgraph.microsoft.com%2Ffiles.readwrite.all&";
                postData += "grant_type=" + HttpUtility.UrlEncode("refresh_token");
                UTF8Encoding encoding = new UTF8Encoding();
                byte[] byteArray = encoding.GetBytes(postData);
                // ContentLength is the UTF-8 byte count, not the character count, and must be set
                // before the request stream is opened.
                request.ContentLength = byteArray.Length;

                //post data via request stream
                using (Stream post = request.GetRequestStream())
                {
                    post.Write(byteArray, 0, byteArray.Length);
                }

                //get response and deserialize json
                string jsonresult;
                using (HttpWebResponse httpResponse = (HttpWebResponse)request.GetResponse())
                {
                    using (Stream stream = httpResponse.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            jsonresult = reader.ReadToEnd();
                            // A field missing from the reply makes the indexer return null and
                            // ToString throw, which lands in the catch below; if only
                            // refresh_token is missing, TokenForUser has already been replaced.
                            TokenForUser = JObject.Parse(jsonresult)["access_token"].ToString();
                            RefreshTokenForUser = JObject.Parse(jsonresult)["refresh_token"].ToString();
                            ObjonedriveAuthentication_eventOngetTokenValues(TokenForUser, RefreshTokenForUser);
                        }
                    }
                }
            }
            catch (Exception oeException)
            {
                MessageConst.m_ExceptionLogger.LogError("One Drive Reader", "renewRefreshToken", String.Format("OneDrive exception reported the following error: {0}", oeException));
                return;
            }
        }


        /// <summary>
        /// Gets current token for a user
        /// </summary>
        /// <returns>Task representing the task of getting the token</returns>
        public static async Task<string> GetTokenForUserAsync(string p_strUserName)
        {
            try
            {
                // Sign-in runs when no token is held or the requested user differs from
                // Constants.UserName; otherwise the cached TokenForUser is returned as is, without
                // checking Expiration.
                if (string.IsNullOrEmpty(TokenForUser) ||( Constants.UserName!= p_strUserName))
                {

                    {
                        // The authorize request asks for an authorization code, and login_hint
                        // carries the user name so the sign-in page can prefill the account.
                        string authUrl = "https://" + Common.AppSettings.MicrosoftLoginHost + "/common/oauth2/v2.0/authorize?client_id=" + clientId + "&response_type=code&scope=";

                        authUrl += "openid%20offline_access%20https%3A%2F%2Fgraph.microsoft.com%2Ffiles.readwrite.all";
                        authUrl += "&redirect_uri=";
                        authUrl += HttpUtility.UrlEncode(redirectURL);
                        authUrl += "&login_hint=";
                        authUrl += HttpUtility.UrlEncode(p_strUserName);

                        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(authUrl);
                        request.Timeout = 1000000;
                        request.Method = "GET";
                        // GetResponse blocks, and HttpWebRequest throws a WebException for error
                        // statuses, which sends control to the catch block below.
                        HttpWebResponse httpResponse = (HttpWebResponse)request.GetResponse();
                        using (httpResponse)
                        {
                            if ((httpResponse.StatusCode == HttpStatusCode.Accepted) || (httpResponse.StatusCode == HttpStatusCode.OK))
                            {
                                httpResponse.Close();
                             // The form runs on a new STA thread, set before Start, and Join
                             // blocks this caller until the dialog closes, so the token handler
                             // has run (if the form raised its event) before TokenForUser is
                             // returned.
                             var authenticationThread = new Thread(() =>
                                loadOneDriveAuthenticationForm(httpResponse));

                                authenticationThread.SetApartmentState(ApartmentState.STA);
                                authenticationThread.Start();
                                authenticationThread.Join();
                                authenticationThread = null;
                            }
                        }
                        

                        authUrl = null; request = null; httpResponse = null;
                    }

                }
            }

            catch (Exception)
            {
                // After any failure in the interactive path, MSAL's silent acquisition is tried
                // only when no token is held or the stored expiry is within five minutes; .Result
                // blocks until it finishes, and an exception from it leaves the method.
                if (TokenForUser == null || Expiration <= DateTimeOffset.UtcNow.AddMinutes(5))
                {
                    AuthenticationResult authResult = Task.Run(async () => await IdentityClientApp.AcquireTokenSilentAsync(Scopes)).Result;
                    TokenForUser = authResult.Token;
                    Expiration = authResult.ExpiresOn;
                }
            }
            return TokenForUser;
        }

        /// <summary>
        /// Opens the sign-in form at the URI the authorize request ended on, titled with product
        /// name and version; the handler is attached before ShowDialog so the tokens the form
        /// raises are stored.
        /// </summary>
        private static void loadOneDriveAuthenticationForm(HttpWebResponse httpResponse)
        {
            SysFrmAuthentication objonedriveAuthentication = new SysFrmAuthentication(httpResponse.ResponseUri.AbsoluteUri);
            objonedriveAuthentication.Text = Common.AppSettings.ProductTitle + " " + Common.AppSettings.Version;
            objonedriveAuthentication.eventOngetTokenValues += ObjonedriveAuthentication_eventOngetTokenValues;
            objonedriveAuthentication.ShowDialog();
        }
        /// <summary>
        /// Both tokens are set in memory unconditionally, but the file is written only when both
        /// are non-empty, as the single line "access,refresh".
        /// </summary>
        private static void ObjonedriveAuthentication_eventOngetTokenValues(string p_strAccessToken, string p_strRefreshToken)
        {
            try
            {
                TokenForUser = p_strAccessToken;
                RefreshTokenForUser = p_strRefreshToken;
                string strAccessTokens = "";
                if (!string.IsNullOrEmpty(m_TokenPath))
                {
                    if ((!string.IsNullOrEmpty(TokenForUser) && !string.IsNullOrEmpty(RefreshTokenForUser)))
                    {
                        strAccessTokens = TokenForUser + "," + RefreshTokenForUser;
                        if (!System.IO.Directory.Exists(m_TokenPath))
                        {
                            System.IO.Directory.CreateDirectory(m_TokenPath);
                        }

                        // The file path is resolved to an absolute path and must start with the
                        // token folder plus a separator; for a folder ...\Local\P and user name
                        // ..\x the path resolves to ...\Local\x, fails the check, and the
                        // exception is logged below with no file written.
                        string strTokenFilePath = m_TokenPath + "\\" + m_userName;
                        string strTokenDir = Path.GetFullPath(m_TokenPath).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
                        if (!Path.GetFullPath(strTokenFilePath).StartsWith(strTokenDir, StringComparison.OrdinalIgnoreCase))
                        {
                            throw new ArgumentException("User name does not form a valid token file name.");
                        }
                        m_TokenFilePath = strTokenFilePath;
                        // Both branches end in WriteAllText, which replaces the whole file, so it
                        // holds only the latest pair.
                        if (!System.IO.File.Exists(m_TokenFilePath))
                        {
                            StreamWriter sw = System.IO.File.CreateText(m_TokenFilePath);
                            sw.Close();
                            System.IO.File.WriteAllText(m_TokenFilePath, strAccessTokens);
                        }
                        else
                        {
                            System.IO.File.WriteAllText(m_TokenFilePath, strAccessTokens);
                        }
                    }
                }
            }
            catch (Exception oeException)
            {
                MessageConst.m_ExceptionLogger.LogError("AuthenticationHelper", "ObjonedriveAuthentication_eventOngetTokenValues", String.Format("OneDrive exception reported the following error: {0}", oeException.Message));
                return;
            }
        }

        /// <summary>
        /// Signs the user out of the service.
        /// </summary>
        public static void SignOut()
        {
            // RefreshTokenForUser and the token file are not cleared here.
            foreach (var user in IdentityClientApp.Users)
            {
                user.SignOut();
            }
            graphClient = null;
            TokenForUser = null;

        }
    }
}
