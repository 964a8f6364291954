/*
 * Holds the process-wide run flags, the product identity, the paths of data files in the program's
 * folder, the writer names and the theme values. The bool and int run flags are volatile, so a
 * loop on another thread rereads them on every pass instead of keeping a cached value.
 * ReadingManager, for instance, copies IsDemoVersion into the reader before each folder download
 * and checks IsPause after a resume.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;

namespace MailBackup.Common
{
    /// <summary>
    /// Process-wide state and fixed values of the program. The run flags are volatile because
    /// worker threads wait on them in loops.
    /// </summary>
    internal static class Constants
    {
        #region Run state
        internal static volatile bool IsPause = false;
        internal static volatile bool IsExporting = false;
        internal static volatile bool IsLogOut = false;
        internal static volatile bool IsComplete = false;
        internal static volatile bool IsAspose = false;
        /// <summary>
        /// Starts true, so the demo limit applies until other code clears it.
        /// </summary>
        internal static volatile bool IsDemoVersion = true;
        internal static volatile bool IsIncremental = false;
        internal static volatile int m_MailCount = 0;
        internal static Hashtable m_HTUserNameNReaderObj = new Hashtable();
        #endregion

        #region Product
        internal static Product ProductName = Product.HotMailBackup;
        internal static string UserName = string.Empty;
        /// <summary>
        /// Added to a user name typed without "@".
        /// </summary>
        internal static string Domain = "@hotmail.com";
        /// <summary>
        /// Copied from AppSettings.ProductTitle when this class is initialized; a later change to
        /// ProductTitle does not reach AppName.
        /// </summary>
        internal static string AppName = AppSettings.ProductTitle;
        #endregion

        #region Files beside the program
        /// <summary>
        /// Built from the program's base directory, not the working directory, so the files are
        /// found however the program is started.
        /// </summary>
        internal static string DatabasePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SqlDataBase.db");
        internal static string OutlookMustXMLFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OutlookMust.xml");
        internal static string WriterXmlFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Writers.xml");
        internal static string WriterXMLTagName = "Writer";
        #endregion

        #region Writer list names
        internal static class WriterName
        {
            internal const string REDEWriter = "REDEWriter";
            internal const string PSTWriter = "PSTWriter";
            internal const string MBOXWriter = "MBOXWriter";
            internal const string MSGWriter = "MSGWriter";
            internal const string PDFWriter = "PDFWriter";
            internal const string VCardWriter = "VCardWriter";
        }

        /// <summary>
        /// XML attribute names, kept next to WriterXMLTagName so all code that reads the writer
        /// entries uses one spelling.
        /// </summary>
        internal static class RdrWriXMlAttributes
        {
            internal const string Name = "Name";
            internal const string Dll = "Dll";
            internal const string ClassName = "ClassName";
        }
        #endregion

        #region Theme (images are set by the views at start-up)
        /// <summary>
        /// RGB (0, 114, 198), a mid blue, used as the shared theme color.
        /// </summary>
        internal static Color ThemeColor = Color.FromArgb(0, 114, 198);
        internal static Image ActiveCheckBoxImage = null;
        internal static Image CheckBoxCheckedImage = null;
        internal static Image CheckBoxUncheckedImage = null;
        internal static Image StripImage = null;
        internal static Image BtnBgImage = null;
        internal static Image ProductBtnUncheckedImage = null;
        #endregion
    }
}
