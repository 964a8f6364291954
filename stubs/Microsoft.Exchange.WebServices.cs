// Stand-in for Microsoft.Exchange.WebServices (EWS Managed API, not served here).
// Only the members the login's credential check calls (SysFrmLoginInfoPresenter).
// No request leaves the machine: AutodiscoverUrl checks the address and points Url at a local endpoint.
using System;
using System.Net.Mail;

namespace Microsoft.Exchange.WebServices.Data
{
    public enum ExchangeVersion { Exchange2013_SP1 }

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
    }
}

namespace Microsoft.Exchange.WebServices.Autodiscover
{
    public class AutodiscoverLocalException : Exception
    {
        public AutodiscoverLocalException(string message) : base(message) { }
    }
}
