/*
 * Data holders and fixed texts for an IMAP mail reader. The holder classes carry one command and
 * its reply, one download thread's work, failed mails kept for another try, and each folder's
 * download state kept in a cache file. The static classes hold pieces of IMAP commands, tagged "C"
 * and ended with CRLF, which are joined with UIDs, dates and quoted folder names. They also hold
 * reply markers and log texts.
 */
using System;
using System.Collections.Generic;
using System.Net.Security;
using TORTEZA.MailExaminerCommon;
using TORTEZA.SysMessagingItems;

namespace TORTEZA.WebMailReader
{
    #region Data holders

    /// <summary>One command sent on an IMAP stream and what its reply said.</summary>
    internal class ReceiveResponseParams
    {
        internal string command;
        internal SslStream ssl;
        /// <summary>Append the reply to fileName instead of returning it in DownloadingString.</summary>
        internal bool bAppendDataTofile;
        internal string fileName;
        internal string f_uid;
        /// <summary>
        /// result and isMailProper start true, so a reply counts as good unless code clears them.
        /// </summary>
        internal bool result = true;
        internal bool isMailProper = true;
        internal bool isForceFullyCloseConnection;
        internal bool RetryDownloading;
        internal bool chkforOK_MSG;
        internal string DownloadingString;
    }

    /// <summary>Work handed to one download thread.</summary>
    internal class ThreadData
    {
        internal FolderID folderId;
        internal string folderName;
        internal string folderPath;
        /// <summary>UID → Flags.Read / Flags.Unread text.</summary>
        internal Dictionary<string, string> mailIDDictionary;
        internal string destinationPath;
        internal DownloadParams downLoadParams;
        internal bool ResumeDownload;
        internal ReceiveResponseParams _Params;
        internal string uid;
    }

    internal class ThrottleEntry
    {
        internal DateTime StartTime;
        internal DateTime EndTime;
        internal int ThrottleValue;
    }

    /// <summary>A mail whose download or parsing failed, kept for another try.</summary>
    [Serializable]
    internal class ImproperMailInfo
    {
        internal string UID;
        internal string FolderName;
        internal string EMLPath;
        internal string Subject;
        internal string FolderPath;
        internal FolderID FolderId;
        internal bool Unread;
    }

    /// <summary>One server folder and its download state (kept in the cache file).</summary>
    [Serializable]
    internal class FolderContainEntry
    {
        /// <summary>
        /// Field types such as Folder must themselves be serializable, or serializing this entry
        /// fails.
        /// </summary>
        internal Folder foder;
        /// <summary>Server name of the folder as sent in SELECT.</summary>
        internal string DownloadFolderName;
        internal string LastDownloadedUID;
        /// <summary>Unique mail id → entry; created on first use.</summary>
        internal Dictionary<string, MailEntry> MailList;
        /// <summary>
        /// Starts as an empty list, while MailList starts null.
        /// </summary>
        internal List<string> SkippedUids = new List<string>();
    }

    /// <summary>
    /// Their names, "Read" and "Unread", are the values stored in ThreadData.mailIDDictionary.
    /// </summary>
    internal enum Flags { Read, Unread }

    #endregion

    #region IMAP command texts and messages

    /// <summary>IMAP command parts (tag "C" on the main connection).</summary>
    internal static class Strings
    {
        /// <summary>
        /// FETCH_BODY_CORUID + uid + END_Bodypeek gives "C UID FETCH 42 BODY.PEEK[]\r\n". BODY.PEEK
        /// returns the whole message without setting \Seen.
        /// </summary>
        internal const string FETCH_BODY_CORUID = "C UID FETCH ";
        internal const string END_Bodypeek = " BODY.PEEK[]\r\n";
        internal const string FETCH_CORUID = "C UID FETCH ";
        /// <summary>
        /// The same pattern with FETCH_CORUID gives "C UID FETCH 42 BODY.PEEK[HEADER]\r\n", which
        /// fetches the headers only.
        /// </summary>
        internal const string HEADERS_PEEK = " BODY.PEEK[HEADER]\r\n";
        internal const string STORE_UID = "C UID STORE ";
        /// <summary>
        /// STORE_UID + "42" + Unread_Flag removes \Seen from UID 42. FLAGS.SILENT asks the server
        /// not to send the new flags back.
        /// </summary>
        internal const string Unread_Flag = " -FLAGS.SILENT (\\Seen)\r\n";
        /// <summary>
        /// Sets \Deleted; the mail stays in the folder until an expunge or CLOSE.
        /// </summary>
        internal const string DELETED_FLAG = " +FLAGS.SILENT (\\Deleted)\r\n";
        /// <summary>
        /// UID_EXPUNGE + "42" + END_EXPUNGE removes only UID 42, and only if it has \Deleted. This
        /// needs the server's UIDPLUS support.
        /// </summary>
        internal const string UID_EXPUNGE = "C UID EXPUNGE ";
        internal const string END_EXPUNGE = "\r\n";
        /// <summary>
        /// Followed by the folder name quoted with GMAIL_FOLDER_DOWNLOAD_STRING; the line end is
        /// not part of this text.
        /// </summary>
        internal const string select = "C SELECT ";
    }

