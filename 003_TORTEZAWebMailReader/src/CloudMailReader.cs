/*
 * Reads a cloud mailbox over a TLS connection using IMAP-style tagged commands, and exposes
 * resume, logout and skipped-mail recovery to a caller that subscribes through delegate fields.
 * The constructors check a fixed key, load credentials and saved state, and build the reader and
 * mailbox identifiers. Resume() logs in again and walks the saved folder list, continuing each
 * folder from its last downloaded UID while reporting progress. State shared across calls includes
 * the folder list, the invalid-mail list, the stop and pause flags, LastErrorCode and the TCP/SSL
 * connection. A successful LOGOUT() clears the folder and invalid-mail state, so a later Resume()
 * starts a full download again.
 */
using TORTEZA.MailExaminerCommon;
using TORTEZA.SysMessagingItems;
using Logger;
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Reader = TORTEZA.Reader;
using Reader2 = TORTEZA.Reader.Reader2;

namespace TORTEZA.WebMailReader
{
    internal partial class CloudMailReader : Reader2.ICloudReader.ICloudReaderExtended
    {
        #region Members

        /// <summary>
        /// Static logger shared by every instance; each method here writes its progress and caught
        /// exceptions to it.
        /// </summary>
        internal static Logger.ExceptionLogger m_objLogFile;
        internal string CLASS_NAME = "CloudMailReader";
        internal bool m_bInternetConnection = true;
        #region DICTIONARY
        /// <summary>
        /// Public static map shared by all instances of the reader.
        /// </summary>
        public static Dictionary<string, string> objFolderName = new Dictionary<string, string>();
        #endregion
        /// <summary>
        /// Mails that could not be processed, keyed by a mail-ID string that GetSkippedMailList
        /// parses back with MailID.GetMailIDObject. A successful LOGOUT sets it to null.
        /// </summary>
        internal Dictionary<string, ImproperMailInfo> m_InvalidMailList = null;
        /// <summary>
        /// Folders still to be downloaded, each carrying the last downloaded UID that Resume
        /// continues from. Resume treats a null or empty list as "nothing saved" and starts a full
        /// download.
        /// </summary>
        private Dictionary<string, FolderContainEntry> m_folderList = null;
        private List<ThrottleEntry> m_ThrottleValueList = null;
        /// <summary>
        /// Cleared to null, together with the folder list, when LOGOUT ends with SUCCESS.
        /// </summary>
        private Dictionary<string, string> m_UidList = null;
        /// <summary>
        /// Demo mode: Resume stops walking folders once the static m_DemoMailCount reaches 100.
        /// </summary>
        internal bool m_IsDemo = false;
        private string m_sUserName = string.Empty;
        private string m_sPassword = string.Empty;
        private string m_hostName = string.Empty;
        private string m_DestinationPath = null;
        private System.Net.Sockets.TcpClient m_tcpClient = null;
        private MailExaminerCommon.DownloadParams m_downLoadParams = null;
        /// <summary>
        /// Pulsed (Set then Reset) when a pause is in effect, so threads already waiting on it are
        /// released and later waits block again.
        /// </summary>
        private ManualResetEvent m_StoppingEvent = null;
        private int m_MaxThreadCount = 5;
        private int m_MaxTriedCount = 3;
        /// <summary>
        /// Resume waits on this event while m_intThreadCounter is above zero, after a stop has been
        /// requested.
        /// </summary>
        private ManualResetEvent m_ManualResetEvent = null;
        /// <summary>
        /// Progress already reported, from 0 to MAX_PERCENTAGE; Resume uses it as the starting
        /// offset for its per-folder steps.
        /// </summary>
        private int m_LastPercentage = 0;
        private int m_ThrottleValue = 0;
        private int m_iLimitReach_MailCount = 0;
        private bool m_bIsApplyThrottling = false;
        private bool isUse_Max_Value = true;
        /// <summary>
        /// Checked throughout Resume; once set, the folder loop ends and LastErrorCode becomes
        /// USER_ABORT.
        /// </summary>
        private bool m_bStopProcess = false;
        /// <summary>
        /// When set, Resume and the auth-error path pulse m_StoppingEvent; LOGOUT clears it.
        /// </summary>
        private bool m_bPauseProcess = false;
        private bool m_bDemoVersion = false;
        private bool m_bDemoComplete = false;
        /// <summary>
        /// Set to true at the start of every Resume call.
        /// </summary>
        private bool m_ResumeProcess = false;
        /// <summary>
        /// Connection that LOGOUT logs out of and disposes; Resume works on its own local stream
        /// instead.
        /// </summary>
        private System.Net.Security.SslStream sslGlobalStream = null;
        /// <summary>
        /// While true, GenerateReaderAndMailboxId also requires a non-empty password before it
        /// creates the mailbox.
        /// </summary>
        private bool m_IsOauth2 = true;

