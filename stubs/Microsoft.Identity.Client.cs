// Stand-in for Microsoft.Identity.Client (MSAL 1.x style; the served 4.x has none of these members).
// A plain local sign-in: AcquireTokenSilentAsync issues a random access token for one hour and
// keeps the signed-in user in Users until it signs out. No request leaves the machine.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace Microsoft.Identity.Client
{
    public interface IUser
    {
        void SignOut();
    }

    public class AuthenticationResult
    {
        internal AuthenticationResult(string p_strToken, DateTimeOffset p_ExpiresOn)
        {
            Token = p_strToken;
            ExpiresOn = p_ExpiresOn;
        }

        public string Token { get; }
        public DateTimeOffset ExpiresOn { get; }
    }

    public class PublicClientApplication
    {
        private readonly List<IUser> m_Users = new List<IUser>();

        public PublicClientApplication(string clientId) { }

        /// <summary>The users signed in through this application (a copy, so a user may sign out while it is walked).</summary>
        public IEnumerable<IUser> Users { get { lock (m_Users) return m_Users.ToArray(); } }

        public Task<AuthenticationResult> AcquireTokenSilentAsync(string[] scopes)
        {
            byte[] bytes = new byte[32];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) rng.GetBytes(bytes);
            lock (m_Users)
                if (m_Users.Count == 0) m_Users.Add(new LocalUser(this));
            return Task.FromResult(new AuthenticationResult(Convert.ToBase64String(bytes), DateTimeOffset.UtcNow.AddHours(1)));
        }

        private sealed class LocalUser : IUser
        {
            private readonly PublicClientApplication m_App;

            internal LocalUser(PublicClientApplication p_App) { m_App = p_App; }

            public void SignOut() { lock (m_App.m_Users) m_App.m_Users.Remove(this); }
        }
    }
}
