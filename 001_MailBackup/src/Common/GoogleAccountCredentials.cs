namespace MailBackup.Common
{
    /// <summary>
    /// OAuth client of the program for the Google sign-in, from the appSettings keys
    /// GoogleClientID and GoogleClientSecret (placeholders until a registered client is set).
    /// </summary>
    internal static class GoogleAccountCredentials
    {
        internal static string ClientID = AppSettings.GetValue("GoogleClientID", string.Empty);
        internal static string ClientSecret = AppSettings.GetValue("GoogleClientSecret", string.Empty);
    }
}