        /// <summary>
        /// Count of running worker threads; Resume blocks on m_ManualResetEvent until it drops to
        /// zero before aborting.
        /// </summary>
        public int m_intThreadCounter = 0;

        #region OBJECT
        /// <summary>
        /// The lock objects are static, so they serialise work across every instance rather than
        /// per reader.
        /// </summary>
        private static object m_lockMethod = new object();
        private static object m_lockWriteSsl = new object();
        private static object m_lockReceiveResponse = new object();
        private static object m_lockWriteEML = new object();
        #endregion

        private List<Thread> m_ThreadList = new List<Thread>();
        /// <summary>
        /// Progress ceiling that Resume splits evenly across the saved folders.
        /// </summary>
        private readonly int MAX_PERCENTAGE = 100;

        private long DEFAULT_KBPS = 5120;
        private readonly float DEFAULT_PERCENT = 100;

        private int RECEIVE_TIMEOUT = 2000;
        private ManualResetEvent m_ManualResetTCP = null;
        private readonly int DETECT_BAD_DATA_ATTEMPT_COUNT = 3;
        /// <summary>
        /// Upper bound for the retry loop in GetSkippedMailList.
        /// </summary>
        private readonly int RETRY_DOWNLOADING_COUNT = 3;
        /// <summary>
        /// Static, so the demo count is shared by all readers; LOGOUT resets it only after it has
        /// reached 100 and the run ended with SUCCESS.
        /// </summary>
        internal static int m_DemoMailCount = 0;
        private int m_NumberOf_Zero_Bytes_occur = 0;
        private bool UidList_Retried = false;

        private bool isUseOneDayBefore_FromDate = false;

        private int PortNumber;

        internal System.Guid m_GUID;

        TORTEZA.SysMessagingItems.Mailbox m_objMailbox;

        /// <summary>
        /// Outcome of the last operation. Resume and LOGOUT set it, and GetLastErrorCode maps it to
        /// a number and a message.
        /// </summary>
        private Reader2.ICloudReader.ErrorCode_Messages LastErrorCode;
        #endregion


        #region PUBLIC_EVENTS

        /// <summary>
        /// Event trigger when Document Found
        /// </summary>
        Reader2.ICloudReader.DocumentFound m_DocumentFound;

        /// <summary>
        /// Event trigger when Contact Entry Found
        /// </summary>
        Reader2.ICloudReader.ContactEntry m_ContactEntry;

        /// <summary>
        /// Event trigger when Calendar Entry Found
        /// </summary>
        Reader2.ICloudReader.CalendarEntry m_CalendarEntry;
        /// <summary>
        /// Event trigger when Document is downloaded
        /// </summary>
        Reader2.ICloudReader.Documentdownload m_DocumentDownload;

        /// <summary>
        /// Event trigger when Document Failure handling
        /// </summary>
        Reader2.ICloudReader.DocumentFailure m_DocumentFailure;
        /// <summary>
        /// Event trigger when Network Level Failure is there
        /// </summary>
        Reader2.ICloudReader.NetworkFailure m_NetworkFailure;
        /// <summary>
        /// Event trigger when All mails are downloaded
        /// </summary>
        Reader2.ICloudReader.MailboxCompletion m_MailboxCompletion;
        /// <summary>
        /// Event trigger when Item Wise Download is in Failure
        /// </summary>
        Reader2.ICloudReader.ItemDownloadError m_ItemDownloadError;

        /// <summary>
        /// event notify
        /// </summary>
        Reader2.CalendarFound m_CalendarFound;

        /// <summary>
        /// event notify
        /// </summary>
        Reader2.ContactFound m_ContactFound;

