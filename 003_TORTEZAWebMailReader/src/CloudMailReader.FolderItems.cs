/*
 * Lists a mail account's IMAP folders and turns a folder's mail into Mail objects that are raised
 * through eventMailFound. GetAllFolders sends a LIST command over an SslStream and parses the
 * reply into sorted folder names. GetFolderItems and GetMailList walk the shared m_folderList,
 * whose per-folder MailList maps unique mail IDs to saved EML files, and hand each entry to
 * ProcessStoredMail. In Supporting_File scans, GetFolderItems instead opens its own connection and
 * downloads the folder through DownloadSelectedFolderMails. LastErrorCode carries the outcome
 * between these steps, and each public method pulses m_StoppingEvent on the way out when
 * m_bPauseProcess is set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Sockets;
using System.Net.Security;
using System.Threading;
using System.Security.Cryptography.X509Certificates;

using Chilkat;

using TORTEZA.Logger;
using TORTEZA.MessagingHelper;
using TORTEZA.Reader;
using TORTEZA.Reader.Reader2;
using TORTEZA.Reader.Reader2.ICloudReader;
using TORTEZA.MailExaminerCommon;
using TORTEZA.SysMessagingItems;

namespace TORTEZA.WebMailReader
{
    internal partial class CloudMailReader : ICloudReaderExtended
    {
        #region Event Handlers...

        public event CalendarFound eventCalendarFound;

        public event ContactFound eventContactFound;

        #endregion

        #region utility methods

        /// <summary>
        /// Sends the LIST "" "*" command, which asks for every mailbox, and fills mailBoxList with
        /// the cleaned names. At the end the list is replaced by a sorted copy, which the ref
        /// parameter hands back to the caller. If an exception is thrown outside the per-entry
        /// loop, it is logged and the list keeps whatever was added before it.
        /// </summary>
        private void GetAllFolders(SslStream ssl, ref List<string> mailBoxList)
        {
            string logHeader = "GetAllFolders - ";
            string[] folderNames = null;
            string resp;
            string MailBox;
            string strquote;

            ReceiveResponseParams rrparams = null;

            try
            {
                m_objLogFile.LogInformation(CLASS_NAME + "GetAllFolders - Entering");

                if (m_bStopProcess)
                    return;

                rrparams = new ReceiveResponseParams();
                // C is the command tag. The reply comes back as one string, which the steps below
                // clean before parsing.
                rrparams.command = "C LIST \"\" \"*\"\r\n";
                rrparams.ssl = ssl;
                rrparams.bAppendDataTofile = false;

                resp = receiveResponse(rrparams);

                // These steps strip the fixed marker string and trailing Content-Type fragments
                // that can be mixed into the reply, so only LIST lines reach the regular
                // expression. Order matters, because each EndsWith check sees the text left by the
                // earlier removals.
                if (resp.Contains("--b0ba991dffc158044f96bcc46257e1b4\r\n"))
                    resp = resp.Replace("--b0ba991dffc158044f96bcc46257e1b4\r\n", "").Trim();

                if (resp.EndsWith("--b0ba991dffc158044f96bcc46257e1b4"))
                    resp = resp.Replace("--b0ba991dffc158044f96bcc46257e1b4", "").Trim();

                if (resp.EndsWith("--b0ba991dffc158044f96bcc46257e1b4--"))
                    resp = resp.Replace("--b0ba991dffc158044f96bcc46257e1b4--", "").Trim();

                // Text from the last occurrence of the literal {43} onward is cut off; the LIST
                // lines before it are kept.
                if (resp.Contains("{43}"))
                {
                    resp = resp.Substring(0, resp.LastIndexOf("{43}"));
                }

                if (resp.Contains("--b0ba991dffc158044f96bcc46257e1b4--"))
                {
                    resp = resp.Substring(0, resp.LastIndexOf("--b0ba991dffc158044f96bcc46257e1b4--"));
                }

                if (resp.EndsWith("Content-Type: application/")) resp = resp.Replace("Content-Type: application/", "").Trim();
                if (resp.EndsWith("Content-Type: multipart/mixed;")) resp = resp.Replace("Content-Type: multipart/mixed;", "").Trim();
                if (resp.EndsWith("Content-Type: message/")) resp = resp.Replace("Content-Type: message/", "").Trim();

                resp = resp.Trim();
                // Each untagged line of the form * LIST (flags) "delim" name is rewritten as
                // (flags) "delim" "name", with the name quoted whether or not the server quoted
                // it. Lines that do not match, such as the tagged completion line starting with C,
                // are dropped. Example: * LIST (\HasNoChildren) "/" Sent becomes (\HasNoChildren)
                // "/" "Sent".
                resp = string.Join("\r\n", System.Text.RegularExpressions.Regex.Matches(resp, "^\\* LIST (\\([^)]*\\) \"[^\"]*\") \"?([^\"\r\n]*?)\"?\r?$", System.Text.RegularExpressions.RegexOptions.Multiline).Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups[1].Value + " \"" + m.Groups[2].Value + "\""));

                // Splitting on CRLF gives one entry per rewritten LIST line.
                folderNames = System.Text.RegularExpressions.Regex.Split(resp, "\r\n");

                // A failure on one entry is logged by the inner catch, and the loop moves on to
                // the next entry. A stop request ends the loop with OPERATION_CANCELLED and keeps
                // the names added so far.
                foreach (string s in folderNames)
                {
                    try
                    {
                        if (m_bStopProcess)
                        {
                            LastErrorCode = ErrorCode_Messages.OPERATION_CANCELLED;
                            break;
                        }

                        MailBox = null;

                        // Entries with the quote-space-quote separator between delimiter and name
                        // take this path. Tracing (\HasNoChildren) "/" "Sent": the substring from
                        // the separator is " "Sent", removing the separator leaves Sent", and
                        // dropping the final quote gives Sent.
                        if (s.Contains("\" \""))
                        {
                            MailBox = s.Substring(s.IndexOf("\" \""));
                            MailBox = MailBox.Replace("\" \"", "").Trim();
                            MailBox = MailBox.TrimEnd("*".ToCharArray());
                            MailBox = MailBox.Trim();
                            MailBox = MailBox.TrimStart("\"".ToCharArray());

                            if (MailBox.EndsWith("\r"))
                                MailBox = MailBox.Remove(MailBox.LastIndexOf("\r"), 1).Trim();

                            if (MailBox.Contains("\\NoInferiors"))
                                MailBox = MailBox.Replace("\\NoInferiors", "").Trim();

                            if (MailBox.Contains("{0}"))
                                MailBox = MailBox.Replace("{0}", "").Trim();

                            // Only the last quote is removed, so any quotes inside the name stay.
                            if (MailBox.EndsWith("\""))
                            {
                                int lastIndex = MailBox.LastIndexOf("\"");
                                MailBox = MailBox.Substring(0, lastIndex);
                            }

                            // When not downloading all mail, an entry is skipped if its text
                            // before the separator equals the literal (\HasNoChildren.
                            if (!m_downLoadParams.IsDownloadAll_MAIL)
                            {
                                strquote = null;
                                strquote = s.Substring(0, s.IndexOf("\" \""));

                                if ("(\\HasNoChildren" == strquote)
                                {
                                    continue;
                                }
                            }
                            // On this path, empty names are never added.
                            if (!String.IsNullOrEmpty(MailBox))
                                mailBoxList.Add(MailBox);
                        }
                        else
                        {
                            // Entries without the separator are cleaned by a separate sequence.
                            // The bare INBOX. and } entries are skipped, and the text is cut at
                            // the first quote-space. Every backslash is removed when the text ends
                            // in one. Finally, {0} and \NoInferiors are removed and surrounding
                            // quotes and backslashes are trimmed.
                            MailBox = s;
                            if (MailBox.Equals("INBOX.") || MailBox.Equals("}"))
                            {
                                continue;
                            }

                            MailBox = MailBox.TrimEnd("*".ToCharArray());

                            string[] sSpaceSeperators = System.Text.RegularExpressions.Regex.Split(MailBox, "\" ");
                            MailBox = sSpaceSeperators[0];

                            if (MailBox.EndsWith("\\"))
                                MailBox = MailBox.Replace("\\", "");

                            MailBox = MailBox.Replace("{0}", "");
                            MailBox = MailBox.Trim();

                            if (MailBox.EndsWith("INBOX."))
                                MailBox = MailBox.TrimEnd("*".ToCharArray());

                            if (MailBox.Contains("\\NoInferiors"))
                            {
                                MailBox = MailBox.Replace("\\NoInferiors", "");
                            }

                            MailBox = MailBox.Trim("\"".ToCharArray());
                            MailBox = MailBox.Trim("\\".ToCharArray());
                            MailBox = MailBox.Trim("\"".ToCharArray());
                            MailBox = MailBox.Trim();

                            mailBoxList.Add(MailBox);
                        }
                    }
                    catch (Exception exp)
                    {
                        m_objLogFile.LogError(this.CLASS_NAME, logHeader + "Error occurred while loading folder name.", exp);
                    }
                }

                // The list is rebuilt in ascending order with the default string comparer; any
                // duplicate names the server returned stay in it.
                mailBoxList = (from item in mailBoxList
                               orderby item
                               select item).ToList<string>();
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, logHeader, ex);
            }

            folderNames = null;
            resp = null;
            rrparams = null;
            m_objLogFile.LogInformation(CLASS_NAME + "GetAllFolders - Exiting");
        }
        #endregion

        #region IReader methods

        /// <summary>
        /// Returns the number of mails raised through eventMailFound for the folder;
        /// processFolderItems does the work.
        /// </summary>
        public uint GetFolderItems(GetParams p_objGetParams, FolderID p_objFolderIds)
        {
            return processFolderItems(p_objGetParams, p_objFolderIds);
        }

        /// <summary>
        /// Chooses its mode from the scan type of a freshly created m_downLoadParams. In
        /// Supporting_File mode it downloads the folder from the server and returns 0, since that
        /// path counts nothing here. Otherwise it replays every mail already recorded in the
        /// folder's MailList. Afterwards it raises eventFolderCompleted only when LastErrorCode is
        /// MAIL_INTEGRITY_OK.
        /// </summary>
        private uint processFolderItems(GetParams p_objGetParams, FolderID p_objFolderIds)
        {
            uint totalMailsDownloaded = 0;
            Mail objMail = null;
            MailID objMailid = null;
            ClsFolderCompletion folderCompletion = null;

            try
            {
                folderCompletion = new ClsFolderCompletion();
                // A new DownloadParams replaces the old one on every call; GetAllFolders reads
                // IsDownloadAll_MAIL from it, and DownloadSelectedFolderMails copies filter and
                // throttle values into it.
                m_downLoadParams = new DownloadParams();

                if (m_downLoadParams.m_objScanType.Equals(ScanType.Supporting_File))
                {
                    DownloadSelectedFolderMails(p_objFolderIds, p_objGetParams);
                }
                else
                {
                    if (m_bStopProcess)
                    {
                        LastErrorCode = ErrorCode_Messages.OPERATION_CANCELLED;
                        return totalMailsDownloaded;
                    }

                    // An unknown folder ID, or a folder whose MailList is null, returns 0 before
                    // the completion code below runs, so no completion event is raised.
                    if (m_folderList.ContainsKey(p_objFolderIds.m_strFolderID.ToString()))
                    {
                        if (m_folderList[p_objFolderIds.m_strFolderID.ToString()].MailList == null)
                            return 0;

                        foreach (string strMailID in m_folderList[p_objFolderIds.m_strFolderID.ToString()].MailList.Keys)
                        {
                            if (m_bStopProcess)
                            {
                                break;
                            }

                            objMailid = null;

                            objMailid = MailID.GetMailIDObject(strMailID);

                            objMail = ProcessStoredMail(p_objGetParams, objMailid);

                            // A mail is counted only when a handler is attached, so with no
                            // subscriber the result is 0 even though mails were processed.
                            if (objMail != null && eventMailFound != null)
                            {
                                eventMailFound(objMail);
                                totalMailsDownloaded++;
                            }
                        }
                    }
                }
            }

            catch (System.Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "GetMail - ", ex);
            }

            finally
            {
                // Calling Set and then Reset at once pulses the ManualResetEvent. Threads already
                // waiting on it can continue, and later waits block until the next pulse.
                if (m_bPauseProcess)
                {
                    if (m_StoppingEvent == null)
                        m_StoppingEvent = new ManualResetEvent(false);
                    m_StoppingEvent.Set();
                    m_StoppingEvent.Reset();
                }
            }

            objMail = null;
            objMailid = null;

            folderCompletion.m_objFolderID = p_objFolderIds;
            folderCompletion.m_uiFolderItemsCnt = totalMailsDownloaded;

            // After a successful Supporting_File download, the stored MailList is cleared unless
            // server mails are being deleted. LastDownloadedUID is then set to 999999, the value
            // DownloadSelectedFolderMails checks to skip a folder that is already finished.
            if (m_downLoadParams.m_objScanType.Equals(ScanType.Supporting_File))
            {
                if (LastErrorCode == ErrorCode_Messages.MAIL_INTEGRITY_OK)
                {
                    if (eventFolderCompleted != null)
                        eventFolderCompleted(folderCompletion);

                    if (!m_downLoadParams.IsDeleteTheServerMails)
                        if (m_folderList[p_objFolderIds.m_strFolderID.ToString()].MailList != null)
                            m_folderList[p_objFolderIds.m_strFolderID.ToString()].MailList.Clear();

                    m_folderList[p_objFolderIds.m_strFolderID.ToString()].LastDownloadedUID = "999999";
                }
            }
            else
            {
                if (LastErrorCode == ErrorCode_Messages.MAIL_INTEGRITY_OK)
                {
                    if (eventFolderCompleted != null)
                        eventFolderCompleted(folderCompletion);
                }
            }
            return totalMailsDownloaded;
        }

        /// <summary>
        /// Connects, logs in and downloads the mails of one folder through DownloadFolderMails,
        /// resuming after the stored LastDownloadedUID when there is one. The outcome is left in
        /// LastErrorCode for processFolderItems. The finally block runs after every return and can
        /// replace the code set before it.
        /// </summary>
        private bool DownloadSelectedFolderMails(FolderID p_objFolderID, GetParams p_objGetParams)
        {
            System.Net.Security.SslStream ssl = null;
            FolderContainEntry fce = null;
            String folderName = string.Empty;
            String strLastDownloadedUID = string.Empty;
            String strParentFolderName = string.Empty;

            CloudGetParams objGetParams = null;

            bool isTCPException = false;
            bool authenticated = false;
            bool bResumeFromUID = false;

            try
            {
                m_objLogFile.LogInformation("DownloadSelectedFolderMails - Entering");

                // Reset to NONE so that a code left over from an earlier folder does not count as
                // this folder's result.
                LastErrorCode = ErrorCode_Messages.NONE;

                if (m_bStopProcess)
                {
                    m_objLogFile.LogInformation("DownloadSelectedFolderMails - Stopped by the User");
                    LastErrorCode = ErrorCode_Messages.OPERATION_CANCELLED;
                    return false;
                }

                if (!InternetConnectionCheck())
                {
                    m_objLogFile.LogInformation("DownloadSelectedFolderMails - No Internet Connection Error");
                    LastErrorCode = ErrorCode_Messages.INTERNET_ERROR;
                    isTCPException = true;
                    return false;
                }

                // The explicit cast throws for any other GetParams type, and the catch below logs
                // that. A null argument passes through, and m_downLoadParams keeps the values it
                // already has.
                objGetParams = (CloudGetParams)p_objGetParams;

                if (objGetParams != null)
                {
                    m_downLoadParams.FromFilterDate = objGetParams.FromFilterDate;
                    m_downLoadParams.ToFilterDate = objGetParams.ToFilterDate;
                    m_downLoadParams.IsUseTimeSloatThrottleList = objGetParams.IsUseTimeSloatThrottleList;
                    m_downLoadParams.ThrottleValueList = objGetParams.ThrottleValueList;
                    m_downLoadParams.DownloadOnlyHeaders = objGetParams.DownloadOnlyHeaders;
                    m_downLoadParams.IsDeleteTheServerMails = objGetParams.IsDeleteTheServerMails;

                    // Throttling is recalculated only after the throttle list and time-slot flag
                    // have been copied, so it uses this run's values.
                    CalcualteThrottling();
                }

                CreateTcpClient(1);

                // The socket receive timeout is 60000 ms when isUse_Max_Value is set and
                // RECEIVE_TIMEOUT otherwise; the SslStream read timeout is 120000 ms.
                if (isUse_Max_Value)
                    m_tcpClient.ReceiveTimeout = 60000;
                else
                    m_tcpClient.ReceiveTimeout = RECEIVE_TIMEOUT;

                ssl = new SslStream(m_tcpClient.GetStream());

                ssl.ReadTimeout = 120000;

                // On a successful login the stream is also stored in sslGlobalStream. On failure
                // nothing is downloaded, and the finally block treats the run as a connection
                // failure.
                if (AuthenticateAndLogin(ref ssl))
                {
                    authenticated = true;
                    sslGlobalStream = ssl;
                }

                if (authenticated)
                {
                    // The folder ID must already be a key of m_folderList; otherwise the indexer
                    // throws and the catch logs the exception.
                    fce = m_folderList[p_objFolderID.m_strFolderID.ToString()];
                    folderName = fce.DownloadFolderName;
                    strLastDownloadedUID = fce.LastDownloadedUID;
                    strParentFolderName = fce.foder.m_folderPath;

                    // A stored UID means the download resumes from it. The value 999999, written
                    // by processFolderItems once a folder has finished, makes the method return at
                    // once with MAIL_INTEGRITY_OK.
                    if (String.IsNullOrEmpty(strLastDownloadedUID))
                        bResumeFromUID = false;
                    else
                        bResumeFromUID = true;

                    if (bResumeFromUID && strLastDownloadedUID == "999999")
                    {
                        LastErrorCode = ErrorCode_Messages.MAIL_INTEGRITY_OK;
                        return true;
                    }

                    if (m_bStopProcess)
                    {
                        m_objLogFile.LogInformation("DownloadSelectedFolderMails - Stopped by the User");
                        LastErrorCode = ErrorCode_Messages.OPERATION_CANCELLED;
                        return false;
                    }

                    DownloadFolderMails(folderName, ssl, p_objFolderID, bResumeFromUID, strLastDownloadedUID, strParentFolderName);
                }
            }

            catch (Exception Ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "DownloadSelectedFolderMails :", Ex);
            }
            finally
            {
                m_objLogFile.LogInformation("DownloadSelectedFolderMails - Entered into finalize");
                if (m_tcpClient != null)
                {
                    // If the client is no longer connected, not logged in, or the stream cannot
                    // both read and write, the run is treated as a connection failure; so is a
                    // null ssl, left when the connection failed before the stream was built.
                    if (!(m_tcpClient.Connected && authenticated != false && ssl != null && ssl.CanRead && ssl.CanWrite))
                    {
                        m_objLogFile.LogInformation("Connecte=" + m_tcpClient.Connected.ToString() + "-Authed=" + authenticated.ToString() + "-Read=" + (ssl != null && ssl.CanRead).ToString() + "-Write=" + (ssl != null && ssl.CanWrite).ToString());
                        m_objLogFile.LogInformation("DownloadSelectedFolderMails - Inside finalize, couldn't able to connect with server");
                        isTCPException = true;
                    }
                }
                // Bad credentials and connection errors keep their codes, as does any run while
                // m_bInternetConnection is false. Otherwise, a connection failure goes to
                // checkForConnection and a stop request becomes OPERATION_CANCELLED. Any other
                // ending, including one whose exception the catch above logged, becomes
                // MAIL_INTEGRITY_OK, which lets processFolderItems report the folder completed.
                if (LastErrorCode != ErrorCode_Messages.INVALID_USER_NAME_PASSWORD && LastErrorCode != ErrorCode_Messages.CONNECTION_ERROR && m_bInternetConnection)
                {
                    if (isTCPException)
                        checkForConnection(ref m_tcpClient, ref ssl, false);
                    else if (!m_bStopProcess)
                    {
                        m_objLogFile.LogInformation("DownloadSelectedFolderMails - ERROR_SCAN_PROBELM");
                        LastErrorCode = ErrorCode_Messages.MAIL_INTEGRITY_OK;
                    }
                    else
                    {
                        m_objLogFile.LogInformation("DownloadSelectedFolderMails - Stopped by the User");
                        LastErrorCode = ErrorCode_Messages.OPERATION_CANCELLED;
                    }
                }

                if (m_bPauseProcess)
                {
                    if (m_StoppingEvent == null)
                        m_StoppingEvent = new ManualResetEvent(false);
                    m_StoppingEvent.Set();
                    m_StoppingEvent.Reset();
                }
            }
            // processFolderItems ignores this return value and reads LastErrorCode for the
            // outcome.
            return true;
        }

        /// <summary>
        /// Builds one Mail from its saved EML file. Returns null when the mail is unknown, has no
        /// file name, or a stop was requested.
        /// </summary>
        public Mail GetMail(GetParams p_objGetParams, MailID p_objMailId)
        {
            return ProcessStoredMail(p_objGetParams, p_objMailId);
        }

        /// <summary>
        /// Looks the mail up in m_folderList by folder ID and the MailID's unique ID. It reads the
        /// stored EML file name, download-complete flag and server UID, then passes them with the
        /// folder path to ProcessMail. Any exception is logged and null is returned.
        /// </summary>
        private Mail ProcessStoredMail(GetParams p_objGetParams, MailID p_objMailId)
        {
            Mail objMail = null;
            string strMailID = null;
            string strEmlFileName = null;
            MailManipulator objMailManipulator = null;
            AttachFilterOptions objAttachFilter = null;
            bool bIsProperlyDownloaded = false;
            String strUID = null;

            try
            {
                if (m_bStopProcess) return null;

                // A null GetParams means no attachment filter is passed on.
                if (p_objGetParams != null)
                    objAttachFilter = p_objGetParams.AttachFilter;

                strMailID = p_objMailId.GetUniqueID();

                if (m_folderList.ContainsKey(p_objMailId.m_objFolderID.m_strFolderID.ToString()))
                {
                    if (m_folderList[p_objMailId.m_objFolderID.m_strFolderID.ToString()].MailList.ContainsKey(strMailID))
                    {
                        strEmlFileName = m_folderList[p_objMailId.m_objFolderID.m_strFolderID.ToString()].MailList[strMailID].EmlFileName;
                        bIsProperlyDownloaded = m_folderList[p_objMailId.m_objFolderID.m_strFolderID.ToString()].MailList[strMailID].IsproperDownloaded;
                        strUID = m_folderList[p_objMailId.m_objFolderID.m_strFolderID.ToString()].MailList[strMailID].Mail_Uid;
                        if (String.IsNullOrEmpty(strEmlFileName)) return null;

                        //create a new mail manipulator
                        objMailManipulator = new MailManipulator();

                        // Attachments found while the mail is parsed are routed to
                        // m_objMailManipulator_eGetAttachment.
                        objMailManipulator.eGetAttachment += new AttachmentFound1(m_objMailManipulator_eGetAttachment);

                        objMailManipulator.m_objMail = new Mail();
                        objMailManipulator.m_objMail.m_objMailID = p_objMailId;
                        objMailManipulator.m_objMail.m_objIPMClassType = IPMClassType.IPM_NOTE;

                        // The read state comes from the text after the last underscore of
                        // m_strMailID. A suffix of 12 marks the mail read and any other suffix
                        // marks it unread: 1045_12 gives UnRead false, while 1045_3 gives UnRead
                        // true. Without an underscore, UnRead keeps the value the new Mail was
                        // created with.
                        int flagSymbol = -1;
                        if (p_objMailId.m_strMailID.Contains("_"))
                            flagSymbol = p_objMailId.m_strMailID.LastIndexOf("_");

                        if (!(flagSymbol == -1))
                        {
                            string strFlag = p_objMailId.m_strMailID.Substring(flagSymbol + 1).Trim();

                            if (strFlag.Equals("12"))
                            {
                                objMailManipulator.m_objMail.UnRead = false;
                            }
                            else
                            {
                                objMailManipulator.m_objMail.UnRead = true;
                            }
                            strFlag = null;
                        }

                        bool isProcessed = false;

                        objMail = ProcessMail(strEmlFileName, m_folderList[p_objMailId.m_objFolderID.m_strFolderID.ToString()].foder.m_folderPath, p_objMailId, false, objAttachFilter, false, objMailManipulator, out isProcessed, bIsProperlyDownloaded, strUID);
                    }
                }
            }

            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "GetMail - ", ex);
            }

            finally
            {
                if (m_bPauseProcess)
                {
                    if (m_StoppingEvent == null)
                        m_StoppingEvent = new ManualResetEvent(false);
                    m_StoppingEvent.Set();
                    m_StoppingEvent.Reset();
                }
            }

            strMailID = null;
            strEmlFileName = null;
            objMailManipulator = null;
            objAttachFilter = null;

            return objMail;
        }

        /// <summary>
        /// Passes the given IDs in order to ProcessStoredMail and returns how many mails were
        /// raised through eventMailFound. Null results are not counted, and neither is any mail
        /// when no handler is attached. A stop request ends the loop early. The pause pulse below
        /// runs once after the loop, in addition to the pulse each ProcessStoredMail call already
        /// gives.
        /// </summary>
        public uint GetMailList(GetParams p_objGetParams, MailID[] p_objMailId)
        {
            uint totalMailsDownloaded = 0;
            Mail objMail = null;

            foreach (MailID objMailid in p_objMailId)
            {
                if (m_bStopProcess)
                {
                    break;
                }
                objMail = ProcessStoredMail(p_objGetParams, objMailid);

                if (eventMailFound != null && objMail != null)
                {
                    totalMailsDownloaded++;
                    eventMailFound(objMail);
                }
            }

            if (m_bPauseProcess)
            {
                if (m_StoppingEvent == null)
                    m_StoppingEvent = new ManualResetEvent(false);
                m_StoppingEvent.Set();
                m_StoppingEvent.Reset();
            }

            return totalMailsDownloaded;
        }

        #endregion
    }
}
