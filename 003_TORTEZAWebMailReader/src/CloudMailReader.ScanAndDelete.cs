/*
 * Downloads mail from an IMAP server over a TLS stream and can then remove the downloaded messages
 * from the server. StartDownloadingMails opens m_tcpClient, wraps it in an SslStream, logs in, and
 * lists and filters the folders. On a full scan it downloads every entry of m_folderList, reports
 * progress and, if asked, runs DeleteDownloadedMails on the same stream. DeleteDownloadedMails
 * selects each folder and collects the strings that deleteTheMailAfterDownloadComplete returns,
 * then DeleteMailsFromTrash uses them as UIDs to flag and expunge in the trash folder.
 * m_tcpClient, m_folderList, LastErrorCode and the stop and pause flags are shared by all of these
 * steps, and checkForConnection turns a dropped connection into a Resume() call or an error code.
 */
using Chilkat;
using TORTEZA.MailExaminerCommon;
using TORTEZA.Reader.Reader2.ICloudReader;
using TORTEZA.SysMessagingItems;
using MessagingHelper;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Logger;
using System.Net.Mail;
using System.Data;

namespace TORTEZA.WebMailReader
{
    partial class CloudMailReader : ICloudReaderExtended
    {
        #region Methods

        #region Interface Methods

        /// <summary>
        /// Starts the downloading of IMAP messages from internet as per the filter criteria.
        /// </summary>
        /// <param name="p_oDownloadParams">To set Filter values for download of Mail.</param>
        /// <returns>Result of Scan True or False</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool StartDownloadingMails(DownloadParams p_oDownloadParams)
        {

            // Prefix put in front of every log line this method writes.
            const string METHOD_NAME = " StartDownloadingMails() : ";
            SslStream ssl = null;
            List<string> folderCollection = null;
            FolderID rootFolderId = null;
            // How much the progress value grows after each folder is downloaded; set once the
            // folder count is known.
            int EachTimePercentageAddingValue = 0;
            int currentPercentage = 0;
            bool bResult = true;
            // isconnectionFailure is set when the socket drops during the folder loop or an
            // exception escapes, and it makes the finally block call checkForConnection.
            // isExceptionOccured starts true and is cleared only on the failed-login path, which
            // has already returned checkForConnection's result, so finally does not repeat that
            // call.
            bool isconnectionFailure = false;
            bool isExceptionOccured = true;
            try
            {
                m_objLogFile.LogInformation(CLASS_NAME + METHOD_NAME + "Starting.");
                // Kept in a field so that the folder filter below, and the other methods of this
                // class, read the same filter settings.
                m_downLoadParams = p_oDownloadParams;
                // The finally block still runs after this return, but false stays the return value
                // whatever finally does to LastErrorCode.
                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.SCAN_STOPPED;
                    return false;
                }

                //Create Network Connection
                CreateTcpClient(1);
                // CreateTcpClient leaves m_tcpClient null when it cannot connect; that is the only
                // failure check before the stream is opened.
                if (m_tcpClient == null)
                {
                    LastErrorCode = ErrorCode_Messages.TCP_CONNECTION_FAILED;
                    return false;
                }

                // The socket receive timeout is 60 seconds in max-value mode, otherwise
                // RECEIVE_TIMEOUT; the SslStream read timeout below is set separately.
                if (isUse_Max_Value)
                    m_tcpClient.ReceiveTimeout = 60000;
                else
                    m_tcpClient.ReceiveTimeout = RECEIVE_TIMEOUT;

                // ServicePointManager.SecurityProtocol is a process-wide setting, so this also
                // affects other connections in the process that use it.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                // With leaveInnerStreamOpen set to false, closing or disposing ssl also closes the
                // TcpClient's network stream.
                ssl = new SslStream(m_tcpClient.GetStream(), false);
                ssl.ReadTimeout = 120000;

                //Authenticate and Login to the server
                if (AuthenticateAndLogin(ref ssl))
                {
                    // A stop that arrives during login ends the scan here; finally still logs out
                    // and closes the connection.
                    if (m_bStopProcess)
                    {
                        LastErrorCode = ErrorCode_Messages.SCAN_STOPPED;
                        return false;
                    }


                    //Send the current Mailbox to UI.
                    if (m_objMailbox != null && MailboxDownloading != null)
                        MailboxDownloading(m_objMailbox);

                    // Get Folder List
                    folderCollection = new List<string>();
                    // The names come back in the server's form; FromModifiedUTF7String below
                    // decodes IMAP modified UTF-7 only for the filter check, and the raw name is
                    // what generateFolderObject receives.
                    GetAllFolders(ssl, ref folderCollection);

                    // Loop each folder to get detail of each folder.
                    foreach (string folderCollectionItem in folderCollection)
                    {
                        if (m_bStopProcess)
                        {
                            LastErrorCode = ErrorCode_Messages.SCAN_STOPPED;
                            break;
                        }

                        // With the include filter on, a folder passes only if IncludeFoldrList
                        // holds its decoded name in upper case. A name that decodes to empty skips
                        // the filter and is then handled by the empty check below.
                        if(m_downLoadParams.IsIncludeFolders)
                        {
                            string folder = FromModifiedUTF7String(folderCollectionItem);
                            if(!string.IsNullOrEmpty(folder))
                            {
                                if (m_downLoadParams.IncludeFoldrList.Contains(folder.ToUpper()) == false)
                                    continue;
                            }
                        }

                        if (string.IsNullOrEmpty(folderCollectionItem))
                            continue;

                        // The returned FolderID is overwritten on each pass and is not read after
                        // the loop; the next step works on m_folderList.
                        rootFolderId = null;
                        rootFolderId = generateFolderObject(folderCollectionItem, ref ssl);
                    }


                    // Finding no folders counts as success; finally still logs out and closes the
                    // connection.
                    if (m_folderList == null || m_folderList.Keys.Count == 0)
                        return true;

                    // Integer division, so some of the total can be lost: if MAX_PERCENTAGE were
                    // 100 and there were 3 folders, each step would be 33 and the last reported
                    // value 99. The zero-count check above keeps this from dividing by zero.
                    EachTimePercentageAddingValue = MAX_PERCENTAGE / m_folderList.Count;

                    // Only a FULL scan downloads anything; for other scan types the method builds
                    // the folder list and goes straight to cleanup.
                    if (m_downLoadParams.m_objScanType.Equals(ScanType.FULL))
                    {
                        foreach (FolderContainEntry containValue in m_folderList.Values)
                        {
                            try
                            {
                                if (m_bStopProcess)
                                {
                                    LastErrorCode = ErrorCode_Messages.SCAN_STOPPED;
                                    break;
                                }

                                // These codes are set elsewhere, for example by
                                // checkForConnection, and end the loop at once without touching
                                // isconnectionFailure.
                                if (LastErrorCode == ErrorCode_Messages.NO_INTERNET_CONNECTION || 
                                    LastErrorCode == ErrorCode_Messages.SCAN_RESUME_NEEDED)
                                    break;
                                if (!m_bInternetConnection)
                                    break;
                                // RETRY_Connection takes ssl by ref, so it may replace the stream,
                                // and the download and delete calls that follow use the new one.
                                RETRY_Connection(ref ssl);
                                // A socket that is still down after the retry marks a connection
                                // failure, and that also stops the server deletion below from
                                // running.
                                if (!m_tcpClient.Connected)
                                {
                                    m_objLogFile.LogInformation(CLASS_NAME + METHOD_NAME +
                                        " : TCP Client not connected while working with folder : " + containValue.DownloadFolderName);
                                    isconnectionFailure = true;
                                    break;
                                }

                                // In demo mode the scan stops before the next folder once 100
                                // mails have been counted.
                                if (m_IsDemo)
                                    if (m_DemoMailCount >= 100)
                                        break;

                                // The final false and empty string are passed as they are; the
                                // folder's ID and path come from the FolderContainEntry built
                                // during the folder scan.
                                DownloadFolderMails(containValue.DownloadFolderName, ssl, containValue.foder.m_objFolderID, false, "", containValue.foder.m_folderPath);


                                // Progress moves only after a folder's download returns normally;
                                // an exception skips the increment for that folder.
                                currentPercentage += EachTimePercentageAddingValue;
                                m_LastPercentage = currentPercentage;
                                if (scanPercentage != null)
                                    scanPercentage(currentPercentage);
                            }
                            catch (Exception e)
                            {
                                // Logging and carrying on lets one bad folder fail without ending
                                // the scan of the others.
                                m_objLogFile.LogError(CLASS_NAME, METHOD_NAME, e.Message);
                            }
                        }

                        // Deletion reuses the stream from the download loop, so no second login is
                        // needed.
                        if (m_downLoadParams.IsDeleteTheServerMails && !isconnectionFailure)
                        {
                            DeleteDownloadedMails(ssl);
                        }
                    }
                }
                else
                {
                    // Login failed for a reason other than the TCP connect, so checkForConnection
                    // decides between Resume() and an error code, and its result becomes the
                    // return value.
                    if (LastErrorCode != ErrorCode_Messages.TCP_CONNECTION_FAILED)
                    {
                        isExceptionOccured = false;
                        return checkForConnection(ref m_tcpClient, ref ssl, true);
                    }
                    else
                    {
                        // Signalling and then resetting m_StoppingEvent wakes whatever is waiting
                        // for the pause and leaves the event unsignalled for the next wait.
                        if (m_bPauseProcess)
                        {
                            m_StoppingEvent.Set();
                            m_StoppingEvent.Reset();
                        }
                        return false;
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception that escapes the try is treated as a connection failure, so
                // finally goes through checkForConnection.
                m_objLogFile.LogError(CLASS_NAME, METHOD_NAME, ex);
                isconnectionFailure = true;
            }
            finally
            {
                // The connection counts as healthy only when the socket is connected and ssl
                // exists and can both read and write. ssl is still null if the method returned
                // before the SslStream was created, for example on a stop or an exception before
                // it was built, and that counts as a failure.
                if (m_tcpClient != null)
                {
                    // ssl is still null if the method returned before the SslStream was created
                    // (stop flag, or an exception before construction); that counts as a failure.
                    if (!((m_tcpClient.Connected && ssl != null && ssl.CanRead) && ssl.CanWrite))
                    {
                        if (m_tcpClient == null)
                        {
                            m_objLogFile.LogInformation(" : TCP Client is null.");
                        }
                        else if (m_tcpClient.Connected)
                        {
                            m_objLogFile.LogInformation(" : TCP Client connected value is " + m_tcpClient.Connected.ToString());
                        }
                        m_objLogFile.LogInformation(" : Internet connection is lost.");
                        isconnectionFailure = true;
                    }
                }

                // Recovery runs only when no final connection error is recorded yet and the
                // failed-login path did not already call checkForConnection.
                if (LastErrorCode != ErrorCode_Messages.TCP_CONNECTION_FAILED &&
                    LastErrorCode != ErrorCode_Messages.CONNECTION_TIMEOUT &&
                    LastErrorCode != ErrorCode_Messages.SCAN_RESUME_NEEDED &&
                    isExceptionOccured)
                {
                    if (isconnectionFailure)
                        bResult = checkForConnection(ref m_tcpClient, ref ssl, true);
                    else
                    {
                        // With no connection failure, no stop and no recorded error, the code is
                        // set to CONNECTION_TIMEOUT and progress is pushed to MAX_PERCENTAGE.
                        if (!m_bStopProcess)
                        {
                            if (LastErrorCode == ErrorCode_Messages.NONE)
                            {
                                m_objLogFile.LogInformation(METHOD_NAME +
                                " Some Exception Occured. Lastly set Error Code to Conection Timed Out");
                                LastErrorCode = ErrorCode_Messages.CONNECTION_TIMEOUT;

                                if (scanPercentage != null)
                                    scanPercentage(MAX_PERCENTAGE);
                            }
                        }
                        else
                        {
                            m_objLogFile.LogInformation(METHOD_NAME +
                                " Some Exception Occured. But there is a Stop Process.");
                            LastErrorCode = ErrorCode_Messages.SCAN_STOPPED;
                        }
                    }
                }
                // Cleanup runs on every path, early returns included, as long as a client was
                // created; logout goes first because it needs the stream, and the stream is closed
                // before the socket.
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
                // Releases a waiting pause in the same way as on the failed-login path.
                if (m_bPauseProcess)
                {
                    m_StoppingEvent.Set();
                    m_StoppingEvent.Reset();
                }
                // Last fallback, so that no run ends with LastErrorCode still at NONE.
                if (LastErrorCode == ErrorCode_Messages.NONE)
                {
                    m_objLogFile.LogError(CLASS_NAME, METHOD_NAME,
                                " Some Exception Occured. Lastly set Error Code to Conection Timed Out");
                    LastErrorCode = ErrorCode_Messages.CONNECTION_TIMEOUT;
                }
            }
            m_objLogFile.LogInformation(CLASS_NAME + METHOD_NAME + "Ending.");
            // Reached only when the try block did not return; the result is true unless finally's
            // checkForConnection returned false.
            return bResult;
        }

        /// <summary>
        /// Tears down m_tcpClient and leaves the field null. If TcpClient reports disconnected
        /// while its socket still does not, only the socket is closed; if it is connected, the
        /// socket is disconnected without reuse (Disconnect(false)) and both are closed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void closeTCPConnection()
        {
            try
            {
                if (m_tcpClient != null)
                {
                    if (!m_tcpClient.Connected)
                    {
                        if (m_tcpClient.Client.Connected)
                            m_tcpClient.Client.Close();
                    }
                }

                if (m_tcpClient != null && m_tcpClient.Connected)
                {
                    if (m_tcpClient.Client.Connected)
                    {
                        m_tcpClient.Client.Disconnect(false);
                        m_tcpClient.Client.Close();
                    }

                    m_tcpClient.Close();
                    m_tcpClient = null;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "closeTCPConnection", ex);
                m_tcpClient.Close();
            }
            // A client that is still set after either branch, for example after the disconnected
            // branch, is closed here before the field is cleared.
            if (m_tcpClient != null)
            {
                // disconnect and close tcp client. Make it available for garbage collector
                m_tcpClient.Close();
            }
            m_tcpClient = null;
        }

        /// <summary>
        /// Marks the emails as deleted on the server.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DeleteServerMails()
        {
            SslStream sslStream = null;
            try
            {
                // sslGlobalStream is reused when it exists; otherwise this opens its own
                // connection with a 180-second read timeout, logs in, and deletes only if the
                // login succeeds.
                if (sslGlobalStream == null)
                {

                    CreateTcpClient(1);
                    if (isUse_Max_Value)
                        m_tcpClient.ReceiveTimeout = 60000;
                    else
                        m_tcpClient.ReceiveTimeout = RECEIVE_TIMEOUT;

                    sslStream = new SslStream(m_tcpClient.GetStream());
                    sslStream.ReadTimeout = 180000;

                    if (AuthenticateAndLogin(ref sslStream))
                    {
                        DeleteDownloadedMails(sslStream);
                    }
                }
                else
                    DeleteDownloadedMails(sslGlobalStream);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "DeleteServerMails : ", ex);
            }
            m_objLogFile.LogInformation(CLASS_NAME + " DeleteServerMails() : Ending.");
        }

