// Stand-in for the maker's reader contracts TORTEZA.Reader / .Reader2 / .Reader2.ICloudReader (not
// served): the interfaces the web-mail reader implements, the delegates of its events, the folder
// completion record and the error codes.
using System.Collections.Generic;
using TORTEZA.SysMessagingItems;

namespace TORTEZA.Reader
{
    public interface IReader
    {
    }

    public delegate void MailFound(Mail p_objMail);
    public delegate void FolderFound(Folder p_objFolder);
    public delegate void MailboxFound(Mailbox p_objMailbox);
    public delegate void AttachmentFound(object p_objAttachment);
    public delegate void UpdatePercentage(int p_iPercentage);
    public delegate void FolderItemsCompletion(ClsFolderCompletion p_objFolderCompletion);

    public class ClsFolderCompletion
    {
        public FolderID m_objFolderID;
        public uint m_uiFolderItemsCnt;
    }
}

namespace TORTEZA.Reader.Reader2
{
    public delegate void CalendarFound(object p_objItem);
    public delegate void ContactFound(object p_objItem);
    public delegate void DistributionListFound(object p_objItem);
    public delegate void JournalFound(object p_objItem);
    public delegate void NoteFound(object p_objItem);
    public delegate void TaskFound(object p_objItem);
}

namespace TORTEZA.Reader.Reader2.ICloudReader
{
    public interface ICloudReaderExtended
    {
    }

    /// <summary>Asks the host which UIDs of a folder path were already backed up (path → UIDs).</summary>
    public delegate Dictionary<string, List<string>> GetDownloadedUIDListForFolder(string p_strFolderPath);
    /// <summary>1 = connection lost, 0 = connection back.</summary>
    public delegate void NetworkFailure(int p_iOnOffFlag);
    public delegate void DocumentFound(object p_objItem);
    public delegate void ContactEntry(object p_objItem);
    public delegate void CalendarEntry(object p_objItem);
    public delegate void Documentdownload(object p_objItem);
    public delegate void DocumentFailure(object p_objItem);
    public delegate void MailboxCompletion(object p_objItem);
    public delegate void ItemDownloadError(object p_objItem);
    public delegate void SetLastErrorCode(ErrorCode_Messages p_ErrorCode);

    /// <summary>
    /// The reader's files name one meaning in several ways; each group of names shares one value,
    /// so a code set under one name is seen under the others.
    /// </summary>
    public enum ErrorCode_Messages
    {
        NONE = 0,
        SUCCESS = 1,
        WAIT_ERROR = 2,
        MAIL_INTEGRITY_OK = 3,

        AUTH_ERROR = 4,
        AUTHENTICATION_FAILED = AUTH_ERROR,
        Authentication_Error = AUTH_ERROR,
        UN_AUTHENTICATED = AUTH_ERROR,
        UserNameOrPasswordError = AUTH_ERROR,
        INVALID_USER_NAME_PASSWORD = AUTH_ERROR,
        MAILBOX_ACQUISITION_FAILED = AUTH_ERROR,

        INTERNAL_LOGIN_ERROR = 5,

        USER_ABORT = 6,
        SCAN_STOPPED = USER_ABORT,
        UserCanceled = USER_ABORT,
        USER_IMPOSED_STOP_PROCESSING = USER_ABORT,
        USER_TERMINATE = USER_ABORT,
        UserStopped = USER_ABORT,
        PROCESS_STOPPED = USER_ABORT,
        OPERATION_CANCELLED = USER_ABORT,

        INTERNAL_ERROR = 7,

        NETWORK_CONNECTION_ERROR = 8,
        NO_INTERNET_CONNECTION = NETWORK_CONNECTION_ERROR,
        InternetConnectionError = NETWORK_CONNECTION_ERROR,
        INTERNET_CONNECTION_LOST = NETWORK_CONNECTION_ERROR,
        INTERNET_CONNECTION = NETWORK_CONNECTION_ERROR,
        INTERNET_ERROR = NETWORK_CONNECTION_ERROR,
        CONNECTION_ERROR = NETWORK_CONNECTION_ERROR,
        XMLERROR_NETWORK_FILE_EXCEPTION = NETWORK_CONNECTION_ERROR,
        XMLERROR_SERVER_DOWN = NETWORK_CONNECTION_ERROR,

        INTERNET_CONN_SUCCESS_MAILS_CREDIT_USED = 9,
        MaiLimitReachedForUser = INTERNET_CONN_SUCCESS_MAILS_CREDIT_USED,
        DemoMailLimitCompleted = INTERNET_CONN_SUCCESS_MAILS_CREDIT_USED,
        EMAIL_OVER = INTERNET_CONN_SUCCESS_MAILS_CREDIT_USED,
        DownloadLimitExceeded = INTERNET_CONN_SUCCESS_MAILS_CREDIT_USED,

        STORAGE_LOW = 10,

        TCP_CONNECTION_FAILED = 11,
        CONNECTION_TIMEOUT = TCP_CONNECTION_FAILED,

        SCAN_RESUME_NEEDED = 12,
    }
}