        /// <summary>
        /// event notify
        /// </summary>
        Reader2.DistributionListFound m_DistributionListFound;

        /// <summary>
        /// event notify
        /// </summary>
        Reader2.JournalFound m_JournalFound;

        /// <summary>
        /// Delegate for note items found in the mailbox.
        /// </summary>
        Reader2.NoteFound m_NoteFound;

        /// <summary>
        /// event notify
        /// </summary>
        Reader2.TaskFound m_TaskFound;

        /// <summary>
        /// event notify
        /// </summary>
        Reader.FolderItemsCompletion m_FolderItemsCompletion;

        /// <summary>
        /// event notify
        /// </summary>
        Reader.AttachmentFound m_AttachmentFound;

        /// <summary>
        /// event notify
        /// </summary>
        Reader.FolderFound m_FolderFound;

        /// <summary>
        /// event notify
        /// </summary>
        Reader.MailFound m_MailFound { get { return eGetMail; } }

        /// <summary>
        /// event notify
        /// </summary>
        Reader.MailboxFound m_MailboxFound;

        /// <summary>
        /// event notify
        /// </summary>
        Reader.UpdatePercentage m_UpdatePercentage { get { return eGetPercentage; } }


        /// <summary>
        /// Event trigger to Set Last Error Code while Based on Case
        /// </summary>
        Reader2.ICloudReader.SetLastErrorCode m_SetLastErrorCode;
        /// <summary>
        /// A second NetworkFailure delegate, kept separately from m_NetworkFailure.
        /// </summary>
        Reader2.ICloudReader.NetworkFailure m_NetworkFailureNotify;
        /// <summary>
        /// Event trigger when GetDownloaded UID List For Folder triggers
        /// </summary>
        Reader2.ICloudReader.GetDownloadedUIDListForFolder m_GetDownloadedUIDListForFolder;
        #endregion


        #region OBJECT_INITIALIZATION

        /// <summary>
        /// Builds a reader from explicit connection parameters. Any exception, including a key
        /// mismatch or a missing host, user or password, is caught and logged, so the object can
        /// still be created with its fields partly set.
        /// </summary>
        public CloudMailReader(CreateCloudParams p_oParams, string p_strkey)
        {
            try
            {
                // The key must be non-empty and equal to a fixed literal; otherwise construction
                // stops here.
                if (string.IsNullOrEmpty(p_strkey)) throw new ArgumentNullException(p_strkey);

                if (!"teJFBTomngkTAbBLuZWG".Equals(p_strkey)) throw new Exception();

                // Host, user name and password are all required before any field is assigned.
                if (string.IsNullOrEmpty(p_oParams.HostName)) throw new ArgumentNullException(p_oParams.HostName);
                if (string.IsNullOrEmpty(p_oParams.UserName)) throw new ArgumentNullException(p_oParams.UserName);
                if (string.IsNullOrEmpty(p_oParams.Password)) throw new ArgumentNullException(p_oParams.Password);
                m_folderList = new Dictionary<string, FolderContainEntry>();
                m_InvalidMailList = new Dictionary<string, ImproperMailInfo>();
                m_sUserName = p_oParams.UserName;
                m_sPassword = p_oParams.Password;
                m_hostName = p_oParams.HostName;
                PortNumber = p_oParams.PortNumber;
                m_DestinationPath = p_oParams.m_strDestinationPath;
                m_ManualResetTCP = new ManualResetEvent(false);
                m_IsDemo = p_oParams.m_IsDemoVersion;
                // Runs after the user name and password are stored, because it reads both to
                // decide whether a mailbox object can be built.
                GenerateReaderAndMailboxId();
                // Loads saved state from the given path as the last step, after the fields above
                // are set.
                DeSerialize(p_oParams.m_strDeSerialiseFilePath);


            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("CloudReader: Constructor Exception::", "", ex);
            }
        }

