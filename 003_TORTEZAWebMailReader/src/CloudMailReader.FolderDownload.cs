namespace TORTEZA.WebMailReader
{
    using System;
    using System.Collections.Generic;

    using System.Net.Sockets;
    using System.Net.Security;
    using System.Security.Cryptography.X509Certificates;

    using TORTEZA.Reader.Reader2.ICloudReader;
    using TORTEZA.SysMessagingItems;
    using TORTEZA.Reader;
    using TORTEZA.Reader.Reader2;

    internal partial class CloudMailReader : ICloudReaderExtended
    {
        /// <summary>
        /// Downloads one folder: selects it, fetches the UID list, skips UIDs already saved, queues
        /// the rest in batches to the thread pool, waits for them, then retries the mails that
        /// failed. The folder is marked complete only when nothing stopped the run.
        /// </summary>
        private void DownloadFolderMails(String folderName, SslStream sslStream, FolderID p_folderId, bool ResumeDownloading, string LastDownloadedUid, string folderPath)
        {
            ReceiveResponseParams Params = null;
            try
            {
                m_objLogFile.LogInformation(CLASS_NAME + ": Downloading data for " + folderName);

                // A new event for each folder. Every wait below blocks on it and wakes only when
                // it is set, so whatever lowers m_intThreadCounter must also set it.
                m_ManualResetEvent = new System.Threading.ManualResetEvent(false);

                #region check stop process

                // Cancel is checked before any server traffic, so a stopped run sends no SELECT.
                if (m_bStopProcess)
                {
                    m_objLogFile.LogInformation("Stop process by user request. Canceling");
                    LastErrorCode = ErrorCode_Messages.UserCanceled;
                    return;
                }

                #endregion check stop process

                #region check internet

                // Clearing m_bInternetConnection here also makes later folders and loops stop
                // early, because they test this flag.
                if (!InternetConnectionCheck())
                {
                    LastErrorCode = ErrorCode_Messages.InternetConnectionError;
                    m_bInternetConnection = false;
                    return;
                }

                #endregion check internet

                #region check inbox communication
                Params = new ReceiveResponseParams();
                // The command is tagged A2 and selects the folder with CONDSTORE. The folder name
                // is inserted as given, with no quoting.
                Params.command = "A2 SELECT " + folderName + " (CONDSTORE)\r\n";
                Params.ssl = sslStream;
                Params.bAppendDataTofile = false;

                receiveResponse(Params);

                if (!Params.result)
                {
                    bool ConnectedAgain = false;

                    // If the socket is still up, the same SELECT is tried once more. Otherwise
                    // retryConnection reconnects and can replace sslStream through the ref, so
                    // later calls use the new stream.
                    if (m_tcpClient.Connected && Params.ssl.CanRead)
                    {
                        Params = new ReceiveResponseParams();
                        Params.command = "A2 SELECT " + folderName + " (CONDSTORE)\r\n";
                        Params.ssl = sslStream;
                        Params.bAppendDataTofile = false;

                        receiveResponse(Params);
                        ConnectedAgain = Params.result;
                        m_objLogFile.LogInformation("Folder Change failed. Retry Connection : Folder Change Status = " + ConnectedAgain.ToString());
                    }
                    else
                    {
                        ConnectedAgain = retryConnection(folderName, ref sslStream);
                        m_objLogFile.LogInformation("ConnectedAgain single Time: " + ConnectedAgain.ToString());
                    }
                    if (!ConnectedAgain)
                    {
                        m_objLogFile.LogError(CLASS_NAME, ": ", "Folder : " + folderName);
                        return;
                    }
                }
                else
                {
                    m_objLogFile.LogInformation(CLASS_NAME + " Selected folder on the server is : " + folderName);
                }
                #endregion check inbox communication

                #region retrieve uid list

                // The retry flag is reset before each GetUIDList call, including the calls in the
                // loop below.
                UidList_Retried = false;
                m_UidList = new Dictionary<string, string>();
                m_UidList = GetUIDList(ResumeDownloading, LastDownloadedUid, sslStream);

                // An empty list is retried only when the socket has dropped. If the socket is
                // still connected, an empty list is taken as the real answer.
                if (m_UidList == null || m_UidList.Count == 0)
                {
                    if (!m_tcpClient.Connected)
                    {
                        m_objLogFile.LogInformation("Email Not Downloaded, trying Retry work!");
                        // Makes up to RETRY_DOWNLOADING_COUNT reconnect attempts. It stops at the
                        // first non-empty list or on cancel.
                        for (int nCount = 0; nCount < RETRY_DOWNLOADING_COUNT; nCount++)
                        {
                            #region check stop process

                            if (m_bStopProcess)
                            {
                                m_objLogFile.LogInformation("Stop process by user request. Canceling");
                                LastErrorCode = ErrorCode_Messages.UserCanceled;
                                break;
                            }

                            #endregion check stop process
                            
                            if (retryConnection(folderName, ref sslStream))
                            {
                                UidList_Retried = false;
                                m_UidList = GetUIDList(ResumeDownloading, LastDownloadedUid, sslStream);
                                if (m_UidList != null && m_UidList.Count > 0)
                                    break;
                            }                            
                        }                       
                    }
                }

                // A null list after the retries is logged as an empty folder and nothing is marked
                // complete.
                if (m_UidList != null)
                {
                    m_objLogFile.LogError(CLASS_NAME, ": ", m_sUserName + " : " + folderName + " =>" + m_UidList.Count.ToString());

                    m_objLogFile.LogInformation("Downloading Mail data for " + folderName);

                    m_objLogFile.LogInformation(CLASS_NAME + " No of mails about to be downloaded : " + m_UidList.Count.ToString());
                }
                else
                {
                    m_objLogFile.LogInformation(CLASS_NAME + ": " + m_sUserName + " : " + folderName + " ==> folder is empty");
                    return;
                }

                // A non-null but empty list means nothing is left to fetch. The folder is marked
                // done with the string "null", but not if the user cancelled.
                if (m_UidList.Count == 0)
                {
                    m_objLogFile.LogInformation(CLASS_NAME + ": " + m_sUserName + " : " + folderName + " ==> all messages are downloaded");
                    if (!m_bStopProcess)
                    {
                        m_folderList[p_folderId.m_strFolderID].LastDownloadedUID = "null";
                    }
                    return;
                }

                #endregion retrieve uid list

                #region Skip Already downloaded mails

                Dictionary<string, List<string>> ListDownloadedMail = null;
                List<string> DownloadedMailList = null;
                try
                {
                    // The folder path is normalised so it matches the keys that
                    // GetDownloadedUIDListForFolder returns: trailing and leading backslashes and
                    // the "(Web Mail - 0)" suffix are removed. Any failure here leaves the path as
                    // it was.
                    string strFolderPath = folderPath;
                    try
                    {
                        if (strFolderPath.EndsWith(@"\"))
                        {
                            strFolderPath = strFolderPath.TrimEnd(new char[] { '\\' });
                        }
                        if (strFolderPath.StartsWith(@"\\"))
                        {
                            strFolderPath = strFolderPath.TrimStart(new char[] { '\\' });
                            strFolderPath = strFolderPath.TrimStart(new char[] { '\\' });
                        }
                        if (strFolderPath.Contains(@"(Web Mail - 0)"))
                        {
                            strFolderPath = strFolderPath.Replace(@"(Web Mail - 0)", "");
                            strFolderPath = strFolderPath.Trim(new char[] { ' ' });
                        }
                    }
                    catch (Exception exc)
                    { 
                    }
                    // The callback is optional. Without it, or if it fails, DownloadedMailList
                    // stays null and every UID is downloaded.
                    if (GetDownloadedUIDListForFolder != null)
                    {
                        ListDownloadedMail = GetDownloadedUIDListForFolder(strFolderPath);
                    }
                    if (ListDownloadedMail != null && ListDownloadedMail.Count > 0)
                    {
                        if (ListDownloadedMail.ContainsKey(strFolderPath))
                            DownloadedMailList = ListDownloadedMail[strFolderPath];
                    }
                }
                catch (Exception exc)
                { 
                }

                #endregion Skip Already downloaded mails

                #region Fetch Full Mail

                int ntotal = m_UidList.Keys.Count;
                // Batch size is a tenth of the UID count, kept between 10 and 25. For example, 50
                // UIDs give 5, raised to 10; 180 give 18; 1000 give 100, capped at 25.
                int nBatchCount = ntotal / 10;
                if (nBatchCount > 25)
                {
                    nBatchCount = 25;
                }
                if (nBatchCount < 10)
                    nBatchCount = 10;

                Dictionary<string, string> DictUIDList = new Dictionary<string, string>();
                int iCounter = 0;
                foreach (string index in m_UidList.Keys)
                {
                    try
                    {
                        #region check stop process
                        if (m_bStopProcess)
                        {
                            LastErrorCode = ErrorCode_Messages.UserCanceled;
                            break;
                        }
                        #endregion check stop process

                        #region check internet
                        // Workers can set these error codes while batches are running, so the loop
                        // checks them before queuing each message.
                        if (LastErrorCode == ErrorCode_Messages.InternetConnectionError || LastErrorCode == ErrorCode_Messages.DownloadLimitExceeded)
                            break;

                        if (!m_bInternetConnection)
                            break;
                        #endregion check internet

                        #region demo restriction
                        // The trial limit is 100 mails. m_DemoMailCount is not raised in this
                        // loop, so the check only sees what finished batches have already counted.
                        if (m_IsDemo)
                            if (m_DemoMailCount < 100)
                            { }
                            else
                            {
                                LastErrorCode = ErrorCode_Messages.MaiLimitReachedForUser;
                                break;
                            }
                        #endregion demo restriction

                        #region Skip Already downloaded mails
                        if (DownloadedMailList != null && DownloadedMailList.Count > 0)
                        {
                            // Skipped UIDs do not count toward the batch size, so each queued
                            // batch holds only new mails.
                            if (DownloadedMailList.Contains(index) || DownloadedMailList.Contains(index + "-READ") || DownloadedMailList.Contains(index + "-UNREAD")) // Skip Mails Already downloaded (bare UID or the mail id's "uid-READ"/"uid-UNREAD")
                            {
                                continue;
                            }
                        }
                        #endregion Skip Already downloaded mails

                        DictUIDList.Add(index, m_UidList[index]);
                        iCounter++;
                        if (iCounter == nBatchCount)
                        {
                            iCounter = 0;
                            // The counter is raised before queuing, so it counts the batch about
                            // to start. When it reaches m_MaxThreadCount, this thread blocks until
                            // running batches drop below the limit.
                            if (System.Threading.Interlocked.Increment(ref m_intThreadCounter) >= m_MaxThreadCount)
                            {
                                m_ManualResetEvent.Reset();
                                while (m_intThreadCounter >= m_MaxThreadCount)
                                    m_ManualResetEvent.WaitOne();
                            }

                            System.Threading.WaitCallback method = null;

                            ThreadData threadData = new ThreadData();
                            threadData.folderId = p_folderId;
                            threadData.folderName = folderName;
                            threadData.folderPath = folderPath;
                            // The worker gets its own copy, so clearing DictUIDList for the next
                            // batch does not empty the queued batch.
                            threadData.mailIDDictionary = new Dictionary<string, string>(DictUIDList);
                            DictUIDList.Clear();
                            threadData.destinationPath = m_DestinationPath;
                            threadData.downLoadParams = m_downLoadParams;
                            threadData.ResumeDownload = ResumeDownloading;

                            method = startIteration;
                            System.Threading.ThreadPool.QueueUserWorkItem(method, threadData);

                            threadData = null;
                        }
                    }
                    catch (Exception exc)
                    {
                        m_objLogFile.LogError(CLASS_NAME, "Starting thread", exc);
                    }
                }
                // Queues the last partial batch, which is smaller than nBatchCount. It uses the
                // same thread limit as the full batches.
                if (DictUIDList.Count > 0)
                {
                    if (System.Threading.Interlocked.Increment(ref m_intThreadCounter) >= m_MaxThreadCount)
                    {
                        m_ManualResetEvent.Reset();
                        while (m_intThreadCounter >= m_MaxThreadCount)
                            m_ManualResetEvent.WaitOne();
                    }
                    System.Threading.WaitCallback _method = null;

                    ThreadData _threadData = new ThreadData();
                    _threadData.folderId = p_folderId;
                    _threadData.folderName = folderName;
                    _threadData.folderPath = folderPath;
                    _threadData.mailIDDictionary = new Dictionary<string, string>(DictUIDList);
                    DictUIDList.Clear();
                    _threadData.destinationPath = m_DestinationPath;
                    _threadData.downLoadParams = m_downLoadParams;
                    _threadData.ResumeDownload = ResumeDownloading;

                    _method = startIteration;
                    System.Threading.ThreadPool.QueueUserWorkItem(_method, _threadData);
                }
                //////////////////////////////////
                // wait for other threads to finish
                /////////////////////////////////
                m_ManualResetEvent.Reset();
                // Waits until every queued batch has finished before the failed mails are looked
                // at, because the workers fill m_InvalidMailList.
                while (m_intThreadCounter > 0)
                    m_ManualResetEvent.WaitOne();

                if (m_InvalidMailList != null && m_InvalidMailList.Count > 0)
                {
                    int nTriedCount = 1;
                    // Retries failed mails up to m_MaxTriedCount rounds. Between rounds it pauses
                    // one second, unless a stop or an error has ended the run.
                    while (m_InvalidMailList.Count > 0 && nTriedCount <= m_MaxTriedCount)
                    {
                        try
                        {
                            #region demo restriction
                            if (m_IsDemo)
                                if (m_DemoMailCount < 100)
                                { }
                                else
                                {
                                    LastErrorCode = ErrorCode_Messages.MaiLimitReachedForUser;
                                    break;
                                }
                            #endregion demo restriction

                            m_objLogFile.LogError(CLASS_NAME, "####################START DOWNLOADING INVALID MAILS##############", "Folder Name : " + folderName + "                Count : " + nTriedCount.ToString());
                            m_objLogFile.LogError(CLASS_NAME, "####################START DOWNLOADING INVALID MAILS##############", folderName + " -> " + m_InvalidMailList.Count.ToString());
                            #region check internet
                            if (m_bStopProcess)
                            {
                                LastErrorCode = ErrorCode_Messages.UserCanceled;
                                break;
                            }
                            if (LastErrorCode == ErrorCode_Messages.InternetConnectionError || LastErrorCode == ErrorCode_Messages.DownloadLimitExceeded)
                                break;

                            if (!m_bInternetConnection)
                                break;
                            #endregion check internet

                            // Params is passed by ref and handed to each retry batch. After a
                            // successful first SELECT it still holds that SELECT's parameters.
                            downloadInvalidMails(ref Params, p_folderId, folderName, folderPath, ResumeDownloading);

                            if (m_InvalidMailList.Count > 0 && nTriedCount <= m_MaxTriedCount)  
                            {
                                if (!m_bStopProcess && (LastErrorCode != ErrorCode_Messages.InternetConnectionError && LastErrorCode != ErrorCode_Messages.DownloadLimitExceeded) && m_bInternetConnection)
                                    System.Threading.Thread.Sleep(1000);
                            }
                        }
                        catch (Exception exc)
                        { }
                        nTriedCount++;
                    }
                    // After the retries, the mails that still fail are dropped if the run was not
                    // stopped, so they are not carried into the next folder.
                    if (!m_bStopProcess && (LastErrorCode != ErrorCode_Messages.InternetConnectionError && LastErrorCode != ErrorCode_Messages.DownloadLimitExceeded) && m_bInternetConnection)
                        m_InvalidMailList.Clear();
                }

                // The folder is marked complete only if there was no cancel, connection error or
                // download-limit error. Otherwise LastDownloadedUID keeps its value so the
                // download can resume.
                if (!m_bStopProcess && (LastErrorCode != ErrorCode_Messages.InternetConnectionError && LastErrorCode != ErrorCode_Messages.DownloadLimitExceeded) && m_bInternetConnection)
                {
                    m_folderList[p_folderId.m_strFolderID].LastDownloadedUID = "null";
                }
                #endregion Fetch Full Mail

                #region Collect Garbage

                // Releases the UID list. The next folder builds a new one.
                m_UidList = null;

                #endregion Collect Garbage
            }
            catch (Exception exc)
            {
                m_objLogFile.LogError(CLASS_NAME, "DownloadFolderMails()", exc);
            }
            Params = null;
            
            m_objLogFile.LogInformation("#################################END DOWNLOADING");
        }

        
        /// <summary>
        /// Downloads the mails in m_InvalidMailList again, using the same batching, thread limit
        /// and final wait as the first pass. Each batch also carries the caller's response
        /// parameters.
        /// </summary>
        private void downloadInvalidMails(ref ReceiveResponseParams f_params, FolderID p_folderId, string folderName, string folderPath, bool ResumeDownloading)
        {
            try
            {
                string[] keys = null;
                // The keys are copied first, so the foreach does not enumerate the live dictionary
                // while it may change.
                keys = new string[m_InvalidMailList.Count];
                m_InvalidMailList.Keys.CopyTo(keys, 0);

                int ntotal = m_InvalidMailList.Count;
                // Same rule as the first pass: a tenth of the count, kept between 10 and 25.
                int nBatchCount = ntotal / 10;
                if (nBatchCount > 25)
                    nBatchCount = 25;
                if (nBatchCount < 10)
                    nBatchCount = 10;

                Dictionary<string, string> DictUIDList = new Dictionary<string, string>();
                int iCounter = 0, ithreadCounter = 0;

                #region Download Invalid Mails

                foreach (string index in keys)
                {
                    try
                    {
                        ImproperMailInfo MailInfo = m_InvalidMailList[index];

                        #region demo restriction
                        if (m_IsDemo)
                            if (m_DemoMailCount < 100)
                            { }
                            else
                            {
                                LastErrorCode = ErrorCode_Messages.MaiLimitReachedForUser;
                                break;
                            }
                        #endregion demo restriction

                        // The value records the read state to apply, Unread or Read, based on the
                        // Unread flag saved when the mail failed. A UID that appears twice throws
                        // and is logged, and the loop goes on.
                        if (MailInfo.Unread)
                            DictUIDList.Add(MailInfo.UID, Flags.Unread.ToString());
                        else
                            DictUIDList.Add(MailInfo.UID, Flags.Read.ToString());

                        iCounter++;
                        if (iCounter == nBatchCount)
                        {
                            System.Threading.WaitCallback method = null;

                            ithreadCounter++;
                            iCounter = 0;

                            if (System.Threading.Interlocked.Increment(ref m_intThreadCounter) >= m_MaxThreadCount)
                            {
                                m_ManualResetEvent.Reset();
                                while (m_intThreadCounter >= m_MaxThreadCount)
                                    m_ManualResetEvent.WaitOne();
                            }

                            // Cancel is checked only after a thread slot has been taken, so a user
                            // stop can arrive while this thread waits for a slot.
                            if (m_bStopProcess)
                            {
                                m_objLogFile.LogInformation("stop process by user request. cancaling!");
                                LastErrorCode = ErrorCode_Messages.UserCanceled;
                                // The slot taken above and the batch go unused.
                                System.Threading.Interlocked.Decrement(ref m_intThreadCounter);
                                DictUIDList.Clear();
                                break;
                            }

                            ThreadData threadData = new ThreadData();
                            threadData._Params = f_params;
                            threadData.folderId = p_folderId;
                            threadData.folderName = folderName;
                            threadData.folderPath = folderPath;
                            threadData.mailIDDictionary = new Dictionary<string, string>(DictUIDList);
                            DictUIDList.Clear();
                            threadData.destinationPath = m_DestinationPath;
                            threadData.downLoadParams = m_downLoadParams;
                            threadData.ResumeDownload = ResumeDownloading;

                            method = startIteration;
                            System.Threading.ThreadPool.QueueUserWorkItem(method, threadData);
                        }

                        MailInfo = null;
                    }
                    catch (Exception exc) 
                    {
                        m_objLogFile.LogError(CLASS_NAME, "DownloadinginvalidMails() : While Thread Checking", exc);
                    }
                }
                // Queues the last partial batch of failed mails.
                if (DictUIDList.Count > 0)
                {
                    if (System.Threading.Interlocked.Increment(ref m_intThreadCounter) >= m_MaxThreadCount)
                    {
                        m_ManualResetEvent.Reset();
                        while (m_intThreadCounter >= m_MaxThreadCount)
                            m_ManualResetEvent.WaitOne();
                    }
                    System.Threading.WaitCallback _method = null;

                    ThreadData _threadData = new ThreadData();
                    _threadData._Params = f_params;
                    _threadData.folderId = p_folderId;
                    _threadData.folderName = folderName;
                    _threadData.folderPath = folderPath;
                    _threadData.mailIDDictionary = new Dictionary<string, string>(DictUIDList);
                    DictUIDList.Clear();
                    _threadData.destinationPath = m_DestinationPath;
                    _threadData.downLoadParams = m_downLoadParams;
                    _threadData.ResumeDownload = ResumeDownloading;

                    _method = startIteration;
                    System.Threading.ThreadPool.QueueUserWorkItem(_method, _threadData);
                }
                //////////////////////////////////
                // wait for other threads to finish
                /////////////////////////////////
                m_ManualResetEvent.Reset();
                // Returns only after all retry batches have finished, so the caller reads an
                // up-to-date m_InvalidMailList.
                while (m_intThreadCounter > 0)
                    m_ManualResetEvent.WaitOne();
                #endregion Download Invalid Mails
            }
            catch (Exception exc)
            {
                m_objLogFile.LogError(CLASS_NAME, "Downloading ImproperMails : ", exc);
                m_objLogFile.LogError(CLASS_NAME, "Downloading ImproperMails : ", exc.StackTrace);
            }
        }
    }
}
