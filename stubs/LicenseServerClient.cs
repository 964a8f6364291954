// Stand-in for the licence server client that LicenseModule (002) asks about activation codes.
// The licence server cannot be had here, so this client refuses every request: no key is valid,
// there is no quota, nothing gets activated. It opens no connection.
namespace LicenseServer
{
    /// <summary>The server's answer to one request.</summary>
    public class LicenseServerReply
    {
        public bool Accepted { get; set; }
        public long ActivationId { get; set; }
        public int Quota { get; set; }
        public int Consumed { get; set; }
        public int Remaining { get; set; }
        public string Message { get; set; }
    }

    public class LicenseServerClient
    {
        public const string REFUSAL_MESSAGE = "The licence server refused the request.";

        public LicenseServerReply CheckActivationKey(string p_strActivationCode) { return Refuse(); }

        public LicenseServerReply CheckQuota(string p_strActivationCode) { return Refuse(); }

        public LicenseServerReply ActivateUser(string p_strActivationCode, string p_strUserName) { return Refuse(); }

        public LicenseServerReply ChangeActivationStatus(string p_strActivationCode, string p_strStatus) { return Refuse(); }

        private static LicenseServerReply Refuse()
        {
            return new LicenseServerReply { Accepted = false, Message = REFUSAL_MESSAGE };
        }
    }
}
