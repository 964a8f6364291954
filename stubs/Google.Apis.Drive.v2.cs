// Stand-in for Google.Apis.Drive.v2 (not served here). Only what the login calls:
// DriveService (on the real Google.Apis BaseClientService), its scope names and About.Get().
// A plain local host: About names the user whose credential the service was given; nothing is sent.
using System;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;

namespace Google.Apis.Drive.v2
{
    public class DriveService : BaseClientService
    {
        public DriveService(Initializer initializer) : base(initializer)
        {
            About = new AboutResource(this);
        }

        public AboutResource About { get; }

        public override string Name { get { return "drive"; } }
        public override string BaseUri { get { return "https://www.googleapis.com/drive/v2/"; } }
        public override string BasePath { get { return "drive/v2/"; } }
        public override System.Collections.Generic.IList<string> Features { get { return new string[0]; } }

        public static class Scope
        {
            public const string DriveReadonly = "https://www.googleapis.com/auth/drive.readonly";
            public const string DriveMetadataReadonly = "https://www.googleapis.com/auth/drive.metadata.readonly";
        }
    }

    public class AboutResource
    {
        private readonly DriveService m_Service;

        internal AboutResource(DriveService p_Service) { m_Service = p_Service; }

        public GetRequest Get() { return new GetRequest(m_Service); }

        public class GetRequest
        {
            private readonly DriveService m_Service;

            internal GetRequest(DriveService p_Service) { m_Service = p_Service; }

            public string Fields { get; set; }

            /// <summary>The account is the one the service's user credential was issued for.</summary>
            public Data.About Execute()
            {
                UserCredential credential = m_Service.HttpClientInitializer as UserCredential;
                if (credential == null || credential.Token == null)
                    throw new InvalidOperationException("The request has no user credential.");
                return new Data.About { User = new Data.User { EmailAddress = credential.UserId } };
            }
        }
    }
}

namespace Google.Apis.Drive.v2.Data
{
    public class About
    {
        public User User { get; set; }
    }

    public class User
    {
        public string EmailAddress { get; set; }
    }
}
