/*
 * Keeps the export options the views set, the Exchange and Microsoft Graph clients, one shared
 * resource manager for Strings.txt and fixed English messages. The static fields are plain mutable
 * values with no locking, so code that writes them must finish before the code that reads them
 * runs.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using SYSLocalLibrary;

namespace MailBackup.Common
{
    /// <summary>
    /// Export options chosen in the views, shared service objects, the UI string resources
    /// (Strings.txt beside the program) and fixed English messages.
    /// </summary>
    internal static class Common
    {
        private const string CLASS_NAME = "Common";

        #region Export options
        /// <summary>
        /// Set once, when the static fields are first initialized; the path is returned even when
        /// creating the folder threw, and that error is only logged.
        /// </summary>
        internal static string TempFolderPath = CreateTempFolder();
        internal static int Naming_Convention = 0;
        internal static int AutoIncrement = 0;
        internal static bool SaveAttachmentOnDisk = false;
        internal static bool ICS = false;
        internal static bool VCF = false;
        internal static bool isVcardMerge = false;
        internal static double VCardVersion = 2.1;
        #endregion

        #region Services
        /// <summary>
        /// Null until assigned; ReadingManager reads ObjEWSService to save calendar, contacts,
        /// tasks and notes, and graphClient to copy OneDrive documents.
        /// </summary>
        internal static Microsoft.Exchange.WebServices.Data.ExchangeService ObjEWSService = null;
        internal static Microsoft.Graph.GraphServiceClient graphClient = null;
        #endregion

        #region Resources
        /// <summary>
        /// One instance built from Strings.txt in the program's folder; GetResourceManager hands
        /// this same object to every caller.
        /// </summary>
        internal static ClassResourceManager m_ResourcesManager = new ClassResourceManager(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Strings.txt"));

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static ClassResourceManager GetResourceManager()
        {
            return m_ResourcesManager;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string CreateTempFolder()
        {
            string f_strPath = Path.Combine(Path.GetTempPath(), "MailBackup");
            try
            {
                // CreateDirectory does nothing when the folder already exists, so each start
                // reuses the same MailBackup folder under the temp path.
                Directory.CreateDirectory(f_strPath);
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError(CLASS_NAME, "CreateTempFolder", ex);
            }
            return f_strPath;
        }
        #endregion

        #region Messages
        /// <summary>
        /// Fixed English texts, kept as constants rather than read from Strings.txt.
        /// </summary>
        internal const string MESSAGE_ENTER_CREDENTIALS = "Please enter your user name and password.";
        internal const string MESSAGE_NO_INTERNET_CONNECTION = "No internet connection. Please check your network and try again.";
        internal const string MESSAGE_NOT_SUPPORTED_DOMAIN = "This e-mail domain is not supported by this product.";
        internal const string MESSAGE_INVALID_CREDENTIALS = "Invalid user name or password.";
        internal const string MESSAGE_UNABLE_TO_CONNECT = "Unable to connect to the mail server. Please try again later.";
        internal const string DEMO_LIMITAION_EXPORT_MESSAGE = "The demo version backs up only the first 100 e-mails.";
        internal const string MESSAGE_DELETE_AFTER_DOWNLOAD_CONFIRMATION = "The e-mails will be deleted from the server after they are downloaded. Do you want to continue?";
        internal const string MESSAGE_PURCHASE_TO_USE_FEATURE = "Please purchase the full version to use this feature.";
        internal const string BUY_NOW = "Buy Now";
        #endregion
    }
}