    internal static class COMMAND_INFO_STRING
    {
        /// <summary>Every message of the selected folder with its UID and flags.</summary>
        internal const string SELECT_ALL_COMMAND = "C UID FETCH 1:* (FLAGS)\r\n";
        /// <summary>GM_SEARCH_COMMAND + " " + from + GM_SEARCH_COMMAND_MID + to + GM_SEARCH_COMMAND_END.</summary>
        internal const string GM_SEARCH_COMMAND = "C UID SEARCH SENTSINCE";
        /// <summary>
        /// With the template above, the dates 01-Jan-2020 and 01-Feb-2020 give "C UID SEARCH
        /// SENTSINCE 01-Jan-2020 SENTBEFORE 01-Feb-2020\r\n". SENTSINCE includes its date, while
        /// SENTBEFORE excludes its own.
        /// </summary>
        internal const string GM_SEARCH_COMMAND_MID = " SENTBEFORE ";
        internal const string GM_SEARCH_COMMAND_END = "\r\n";
        internal const string GM_MOVE_FOLDER_CONSTANT = " \"[Gmail]/Trash\"\r\n";
        internal const string SELECT_ALL_MOVED_FOLDER_COMMAND = "C UID SEARCH UID ";
        internal const string SELECT_ALL_MOVED_FOLDER_COMMAND_END = "\r\n";
        /// <summary>
        /// These three hold the same text. Plain EXPUNGE removes every \Deleted mail of the
        /// selected folder, not just chosen UIDs.
        /// </summary>
        internal const string DELETE_COMMAND = "C EXPUNGE\r\n";
        internal const string DELETE_MESSAGE_COMMAND = "C EXPUNGE\r\n";
        internal const string EXPUNGE_COMMAND = "C EXPUNGE\r\n";
        /// <summary>
        /// CLOSE also removes \Deleted mails, without untagged replies, and leaves no folder
        /// selected.
        /// </summary>
        internal const string GM_CLOSE_AFTER_DELETE_COMMAND = "C CLOSE\r\n";
    }