        /// <summary>
        /// Builds a reader purely from a saved state file. Unlike the other constructor it catches
        /// nothing, so a bad key or a missing path throws to the caller.
        /// </summary>
        public CloudMailReader(CreateParam p_oParams, string p_strkey)
        {
            if (string.IsNullOrEmpty(p_strkey)) throw new ArgumentNullException(p_strkey);

            if (!"teJFBTomngkTAbBLuZWG".Equals(p_strkey)) throw new Exception();

            if (string.IsNullOrEmpty(p_oParams.m_strDeSerialiseFilePath)) throw new ArgumentNullException(p_oParams.m_strDeSerialiseFilePath);
            // The deserialised destination path and user name are copied back into the caller's
            // parameter object and into the source and destination path fields.
            DeSerialize(p_oParams.m_strDeSerialiseFilePath);
            p_oParams.m_strDestinationPath = m_DestinationPath;
            p_oParams.UserName = m_sUserName;
            m_strDestFolderPath = m_DestinationPath;
            m_strSrcFilePath = m_sUserName;

            m_IsDemo = p_oParams.m_IsDemoVersion;
        }

        /// <summary>
        /// Always creates a fresh reader GUID, but creates the mailbox only when credentials are
        /// present. For example, with an empty password and m_IsOauth2 true, the method returns
        /// early and m_objMailbox keeps its previous value.
        /// </summary>
        private void GenerateReaderAndMailboxId()
        {
            m_ReaderGuid = System.Guid.NewGuid();

            if (string.IsNullOrEmpty(m_sUserName)) return;
            if (m_IsOauth2 == true) if (string.IsNullOrEmpty(m_sPassword)) return;

            // The mailbox ID pairs the reader GUID with a second, newly generated GUID.
            MailboxID objMailboxId = new MailboxID(m_ReaderGuid.ToString(), System.Guid.NewGuid().ToString());
            m_objMailbox = new Mailbox(objMailboxId, m_sUserName);
        }

        #endregion


        #region OTHER_METHODS

        /// <summary>
        /// Turns m_InvalidMailList into a list of Mail objects for the caller. It returns null when
        /// that list is null, for example after a successful LOGOUT. An exception on one entry is
        /// logged, and the loop moves on to the next entry.
        /// </summary>
        public System.Collections.ArrayList GetSkippedMailList()
        {
            System.Collections.ArrayList objList = null;
            ImproperMailInfo improperMail = null;
            Mail objMail = null;
            MessagingHelper.MailManipulator objMailManipulator = null;
            MailID improperMailID = null;
            if (m_InvalidMailList != null)
            {

                objList = new System.Collections.ArrayList();
                foreach (KeyValuePair<string, ImproperMailInfo> item in m_InvalidMailList)
                {
                    m_objLogFile.LogInformation("CloudMailReader->GetSkippedMailList; MailID=" + item.Key);
                    try
                    {
                        objMail = new Mail();
                        improperMail = item.Value;
                        // Only entries that have both a UID and a folder name qualify for the
                        // recovery path; the rest go straight into the returned list.
                        if (improperMail != null && !string.IsNullOrEmpty(improperMail.UID) && !string.IsNullOrEmpty(improperMail.FolderName))
                        {
                            ReceiveResponseParams objReceiveResponseParams = null;
                            for (int intDetectProperData = 0; intDetectProperData < RETRY_DOWNLOADING_COUNT; intDetectProperData++)
                            {
                                if (objReceiveResponseParams != null && objReceiveResponseParams.result == true && objReceiveResponseParams.isMailProper == true)
                                {
                                    break;
                                }
                            }

                            if (objReceiveResponseParams != null && objReceiveResponseParams.result == true && objReceiveResponseParams.isMailProper == true)
                            {
                                objMailManipulator = new MessagingHelper.MailManipulator();
                                objMailManipulator.eGetAttachment += new MessagingHelper.AttachmentFound1(m_objMailManipulator_eGetAttachment);
                                objMailManipulator.m_objMail = new Mail();
                                string strMessageid = null;
                                // The message ID is the UID with the suffix ",R", and the mail is
                                // marked as read.
                                strMessageid = improperMail.UID + ",R";
                                objMailManipulator.m_objMail.UnRead = false;
                                // The MailID combines the reader and mailbox IDs from m_objMailbox
                                // with the entry's folder ID, so m_objMailbox must be set.
                                improperMailID = new MailID(m_objMailbox.m_objMailboxID.m_strReaderID, m_objMailbox.m_objMailboxID.m_strMailboxID, improperMail.FolderId.m_strFolderID, strMessageid);
                                bool isEmlProcessed = false;
                                Mail objMail1 = ProcessMail(improperMail.EMLPath, improperMail.FolderPath, improperMailID, true, null, m_downLoadParams.DownloadOnlyHeaders, objMailManipulator, out isEmlProcessed, objReceiveResponseParams.isMailProper, improperMail.UID);
                                // MailFound is raised only when the EML was processed, a mail came
                                // back, and no stop has been requested.
                                if (m_MailFound != null && isEmlProcessed == true)
                                {
                                    if (objMail1 != null && m_bStopProcess == false && objReceiveResponseParams.isMailProper == true && objReceiveResponseParams.result == true)
                                    {
                                        m_objLogFile.LogInformation(CLASS_NAME + "; GetSkippedMailList; Notifying mail found");
                                        m_MailFound.Invoke(objMail1);
                                        m_objLogFile.LogInformation(CLASS_NAME + "; GetSkippedMailList; Item processed");
                                    }
                                }
                                m_objLogFile.LogInformation("CloudMailReader->GetSkippedMailList; Successfully processed for emailID=" + item.Key);
                                // A recovered mail is taken out of the returned list, so only
                                // mails that still fail are reported as skipped.
                                if (objList.Contains(objMail1))
                                { objList.Remove(objMail1); }
                            }
                            else
                            {
                                m_objLogFile.LogInformation("CloudMailReader->GetSkippedMailList; Add in skip list as properdata is not available MailID=" + item.Key);
                                // Placeholder entry: the ID is parsed from the dictionary key, and
                                // the saved EML path and subject are copied so the caller can
                                // identify the mail.
                                MailID tempMailIDObj = MailID.GetMailIDObject(item.Key);
                                objMail.m_strEMLFilePath = improperMail.EMLPath;
                                objMail.m_objMailID = tempMailIDObj;
                                objMail.Subject = improperMail.Subject;
                                objList.Add(objMail);
                            }
                        }
                        else
                        {
                            m_objLogFile.LogInformation("CloudMailReader->GetSkippedMailList; Add in skip list before trying to download as required based details are pending MailID=" + item.Key);
                            // Same placeholder as above, used when the UID or folder name is
                            // missing.
                            MailID tempMailIDObj = MailID.GetMailIDObject(item.Key);
                            objMail.m_strEMLFilePath = improperMail.EMLPath;
                            objMail.m_objMailID = tempMailIDObj;
                            objMail.Subject = improperMail.Subject;
                            objList.Add(objMail);
                        }
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, "GetSkippedMailList->Exception::", ex);

                    }
                    // Reset per entry, so a fresh Mail object is created on each pass.
                    objMail = null;
                    improperMail = null;
                }
            }
            return objList;
        }

