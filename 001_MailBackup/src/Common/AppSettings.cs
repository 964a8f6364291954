using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Runtime.CompilerServices;

namespace MailBackup.Common
{
    /// <summary>
    /// Values of the appSettings section of the program's .config file, read once at first use
    /// (ConfigurationManager.AppSettings cannot be written at run time). AppLanguage starts from
    /// the persisted settings file and can be changed while the program runs.
    /// </summary>
    internal static class AppSettings
    {
        private static readonly NameValueCollection m_Values = ReadAppSettings();

        internal static string ProductTitle = GetValue("ProductTitle", "Contoso Hotmail Backup");
        internal static string Version = GetValue("Version", "1.0");
        internal static string VersionSequence = GetValue("VersionSequence", "1.0.0.0");
        internal static string ProductWebsite = GetValue("ProductWebsite", string.Empty);
        internal static string BuyWebsite = GetValue("BuyWebsite", string.Empty);
        internal static string ImapServerName = GetValue("ImapServerName", "imap-mail.outlook.com");
        internal static string PortNumber = GetValue("PortNumber", "993");
        internal static string InternetCheckHost = GetValue("INTERNET_CHECK_HOST", "www.google.com");
        internal static string MicrosoftLoginHost = GetValue("MICROSOFT_LOGIN_HOST", "login.microsoftonline.com");

        private static string m_strAppLanguage = null;

        /// <summary>
        /// Current UI language code ("en-US", "fr", ...). Settings.SetSettingValue("AppLanguage", ..)
        /// keeps it for the next start.
        /// </summary>
        internal static string AppLanguage
        {
            get
            {
                if (m_strAppLanguage == null)
                    m_strAppLanguage = Settings.GetSettingValue("AppLanguage") ?? "en-US";
                return m_strAppLanguage;
            }
            set { m_strAppLanguage = value; }
        }

        /// <summary>
        /// Value of an appSettings key, or p_strDefault when the key is absent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string GetValue(string p_strKey, string p_strDefault)
        {
            return m_Values[p_strKey] ?? p_strDefault;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static NameValueCollection ReadAppSettings()
        {
            NameValueCollection f_Values = new NameValueCollection();
            try
            {
                NameValueCollection f_Config = ConfigurationManager.AppSettings;
                if (f_Config != null)
                    f_Values.Add(f_Config);
            }
            catch (Exception)
            {
                // No readable .config: the defaults above apply.
            }
            return f_Values;
        }
    }
}