    internal static class INFO_STRING_CLASS
    {
        /// <summary>
        /// GM_UIDCOPY + "42" + GM_TRASH_FOLDER gives "C UID COPY 42 \"[Gmail]/Trash\"\r\n".
        /// </summary>
        internal const string GM_UIDCOPY = "C UID COPY ";
        internal const string GM_TRASH_FOLDER = " \"[Gmail]/Trash\"\r\n";
        /// <summary>COPYUID response code: "[COPYUID validity source-uid dest-uid]".</summary>
        internal const string FOLDER_NAME_DETAILS = "[COPYUID";
        /// <summary>
        /// In text between FOLDER_NAME_DETAILS and this bracket, such as "[COPYUID 3857 42 1304]",
        /// the last number is the UID the copy got in the target folder.
        /// </summary>
        internal const string COPIED_UID_END_STRING = "]";
        internal const string FETCH = "FETCH";
        internal const string STAR = "*";
        internal const string UID_STRING = "UID";
        /// <summary>
        /// A message whose FLAGS list contains \Seen is read; without it, the message is unread.
        /// </summary>
        internal const string SEEN_FLAG_STRING = "\\Seen";
        internal const string SEARCH = "SEARCH";
        internal const string GMAIL_RESULT_IN_FIRST_LINE = "*";
        /// <summary>IMAP date format for SEARCH (e.g. 05-Mar-2020).</summary>
        internal const string SEARCH_DATE_FORMAT_EXPRESSION = "dd-MMM-yyyy";
        /// <summary>Hierarchy delimiter of the server's folder names.</summary>
        internal const string GMAIL_SLASH = "/";
        /// <summary>Start of a folder path: "\\mailbox\folder\".</summary>
        internal const string MAIL_SLASH = "\\\\";
        /// <summary>Quotes a folder name for SELECT.</summary>
        internal const string GMAIL_FOLDER_DOWNLOAD_STRING = "\"";
        /// <summary>A literal '&amp;' in modified UTF-7.</summary>
        internal const string GM_ENCODE_FORMAT = "&-";
        /// <summary>
        /// The start/end pairs mark method entry and exit in logs. The texts without a leading
        /// space name the method where an error was logged.
        /// </summary>
        internal const string DELETE_EMAIL_PROCESS = " deleteTheMail: start";
        internal const string END = " deleteTheMail: end";
        internal const string RECEIVE_RESPONSE_EXECUTION_ERROR = "deleteTheMail";
        internal const string COPIED_UID_RETRIEVING = " RetrieveTheCopiedUID: start";
        internal const string COPIED_UID_RETRIEVING_END = " RetrieveTheCopiedUID: end";
        internal const string GMAIL_COPIED_UID_RETRIEVAL_EXECUTION_ERROR = "RetrieveTheCopiedUID";
        internal const string GET_MONTH_NAME_EXECUTION_ERROR = "getMonthValue";
        internal const string GMAIL_RETRIEVE_UID_LIST_PROCESS = " GetUIDList: start";
        internal const string GMAIL_RETRIEVE_UID_LIST_END = " GetUIDList: end";
        internal const string GMAIL_RETRIEVE_UID_LIST_EXECUTION_ERROR = "GetUIDList";
        internal const string GMAIL_UID_LIST = "GetUIDList";
        internal const string MONTH_MODIFICATION = " ModifyMonthFormat: start";
        internal const string MONTH_MODIFICATION_END = " ModifyMonthFormat: end";
        internal const string CASE_CHANGE_EXECUTION_ERROR = "ModifyMonthFormat";
        internal const string GET_FLAG = " getMailFlag: start";
        internal const string GET_FLAG_END = " getMailFlag: end";
        internal const string GET_FLAG_EXECUTION_ERROR = "getMailFlag";
        internal const string READING_PROCESS = " ProcessMail: start";
        internal const string READING_PROCESS_END = " ProcessMail: end";
        internal const string MAIL_PROCESS_FAILED = "ProcessMail";
        internal const string CREATE_FOLDER_OBJECT_PROCESS = " generateFolderObject: start";
        internal const string GMAIL_CREATE_FOLDER_OBJECT_END = " generateFolderObject: end";
        internal const string GMAIL_CREATE_FOLDER_OBJECT_INITIALIZE_ERROR = "generateFolderObject";
    }

    internal static class NEW_INFO_STRING_CLASS_METHOD
    {
        /// <summary>
        /// A SEARCH reply is one untagged line of UIDs, such as "* SEARCH 4 7 9", then the tagged
        /// line "C OK Search completed". An empty result is just "* SEARCH".
        /// </summary>
        internal const string SEARCH = "* SEARCH";
        internal const string SEARCH_RESULT_IN_FIRST_LINE = "C OK Search completed";
        /// <summary>Untagged-reply marker; a regular expression where the FETCH reply is split on it.</summary>
        internal const string INDICATION_STRING = "\\* ";
        internal const string GMAIL_RESULT_IN_FIRST_LINE = "(SUCCESS)";
    }

    internal static class ERROR_COMMAND
    {
        /// <summary>Tagged end of a SEARCH reply, upper-cased.</summary>
        internal const string GMAIL_ERROR_COMMAND = "C OK SEARCH COMPLETED";
    }

    internal static class ERROR_STRING
    {
        internal const string BACK_SLASH = "\\";
        internal const string START_BRACES = "(";
        internal const string WRONG_DATE = "Invalid search date";
        internal const string MONTH_NOT_VALID = "Invalid month";
        /// <summary>
        /// The connection state is appended after "connected = ".
        /// </summary>
        internal const string RESULT_STRING_EMPTY = "GetUIDList: empty reply; connected = ";
        internal const string COULD_NOT_RETRIEVE_UID_SERVER_NOT_RESPONDING = "GetUIDList: could not retrieve the UIDs, the server is not responding";
        internal const string WORKING_STRING_EMPTY = "no FETCH reply to parse";
    }

    /// <summary>Month names as IMAP dates write them.</summary>
    internal static class CloudMessage
    {
        /// <summary>
        /// IMAP dates need these English abbreviations, as in "05-Mar-2020". The .NET "MMM" format
        /// follows the current culture and can give other names, such as "März" under German.
        /// </summary>
        internal const string January = "Jan";
        internal const string February = "Feb";
        internal const string March = "Mar";
        internal const string April = "Apr";
        internal const string May = "May";
        internal const string June = "Jun";
        internal const string July = "Jul";
        internal const string August = "Aug";
        internal const string September = "Sep";
        internal const string October = "Oct";
        internal const string November = "Nov";
        internal const string December = "Dec";
    }

    #endregion
}
