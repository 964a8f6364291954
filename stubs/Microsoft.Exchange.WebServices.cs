// Stand-in for Microsoft.Exchange.WebServices (EWS Managed API, not served here).
// Only the members the login's credential check calls (SysFrmLoginInfoPresenter).
// No request leaves the machine: AutodiscoverUrl checks the address and points Url at a local endpoint.
using System;
using System.Net.Mail;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum ExchangeVersion { Exchange2007_SP1, Exchange2010, Exchange2010_SP1, Exchange2010_SP2, Exchange2013, Exchange2013_SP1 }

    [Flags]
    public enum TraceFlags : long { None = 0, All = long.MaxValue }

    public abstract class ExchangeCredentials { }

    public sealed class WebCredentials : ExchangeCredentials
    {
        public WebCredentials(string username, string password) { Username = username; Password = password; }
        public string Username { get; }
        public string Password { get; }
    }

    public class ExchangeService
    {
        public ExchangeService(ExchangeVersion requestedServerVersion) { RequestedServerVersion = requestedServerVersion; }
        public ExchangeVersion RequestedServerVersion { get; }
        public int Timeout { get; set; } = 100000;
        public ExchangeCredentials Credentials { get; set; }
        public bool TraceEnabled { get; set; }
        public TraceFlags TraceFlags { get; set; }
        public Uri Url { get; set; }

        /// <summary>Checks the address, asks the caller to accept the (local) redirection and sets Url.</summary>
        public void AutodiscoverUrl(string emailAddress, Func<string, bool> validateRedirectionUrlCallback)
        {
            string domain = new MailAddress(emailAddress).Host; // FormatException for a malformed address
            string redirection = "https://localhost/EWS/Exchange.asmx?domain=" + Uri.EscapeDataString(domain);
            if (validateRedirectionUrlCallback != null && !validateRedirectionUrlCallback(redirection))
                throw new Autodiscover.AutodiscoverLocalException("The redirection URL was refused: " + redirection);
            Url = new Uri(redirection);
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
