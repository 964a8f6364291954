using System;

namespace MailBackup.Common
{
    #region Product
    /// <summary>
    /// This enum is used to assign unique id to toll types
    /// </summary>
    public enum Product
    {
        ///<summary>
        ///Gmail Backup
        ///</summary>
        GmailBackup = 0,

        ///<summary>
        ///G Suite Backup
        ///</summary>
        SingleUserGoogleApps = 1,

        ///<summary>
        ///Yahoo Backup
        ///</summary>
        YahooBackup = 2,

        ///<summary>
        ///Office365 Backup
        ///</summary>
        HotMailBackup = 3,

        ///<summary>
        ///Outlook Backup
        ///</summary>
        OutlookBackup = 4
    };
    #endregion

    #region enum ReaderDLLName        
        /// <summary>
        /// Names of the reader libraries. As an enum, each member's name can be turned into its
        /// string form when it is needed.
        /// </summary>
        public enum ReaderDLLNames
        {           
            oauthWebMailReader,
            WebMailReader
        }
        #endregion

    #region ExportType
   /// <summary>
   /// The values here come from declaration order, starting at EML = 0. Inserting or reordering
   /// members changes any number that has been stored.
   /// </summary>
   public enum ExportType
    {
        None = -1,
        ///<summary>
        ///EML
        ///</summary>
        EML,

        ///<summary>
        ///MSG
        ///</summary>
        MSG,

        ///<summary>
        ///PST
        ///</summary>
        PST,

        ///<summary>
        ///MBOX
        ///</summary>
        MBOX,

        ///<summary>
        ///PDF
        ///</summary>
        PDF,
        ///<summary>
        ///vCard
        ///</summary>
        VCF
    };
   #endregion

    #region ViewNames
    /// <summary>
    /// List of Views in the Application
    /// </summary>
    public enum ViewNames
    {
        ///<summary>
        ///Login Page
        ///</summary>
        SysFrmLoginInfo = 0,

        ///<summary>
        ///Earlier Login Page - Since moved
        ///</summary>
        SysFrmBackupOption = 1,

        ///<summary>
        ///Throttling Option Page
        ///</summary>
        SysFrmThrottlingOption = 2,

        ///<summary>
        ///Backup History Page
        ///</summary>
        SysFrmBackupHistory = 3,

        ///<summary>
        ///Backup Progress Page
        ///</summary>
        SysFrmBackupProgress = 4,

        SysFrmAboutUs=5
    }

    #endregion

    #region DownloadStatus
    /// <summary>
    /// Has no access modifier, so it is visible only inside its own assembly.
    /// </summary>
    enum DownloadStatus
    {
        Connected,
        Paused,
        Disconnected
    };
    #endregion
}
