namespace MailBackup.Model.SettingsManager
{
    /// <summary>
    /// Target of the SessionData alias in AuthenticationHelper; holds nothing.
    /// </summary>
    internal static class Settings { }
}