        /// <summary>
        /// Works through m_folderList as it was left by the last download and deletes that run's
        /// mails on the server.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeleteDownloadedMails(SslStream sslStream)
        {
            m_objLogFile.LogInformation(CLASS_NAME + " DeleteDownloadedMails() : Starting.");

            FolderContainEntry containValue = null;
            ReceiveResponseParams receiverParams = null;
            string readFeedback__string = null;
            ArrayList fileMoveToTrashFolder = null;

            try
            {
                //Loops through each Folder containing Mail Id's
                foreach (string keyValue in m_folderList.Keys)
                {
                    // Before each folder, up to RETRY_DOWNLOADING_COUNT reconnects are tried; the
                    // folder is processed whether or not one succeeds.
                    if (!m_tcpClient.Connected || !sslStream.CanWrite)
                    {
                        for (int i = 0; i < RETRY_DOWNLOADING_COUNT; i++)
                        {
                            if (RETRY_Connection(ref sslStream))
                            {
                                break;
                            }
                        }
                    }

                    // Folders without a MailList had nothing downloaded and are skipped.
                    containValue = m_folderList[keyValue];

                    if (containValue.MailList == null)
                        continue;

                    receiverParams = null;
                    receiverParams = new ReceiveResponseParams();
                    // Tagged IMAP SELECT; DownloadFolderName is put into the command exactly as
                    // stored. receiveResponse sets result to false when the select fails, and that
                    // folder is then skipped.
                    receiverParams.command = ("C SELECT " + containValue.DownloadFolderName + " \r\n");
                    receiverParams.ssl = sslStream;
                    receiveResponse(receiverParams);
                    if (!receiverParams.result) //Checks if there is error in Folder Selection or not
                        continue;

                    // One list per folder, handed to DeleteMailsFromTrash once this folder's mails
                    // are done.
                    fileMoveToTrashFolder = new ArrayList();

                    //Gets each mail id from the folder list
                    foreach (string key in containValue.MailList.Keys)
                    {
                        bool isTCP_Connected = true;
                        // A reconnect before each mail can replace receiverParams.ssl through ref.
                        // If every attempt fails, the rest of this folder is skipped, but the
                        // strings collected so far still go to DeleteMailsFromTrash.
                        if (!m_tcpClient.Connected || !receiverParams.ssl.CanWrite)
                        {
                            isTCP_Connected = false;
                            for (int i = 0; i < RETRY_DOWNLOADING_COUNT; i++)
                            {
                                if (RETRY_Connection(ref receiverParams.ssl))
                                {
                                    isTCP_Connected = true;
                                    break;
                                }
                            }
                        }

                        if (!isTCP_Connected)
                        {
                            break;
                        }

                        // receiverParams.command still holds the SELECT, so the folder is selected
                        // again before every mail, which also puts it back after a reconnect.
                        receiverParams.bAppendDataTofile = false;
                        receiveResponse(receiverParams);

                        // After the server closes the connection by force, the stream is
                        // reconnected and the SELECT is sent once more.
                        if (receiverParams.isForceFullyCloseConnection)
                        {
                            for (int i = 0; i < RETRY_DOWNLOADING_COUNT; i++)
                            {
                                if (RETRY_Connection(ref receiverParams.ssl))
                                {
                                    isTCP_Connected = true;
                                    break;
                                }
                            }

                            receiveResponse(receiverParams);
                        }

                        // Uses receiverParams.ssl, which may be a newer stream than sslStream;
                        // only non-null results are kept for the trash step.
                        readFeedback__string = deleteTheMailAfterDownloadComplete(receiverParams.ssl, containValue.MailList[key].Mail_Uid);
                        if (readFeedback__string != null)
                        {
                            fileMoveToTrashFolder.Add(readFeedback__string);
                        }
                    }

                    // Runs once per folder, also after the mail loop broke early.
                    DeleteMailsFromTrash(fileMoveToTrashFolder, receiverParams.ssl);
                }
            }
            catch (Exception err)
            {
                // An exception ends the whole pass, so any folders left are not processed.
                m_objLogFile.LogError(CLASS_NAME, " DeleteDownloadedMails() :  Exception Caught", err);
            }
            m_objLogFile.LogInformation(CLASS_NAME + " DeleteDownloadedMails() : Ending.");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DeleteMailsFromTrash(ArrayList Uid_InTrashList, SslStream sslStream)
        {
            m_objLogFile.LogInformation(CLASS_NAME + " DeleteMailsFromTrash() : Starting.");

            ReceiveResponseParams receiverParams = null;
            string temp__GetResposne_result = null;

            try
            {
                // This return also skips the Ending log line at the bottom.
                if (Uid_InTrashList == null || Uid_InTrashList.Count == 0)
                    return;

                receiverParams = null;
                receiverParams = new ReceiveResponseParams();

                try
                {
                    // The trash folder is selected by the fixed name "trash"; the UIDs that follow
                    // are used against this folder.
                    receiverParams.command = ("C SELECT " + "trash" + " \r\n");
                }
                catch (Exception)
                {
                    receiverParams.command = ("C SELECT " + "trash" + " \r\n");
                }

                receiverParams.ssl = sslStream;
                receiverParams.bAppendDataTofile = false;
                receiveResponse(receiverParams);

                // When the text received equals "EXAMINE\r\n", the Junk folder is selected with
                // the same parameters, and that select's result decides what happens next.
                if (receiverParams.DownloadingString.Equals("EXAMINE\r\n"))
                {
                    receiverParams.command = ("C SELECT " + "Junk" + " \r\n");
                    receiveResponse(receiverParams);
                }

                // If the select failed, nothing is flagged or expunged.
                if (receiverParams.result) //Checks if there is error in Folder Selection or not
                {
                    //Gets each mail id from the folder list
                    foreach (string key in Uid_InTrashList)
                    {
                        // A reconnect here updates sslStream, which each new request below uses.
                        if (!m_tcpClient.Connected || !receiverParams.ssl.CanWrite)
                        {
                            for (int i = 0; i < RETRY_DOWNLOADING_COUNT; i++)
                            {
                                if (RETRY_Connection(ref sslStream))
                                {
                                    break;
                                }
                            }
                        }

                        // New parameters for each UID; UID STORE with +FLAGS.SILENT sets the
                        // \Deleted flag without the server sending the changed flags back.
                        receiverParams = new ReceiveResponseParams();
                        receiverParams.command = ("C UID STORE " + key + " +FLAGS.SILENT \\DELETED\r\n");
                        receiverParams.ssl = sslStream;
                        receiverParams.bAppendDataTofile = false;
                        temp__GetResposne_result = receiveResponse(receiverParams);

                        // After a forced close the same STORE is sent again, but only if a
                        // reconnect succeeded.
                        if (receiverParams.isForceFullyCloseConnection)
                        {
                            bool isTCP_Connected = false;
                            for (int i = 0; i < RETRY_DOWNLOADING_COUNT; i++)
                            {
                                if (RETRY_Connection(ref sslStream))
                                {
                                    isTCP_Connected = true;
                                    break;
                                }
                            }

                            receiverParams = new ReceiveResponseParams();
                            receiverParams.command = ("C UID STORE " + key + " +FLAGS.SILENT \\DELETED\r\n");
                            receiverParams.ssl = sslStream;
                            receiverParams.bAppendDataTofile = false;

                            if (isTCP_Connected)
                            {
                                receiveResponse(receiverParams);
                            }
                        }
                    }

                    receiverParams = null;
                    receiverParams = new ReceiveResponseParams();
                    // EXPUNGE removes every message in the selected folder that has \Deleted set,
                    // not only the ones flagged in this loop.
                    receiverParams.command = ("C EXPUNGE \r\n");
                    receiverParams.ssl = sslStream;
                    receiverParams.bAppendDataTofile = false;
                    temp__GetResposne_result = receiveResponse(receiverParams);

                    // After a forced close the EXPUNGE is sent again right away, and once more if
                    // a reconnect succeeded.
                    if (receiverParams.isForceFullyCloseConnection)
                    {
                        bool isTCP_Connected = false;
                        for (int i = 0; i < RETRY_DOWNLOADING_COUNT; i++)
                        {
                            if (RETRY_Connection(ref sslStream))
                            {
                                isTCP_Connected = true;
                                break;
                            }
                        }

                        receiverParams = null;
                        receiverParams = new ReceiveResponseParams();
                        receiverParams.command = ("C EXPUNGE \r\n");
                        receiverParams.ssl = sslStream;
                        receiverParams.bAppendDataTofile = false;
                        temp__GetResposne_result = receiveResponse(receiverParams);

                        if (isTCP_Connected)
                        {
                            receiveResponse(receiverParams);
                        }
                    }
                }
            }
            catch (Exception err)
            {
                m_objLogFile.LogError(CLASS_NAME, " DeleteMailsFromTrash() :  Exception Caught", err);
            }
            m_objLogFile.LogInformation(CLASS_NAME + " DeleteMailsFromTrash() : Ending.");
        }

        /// <summary>
        /// Returns true only through Resume(). On a stop it sets SCAN_STOPPED. With no client or a
        /// dropped one it checks the internet: if online, it resumes or sets SCAN_RESUME_NEEDED
        /// depending on resume; if offline, it sets NO_INTERNET_CONNECTION. A client that is still
        /// connected returns false and changes nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool checkForConnection(ref TcpClient p_TCPClient, ref SslStream sslStream, bool resume = false)
        {
            bool bResult = false;
            try
            {
                m_objLogFile.LogInformation(CLASS_NAME + " checkForConnection(): Starting.");

                if (m_bStopProcess)
                {
                    m_objLogFile.LogInformation(" checkForConnection(): Internet connection is closed because Stop Process was clicked.");
                    LastErrorCode = ErrorCode_Messages.SCAN_STOPPED;
                }
                else if (p_TCPClient == null || 
                    ((p_TCPClient != null) && (!p_TCPClient.Connected)))
                {
                    if (InternetConnectionCheck())
                    {
                        if (resume)
                            bResult = Resume();
                        else
                        {
                            m_objLogFile.LogInformation(" checkForConnection(): RESUME SCAN.");
                            LastErrorCode = ErrorCode_Messages.SCAN_RESUME_NEEDED;
                            // Clearing m_bInternetConnection makes StartDownloadingMails' folder
                            // loop stop before its next folder.
                            m_bInternetConnection = false;
                        }
                    }
                    else
                    {
                        m_objLogFile.LogInformation(" checkForConnection(): No Internet Connection and Ready to quit the Process.");
                        LastErrorCode = ErrorCode_Messages.NO_INTERNET_CONNECTION;
                        m_bInternetConnection = false;
                        bResult = false;
                    }
                }
            }
            catch (Exception err)
            {
                m_objLogFile.LogError(CLASS_NAME, " checkForConnection()", err);
            }

            m_objLogFile.LogInformation(CLASS_NAME + " checkForConnection(): Ending.");
            return bResult;
        }
        #endregion Interface Methods

        #endregion Methods

    }//CloudMailReader
}
