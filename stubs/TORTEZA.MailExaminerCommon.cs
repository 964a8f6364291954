// Stand-in for the maker's shared library TORTEZA.MailExaminerCommon (not served): the parameter
// objects the program hands to the web-mail reader (scan, download, get, create), the mail entry
// the reader records per downloaded mail, and the shared EWS service slot. DownloadParams and
// MailEntry go into the reader's BinaryFormatter cache file, hence [Serializable].
// GetParams/CloudGetParams sit here (not in TORTEZA.Reader) because the program's options view
// reaches GetParams.isIncremental through `using TORTEZA.MailExaminerCommon;`.
using System;
using System.Collections.Generic;

namespace TORTEZA.MailExaminerCommon
{
    /// <summary>What the reader recorded for one downloaded mail.</summary>
    [Serializable]
    public class MailEntry
    {
        public string Mail_Uid;
        public string EmlFileName;
        public bool IsproperDownloaded;
    }

    /// <summary>
    /// FULL: Scan/StartDownloadingMails downloads every folder's mails itself.
    /// Supporting_File: the scan only builds the folder list (the reader's supporting file);
    /// mails are downloaded folder by folder through GetFolderItems.
    /// </summary>
    [Serializable]
    public enum ScanType { FULL, Supporting_File }

    [Serializable]
    public class ThrottleOptions
    {
        public long Throttlingkbps;
        public float ThrottlingPercentage;
        public DateTime StartTime;
        public DateTime EndTime;
    }

    [Serializable]
    public class ScanParams
    {
    }

    [Serializable]
    public class DownloadParams : ScanParams
    {
        /// <summary>
        /// Supporting_File by default: GetFolderItems builds a fresh DownloadParams and downloads
        /// the folder only when this default says so.
        /// </summary>
        public ScanType m_objScanType = ScanType.Supporting_File;
        public bool IsIncludeFolders;
        /// <summary>Upper-case decoded folder paths to include when IsIncludeFolders is set.</summary>
        public List<string> IncludeFoldrList;
        public bool IsDeleteTheServerMails;
        public bool DownloadOnlyHeaders;
        public bool IsDownloadAll_MAIL;
        /// <summary>Dates as text for Convert.ToDateTime; both set = date filter on.</summary>
        public string FromFilterDate;
        public string ToFilterDate;
        public bool IsUseTimeSloatThrottleList;
        public ThrottleOptions[] ThrottleValueList;
        public long Throttlingkbps;
        public float ThrottlingPercentage;
    }

    /// <summary>Parameters of a fresh reader (IMAP host, port and credentials).</summary>
    public class CreateCloudParams
    {
        public string HostName;
        public int PortNumber;
        public string UserName;
        public string Password;
        public string m_strDestinationPath;
        public bool m_IsDemoVersion;
        public string m_strDeSerialiseFilePath;
    }

    /// <summary>Parameters of a reader restored from its cache file.</summary>
    public class CreateParam
    {
        public string m_strDeSerialiseFilePath;
        public string m_strDestinationPath;
        public string UserName;
        public bool m_IsDemoVersion;
    }

    public class GetParams
    {
        /// <summary>Whether the current backup is incremental (set by the options view).</summary>
        public static bool isIncremental;
        public TORTEZA.SysMessagingItems.AttachFilterOptions AttachFilter;
    }

    public class CloudGetParams : GetParams
    {
        public string FromFilterDate;
        public string ToFilterDate;
        public bool IsUseTimeSloatThrottleList;
        public ThrottleOptions[] ThrottleValueList;
        public bool DownloadOnlyHeaders;
        public bool IsDeleteTheServerMails;
    }

    public static class EWSCommon
    {
        public static Microsoft.Exchange.WebServices.Data.ExchangeService ObjEWSService;
    }
}