        /// <summary>
        /// Maps LastErrorCode to a numeric code and a message. Any enum value not listed leaves
        /// code 0 and a null message; WAIT_ERROR also returns 0, but with a message.
        /// </summary>
        public int GetLastErrorCode(out string ErrorMsg)
        {
            ErrorMsg = null;
            int ErrorCode = 0;
            try
            {
                switch (LastErrorCode)
                {
                    case Reader2.ICloudReader.ErrorCode_Messages.AUTH_ERROR:
                        ErrorMsg = "Authentication Error";
                        ErrorCode = 4;
                        break;
                    case Reader2.ICloudReader.ErrorCode_Messages.INTERNAL_LOGIN_ERROR:
                        ErrorMsg = "Page expire refresh browser and try agin.";
                        ErrorCode = 3;
                        break;
                    case Reader2.ICloudReader.ErrorCode_Messages.NETWORK_CONNECTION_ERROR:
                        ErrorMsg = "Network connection error. Please check your internet connection.";
                        ErrorCode = 1;
                        break;
                    case Reader2.ICloudReader.ErrorCode_Messages.WAIT_ERROR:
                        ErrorMsg = "Processed stopped.";
                        ErrorCode = 0;
                        break;
                    case Reader2.ICloudReader.ErrorCode_Messages.USER_ABORT:
                        ErrorMsg = "Operation aborted by the user.";
                        ErrorCode = 5;
                        break;
                    case Reader2.ICloudReader.ErrorCode_Messages.SUCCESS:
                        ErrorMsg = "Successful operation.";
                        ErrorCode = 2;
                        break;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "GetLastErrorCode()::Exception", ex);
            }
            return ErrorCode;
        }

        #endregion


        #region ICloudReader Methods

        /// <summary>
        /// This method Resume the pause operation
        /// </summary>
        public bool Resume()
        {
            string strMethodName = "ResumeProcess()";
            System.Net.Security.SslStream ssl = null;
            int FolderListCount = 0;
            int offset = 0;
            bool retryConnection = false;
            bool bWaitCallbackFinishedState = true;
            bool bIsOnlyStopReader = true;
            // WAIT_ERROR acts as "still running". If nothing else replaces it, the finally block
            // turns it into SUCCESS.
            LastErrorCode = Reader2.ICloudReader.ErrorCode_Messages.WAIT_ERROR;
            try
            {
                m_ResumeProcess = true;
                m_objLogFile.LogInformation(CLASS_NAME + "; " + strMethodName + "; " + "Operation started ");
                // Configuration is reloaded before the stop and connectivity checks.
                ReadConfigValue();
                // Returns before any network work; bIsOnlyStopReader stays true, so the finally
                // block still settles the status.
                if (m_bStopProcess == true)
                {
                    m_objLogFile.LogInformation(strMethodName + "; Stop user has requested.");
                    LastErrorCode = Reader2.ICloudReader.ErrorCode_Messages.USER_ABORT;
                    return false;
                }
                // With no connection, bIsOnlyStopReader becomes false, so the finally block skips
                // its reconnect and status logic but still closes the connection.
                if (InternetConnectionCheck() == false)
                {
                    m_objLogFile.LogInformation(strMethodName + "; Internet connection is lost.");
                    LastErrorCode = Reader2.ICloudReader.ErrorCode_Messages.NETWORK_CONNECTION_ERROR;
                    bIsOnlyStopReader = false;
                    return false;
                }



                // Nothing saved to resume from, so a full download starts with the stored
                // parameters. The finally block still runs after that call returns.
                if (m_folderList == null || m_folderList.Count == 0)
                {
                    return StartDownloadingMails(m_downLoadParams);
                }
                // Logs in on a new local stream; on failure, the else branch decides between an
                // auth error and a reconnect.
                if (AuthenticateAndLogin(ref ssl) == true)
                {
                    if (m_bStopProcess == true)
                    {
                        LastErrorCode = Reader2.ICloudReader.ErrorCode_Messages.USER_ABORT;
                        return false;
                    }
                    // Checked again after login, because the division below needs at least one
                    // folder.
                    if (m_folderList == null || m_folderList.Keys.Count == 0)
                    {
                        return false;
                    }
                    // Per-folder step example: with m_LastPercentage 40 and 3 folders, (100-40)/3
                    // = 20, giving 60, 80 and 100. Starting at 0 with 3 folders, the step is 33
                    // and ends at 99 because of integer division.
                    offset = m_LastPercentage;

                    if (m_LastPercentage > 0) FolderListCount = (MAX_PERCENTAGE - m_LastPercentage) / m_folderList.Count;
                    else FolderListCount = MAX_PERCENTAGE / m_folderList.Count;
                    foreach (FolderContainEntry item in m_folderList.Values)
                    {
                        if (m_bStopProcess == true)
                        {
                            // Waits until every worker thread has finished before reporting the
                            // abort.
                            while (m_intThreadCounter > 0)
                                m_ManualResetEvent.WaitOne();
                            LastErrorCode = Reader2.ICloudReader.ErrorCode_Messages.USER_ABORT;
                            break;
                        }

                        // A dropped socket ends the loop with retryConnection set, which makes the
                        // finally block reconnect and also skips server-side deletion.
                        if (m_tcpClient.Connected == false)
                        {
                            m_objLogFile.LogInformation(CLASS_NAME + "; " + strMethodName + "; " + "Process stopped forcefully during processing of Foldername=" + item.DownloadFolderName);
                            retryConnection = true;
                            break;
                        }

                        // The demo cap stops the walk once 100 mails have been counted across all
                        // instances.
                        if (m_IsDemo == true)
                            if (m_DemoMailCount >= 100) { break; }

                        // Folders whose last downloaded UID is the literal text "null" (or "999999",
                        // which GetFolderItems sets on a finished folder) are skipped entirely.
                        if (item.LastDownloadedUID == "null" || item.LastDownloadedUID == "999999")
                            continue;

                        // The connection is checked or restored before each folder, not just once.
                        RETRY_Connection(ref ssl);

                        // The saved LastDownloadedUID is passed in, so the download continues
                        // after the last mail already fetched.
                        DownloadFolderMails(item.DownloadFolderName, ssl, item.foder.m_objFolderID, true, item.LastDownloadedUID, item.foder.m_folderPath);
                        // Progress is saved to m_LastPercentage as well, so a later Resume starts
                        // from this point.
                        offset = offset + FolderListCount;
                        m_LastPercentage = offset;
                        if (m_UpdatePercentage != null)
                            m_UpdatePercentage(offset);
                    }
                    // Server mails are deleted only when the option is on and the loop did not
                    // stop because of a dropped connection.
                    if (m_downLoadParams.IsDeleteTheServerMails)
                    {
                        if (retryConnection == false)
                        {
                            DeleteDownloadedMails(ssl);
                        }
                    }
                }
                else
                {
                    // On an authentication failure, the method returns false and pulses the
                    // stopping event if a pause is pending; no reconnect is tried.
                    if (LastErrorCode == Reader2.ICloudReader.ErrorCode_Messages.AUTH_ERROR)
                    {
                        if (m_bPauseProcess == true)
                        {
                            m_StoppingEvent.Set();
                            m_StoppingEvent.Reset();
                        }
                        return false;
                    }
                    // Any other login failure hands over to checkForConnection. bIsOnlyStopReader
                    // is cleared so the finally block does not try a second reconnect.
                    bIsOnlyStopReader = false;
                    return checkForConnection(ref m_tcpClient, ref ssl, true);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, strMethodName, ex);
                // Any exception is handled as a lost connection, so the finally block tries to
                // reconnect.
                retryConnection = true;
            }
            finally
            {
                strMethodName = null;
                // Even without an exception, a closed socket or a stream that can no longer read
                // or write counts as a lost connection.
                if (m_tcpClient == null || !m_tcpClient.Connected || ssl == null || !ssl.CanRead || !ssl.CanWrite)
                {
                    m_objLogFile.LogInformation("sslGlobalStream or tcpConnectGlobal connection lost!");
                    retryConnection = true;
                }
                // Status is settled only when the run was not an auth error or an earlier success,
                // and did not exit through the connectivity or login-failure paths.
                if (LastErrorCode != Reader2.ICloudReader.ErrorCode_Messages.AUTH_ERROR && LastErrorCode != Reader2.ICloudReader.ErrorCode_Messages.SUCCESS
                    && bIsOnlyStopReader)
                {
                    if (m_bStopProcess == true)
                    {
                        LastErrorCode = Reader2.ICloudReader.ErrorCode_Messages.USER_ABORT;
                    }
                    // This reconnect result becomes the return value only when the try block did
                    // not already return. A value returned earlier, such as false after a stop
                    // request, is fixed before finally runs.
                    if (!m_bStopProcess && retryConnection)
                        bWaitCallbackFinishedState = checkForConnection(ref m_tcpClient, ref ssl, false);
                    else
                    {
                        if (!m_bStopProcess)
                        {
                            if (LastErrorCode == Reader2.ICloudReader.ErrorCode_Messages.WAIT_ERROR)
                            {
                                m_objLogFile.LogInformation(CLASS_NAME + "; " + strMethodName + "; Set LastErrorCode:=Success");
                                LastErrorCode = Reader2.ICloudReader.ErrorCode_Messages.SUCCESS;
                            }
                        }
                        else
                        {
                            m_objLogFile.LogInformation(CLASS_NAME + "; " + strMethodName + "; Stop user has requested.");
                            LastErrorCode = Reader2.ICloudReader.ErrorCode_Messages.USER_ABORT;
                        }
                    }
                }
                // The IMAP logout is always sent and both the stream and the socket are closed,
                // whichever path the method took.
                if (m_tcpClient != null)
                {
                    logout(ssl, 1);
                    if (ssl != null)
                    {
                        ssl.Close();
                        ssl.Dispose();
                        ssl = null;
                    }
                    closeTCPConnection();
                }
                // Releases anything waiting on m_StoppingEvent during a pause, then resets it so
                // later waits block again.
                if (m_bPauseProcess == true)
                {
                    m_StoppingEvent.Set();
                    m_StoppingEvent.Reset();
                }
                // A status still at WAIT_ERROR means no failure was recorded, so it becomes
                // SUCCESS.
                if (LastErrorCode == Reader2.ICloudReader.ErrorCode_Messages.WAIT_ERROR)
                {
                    m_objLogFile.LogInformation(CLASS_NAME + "; " + strMethodName + "; Set LastErrorCode:=Success");
                    LastErrorCode = Reader2.ICloudReader.ErrorCode_Messages.SUCCESS;
                }
            }
            m_objLogFile.LogInformation(CLASS_NAME + "; " + strMethodName + "; " + "Operation completed");
            // True unless a return in the try block or the reconnect in finally gave false.
            return bWaitCallbackFinishedState;
        }

        /// <summary>
        /// This will log off the mail from server
        /// </summary>
        public void LOGOUT()
        {
            // Ends the session on sslGlobalStream. Any final status other than SUCCESS becomes
            // USER_ABORT before the connection is closed.
            try
            {
                // Clears any pause, so later code does not treat the reader as paused.
                if (m_bPauseProcess)
                {
                    m_bPauseProcess = false;
                }
                // SUCCESS is kept as it is; every other status is recorded as USER_ABORT.
                if (m_IsDemo && m_DemoMailCount >= 100 && LastErrorCode == Reader2.ICloudReader.ErrorCode_Messages.SUCCESS) LastErrorCode = Reader2.ICloudReader.ErrorCode_Messages.SUCCESS;
                else if (LastErrorCode != Reader2.ICloudReader.ErrorCode_Messages.SUCCESS) LastErrorCode = Reader2.ICloudReader.ErrorCode_Messages.USER_ABORT;
                logout(sslGlobalStream, 1);
                if (sslGlobalStream != null)
                {
                    sslGlobalStream.Close();
                    sslGlobalStream.Dispose();
                    sslGlobalStream = null;
                }
                closeTCPConnection();
            }
            catch (Exception)
            {
                m_objLogFile.LogInformation(CLASS_NAME + "; LOGOUT; Logout exception occurs");
            }
            finally
            {
                try
                {
                    // Saved state is dropped only after a successful run, so an aborted session
                    // keeps its folder list and skipped mails for a later Resume.
                    if (LastErrorCode == Reader2.ICloudReader.ErrorCode_Messages.SUCCESS)
                    {
                        // The shared demo counter is reset only once it has reached the 100-mail
                        // cap.
                        if (m_IsDemo)
                            if (m_DemoMailCount >= 100)
                                m_DemoMailCount = 0;
                        m_folderList.Clear();
                        m_folderList = null;
                        m_UidList = null;
                        m_InvalidMailList.Clear();
                        m_InvalidMailList = null;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        #endregion


        #region logout with TCP/IP

        /// <summary>
        /// Sends the IMAP LOGOUT command, tagged "C", and retries by recursion while the response
        /// fails and the counter is at most 3. Starting from 1, failures at 1, 2, 3 and 4 give at
        /// most four attempts.
        /// </summary>
        private void logout(System.Net.Security.SslStream sslStream, int attemptToLogoutCnt)
        {
            string strMethodName = "Mainboxreader:logout:String,String,String,Uri";
            ReceiveResponseParams objRecRespParams = null;
            try
            {
                objRecRespParams = new ReceiveResponseParams();
                objRecRespParams.command = "C LOGOUT\r\n";
                objRecRespParams.ssl = sslStream;
                objRecRespParams.bAppendDataTofile = false;
                // Only the response status is used; the response is not written to a file because
                // bAppendDataTofile is false.
                receiveResponse(objRecRespParams);
                if (!objRecRespParams.result)
                {
                    if (attemptToLogoutCnt <= 3)
                    {
                        logout(sslStream, attemptToLogoutCnt += 1);
                    }
                }

            }
            catch (Exception ex)
            {
                // A thrown exception ends the retries; it is logged and not passed on to the
                // caller.
                m_objLogFile.LogError(CLASS_NAME, strMethodName, ex);
            }
            strMethodName = null;
        }
        #endregion
    }
}
