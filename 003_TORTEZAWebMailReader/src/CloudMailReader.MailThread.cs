/*
 * Downloads the mails of one IMAP folder over a TLS socket, writing each server reply to an ".xml"
 * file under the destination path, parsing it into a Mail item and raising eventMailFound for it.
 * A worker thread enters through startIteration, which checks the stop flag, connectivity and the
 * demo limit, then calls iterateMailIDList. That method opens the socket and logs in
 * (CreateTCPForEmails, AuthenticateAndLoginforEmail), selects the folder (SelectFolder), and for
 * each UID sends a fetch through receiveResponseForMailMessage or receiveResponseForEmail before
 * ProcessMail parses the file. The session's commands carry the tags W1 LOGIN, W2 SELECT, W3 UID
 * FETCH and W4 UID STORE, in that order. Threads share LastErrorCode, m_bStopProcess,
 * m_DemoMailCount (changed with Interlocked), and the m_folderList and m_InvalidMailList
 * collections, which are updated under locks.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.Net.Security;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Logger;
using TORTEZA.SysMessagingItems;
using TORTEZA.MailExaminerCommon;
using TORTEZA.MessagingHelper;
using TORTEZA.Reader.Reader2.ICloudReader;
using Chilkat;
using TORTEZA.Reader;

namespace TORTEZA.WebMailReader
{
    internal partial class CloudMailReader : ICloudReaderExtended
	{
        /// <summary>
        /// Thread body for one folder. It reads the ThreadData, opens and logs in one IMAP session,
        /// selects the folder, then walks the UIDs in mailIDDictionary's key order. It returns
        /// early with LastErrorCode set when stopped, offline or over the demo limit. An exception
        /// for one UID is logged and the loop moves on to the next, so a single bad message does
        /// not end the folder. The finally block logs out and closes the socket on every exit path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		internal void iterateMailIDList(object p_ThreadObj)
		{
            TcpClient clientEmail = null;
			string strfolderName = null;
			SslStream sslStreamEmail = null;
			FolderID folderID = null;
			ReceiveResponseParams respParams = null;
			string folderPath = null;
			string FileName = null;
			MailManipulator mailManipulator = null;
			TORTEZA.SysMessagingItems.MailID mailId = null;
			// Maps each UID to a flag name. A value equal to Flags.Unread.ToString() marks the
			// mail unread, and any other value counts as read.
			Dictionary<string, string> mailIDDictionary = new Dictionary<string, string>();
			bool ResumeDownload = false;


            try
			{
				// p_ThreadObj must be a ThreadData; any other object makes the cast throw, and
				// then only the outer catch and the finally block run. m_DestinationPath and
				// m_downLoadParams are instance fields, so the values set here are the ones every
				// later step of this reader reads.
				folderID = ((ThreadData) p_ThreadObj).folderId;
				strfolderName = ((ThreadData) p_ThreadObj).folderName;
				folderPath = ((ThreadData) p_ThreadObj).folderPath;
				m_DestinationPath = ((ThreadData) p_ThreadObj).destinationPath;
				m_downLoadParams = ((ThreadData) p_ThreadObj).downLoadParams;
				mailIDDictionary = ((ThreadData) p_ThreadObj).mailIDDictionary;
				ResumeDownload = ((ThreadData) p_ThreadObj).ResumeDownload;
				
				// The demo cap of 100 counts mails across all threads through m_DemoMailCount.
				// Once it is reached, no connection is opened.
				if ( m_IsDemo )
				{
					if ( m_DemoMailCount >= 100 )
					{
						LastErrorCode = ErrorCode_Messages.INTERNET_CONN_SUCCESS_MAILS_CREDIT_USED;
						return;
					}
				}

				// If the new client is not connected, the retry helper builds both socket and
				// stream. Otherwise the stream is wrapped here and the TLS handshake and login are
				// sent on it.
				CreateTCPForEmails(ref clientEmail);

				if (clientEmail.Connected == false)
				{
					retryTCPConnectionEmail(ref clientEmail, ref sslStreamEmail);
				}
				else
				{
					sslStreamEmail = new SslStream(clientEmail.GetStream());
					// 120000 ms, which is two minutes per blocking read.
					sslStreamEmail.ReadTimeout = 120000;
					AuthenticateAndLoginforEmail(ref clientEmail, ref sslStreamEmail);
				}

                if(m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.USER_IMPOSED_STOP_PROCESSING;
                    return;
                }
                if (InternetConnectionCheck() == false)
                {
                    m_objLogFile.LogInformation(CLASS_NAME + "iterateMailIDList(): " + "Destination is not reachable.");
                    LastErrorCode = ErrorCode_Messages.INTERNET_CONNECTION_LOST;
                    return;
                }

                // Checks the socket again after login. A dropped connection gets one more
                // reconnect, and the method gives up if that fails or leaves a stream that cannot
                // be read.
                if (clientEmail.Connected == false)
				{
					if (retryTCPConnectionEmail(ref clientEmail, ref sslStreamEmail) == false)
					{
						return;
					}
					else
					{
						if ((sslStreamEmail.CanRead == false) || (clientEmail.Connected == false))
							return;
					}
				}

				if ((clientEmail.Connected) && (sslStreamEmail.CanRead))
				{
                    // SelectFolder replaces respParams with a fresh object holding the SELECT
                    // command. Because command stays set, each of the up to three retries below
                    // sends the SELECT again before reading. The UID loop runs whatever the
                    // outcome of those tries.
                    SelectFolder(strfolderName, ref sslStreamEmail, ref clientEmail, ref respParams);
						
					if (respParams.result == false)
					{
						for (int i = 0; i < 3; i++)
						{
                            if (InternetConnectionCheck() == false)
                            {
                                m_objLogFile.LogInformation(CLASS_NAME + "iterateMailIDList(): " + "Destination is not reachable.");
                                LastErrorCode = ErrorCode_Messages.INTERNET_CONNECTION_LOST;
                                return;
                            }
                            receiveResponseForEmail(ref clientEmail, respParams);
							if (respParams.result)
							{
								break;
							}
						}
					}

                    // Per UID: limit, stop and connection checks, skip tests, removal of any old
                    // file, building the MailID with its read-state suffix, duplicate test, fetch,
                    // unread restore, parse and bookkeeping. A break ends the whole folder, while
                    // a continue skips only this UID.
                    foreach (var mailUid in mailIDDictionary.Keys)
                    {
                        try
                        {
                            #region ICloudModuleReader
                            if (m_IsDemo)
                            {
                                if ( m_DemoMailCount >= 100 )
                                {
                                    LastErrorCode = ErrorCode_Messages.INTERNET_CONN_SUCCESS_MAILS_CREDIT_USED;
                                    break;
                                }
                            }
                            #endregion
                            m_objLogFile.LogInformation(CLASS_NAME + "iterateMailIDList(): " + "Start Downloading UID: " + mailUid);

                            if (m_bStopProcess)
							{
								LastErrorCode = ErrorCode_Messages.USER_IMPOSED_STOP_PROCESSING;
								break;
							}

							// After checkInternet, a lost-connection or low-storage code, or a
							// false m_bInternetConnection, ends the folder loop instead of
							// skipping one UID.
							checkInternet();
							if ((LastErrorCode == ErrorCode_Messages.INTERNET_CONNECTION_LOST) || (LastErrorCode == ErrorCode_Messages.STORAGE_LOW))
							{
								break;
							}

							if (m_bInternetConnection == false)
							{
								break;
							}

							// A failed reconnect skips only this UID; the next UID tries to
							// reconnect again.
							if (!clientEmail.Connected)
							{
								if ((retryTCPConnectionEmail(ref clientEmail, ref sslStreamEmail) == false) || (sslStreamEmail.CanRead == false) || (clientEmail.Connected == false))
								{
									continue;
								}
							}

                            // SkippedUids holds UIDs that used up every download retry in the loop
                            // below, so they are not requested again.
                            if (m_folderList != null && m_folderList[folderID.m_strFolderID].SkippedUids != null)
							{
                                if (m_folderList[folderID.m_strFolderID].SkippedUids.Contains(mailUid))
								{
									continue;
								}
							}
							try
							{
                                string uniqeuMessageId = null;
                                string folderCollectionKey = null;
                                string UID = null;
                                bool reader = false;
                                bool IsSuccess = false;
                                bool FailedMail = false;
                                TORTEZA.SysMessagingItems.Mail msg = null;

                                FileName = null;
                                // The name joins reader ID, folder ID and UID with no separator.
                                // For example, reader "R", folder "F" and UID "42" give
                                // "RF42.xml". Any old file is deleted first because the fetch
                                // appends to this file.
                                FileName = Path.Combine(m_DestinationPath, folderID.m_objMailboxId.m_strReaderID + folderID.m_strFolderID + mailUid) + ".xml";
                                try
                                {
                                    if (File.Exists(FileName))
                                        File.Delete(FileName);
                                }
                                catch (Exception e)
                                {
                                    // A failed delete is tried once more. A second failure is
                                    // ignored, and the fetch then appends to whatever remains.
                                    try
                                    {
                                        if (File.Exists(FileName))
                                            File.Delete(FileName);
                                    }
                                    catch
                                    {
                                    }
                                }
                                if (mailIDDictionary[mailUid].Equals(Flags.Unread.ToString()))
                                    reader = false;
                                else
                                    reader = true;

                                // The suffix gives the read and unread states of one UID different
                                // MailIDs, for example "42-READ" and "42-UNREAD". So the same UID
                                // with a changed read state is not treated as already downloaded.
                                if (reader)
                                {
                                    UID = mailUid + "-READ";
                                }
                                else
                                {
                                    UID = mailUid + "-UNREAD";
                                }
                                mailId = new TORTEZA.SysMessagingItems.MailID(m_objMailbox.m_objMailboxID.m_strReaderID, m_objMailbox.m_objMailboxID.m_strMailboxID, folderID.m_strFolderID, UID);
                                uniqeuMessageId = mailId.GetUniqueID();
                                folderCollectionKey = mailId.m_objFolderID.m_strFolderID;

                                // A mail already in MailList under this unique ID is skipped
                                // without fetching. The lock keeps this check consistent with
                                // additions made by other threads.
                                if (m_folderList != null)
								{
									lock (m_folderList) if (m_folderList.ContainsKey(folderCollectionKey))
									{
										if (m_folderList[folderCollectionKey].MailList != null)
											if (m_folderList[folderCollectionKey].MailList.ContainsKey(uniqeuMessageId))
											{
												continue;
											}
									}
								}

								if (m_downLoadParams.DownloadOnlyHeaders == false)
								{
									respParams = null;
									respParams = new ReceiveResponseParams();
									// The date filter applies only when both the From and To dates
									// are set. Mails outside the range are skipped before the body
									// is fetched.
									if (!string.IsNullOrEmpty(m_downLoadParams.FromFilterDate) && !string.IsNullOrEmpty(m_downLoadParams.ToFilterDate))
									{
										bool isDateInRange = ApplyDateFilterBeforeDownloading(sslStreamEmail, mailUid);
										if (!isDateInRange)
										{
											continue;
										}
									}
									// BODY.PEEK[] leaves the \Seen flag on the server alone, as
									// the header-only branch does.
									respParams.command = "W3 UID FETCH " + mailUid + " BODY.PEEK[]\r\n";
									respParams.ssl = sslStreamEmail;
									respParams.bAppendDataTofile = true;
									respParams.fileName = FileName;
									respParams.f_uid = mailUid;

									// Sends the FETCH and streams the body into FileName, leaving
									// the outcome flags on respParams.
									receiveResponseForMailMessage(ref clientEmail, respParams);
									int iRetryDownloading = 0;
									ReceiveResponseParams rr_Params = null;
									// After a forced close, the socket is rebuilt and the download
									// is tried once. A null result sets RetryDownloading so the
									// loop below keeps trying.
									if (respParams.isForceFullyCloseConnection)
									{
										retryTCPConnectionEmail(ref clientEmail, ref sslStreamEmail);
										rr_Params = retryDownloading(mailUid, strfolderName, FileName, ref clientEmail, ref sslStreamEmail);
										if (rr_Params != null)
										{
											respParams = rr_Params;
										}
										else
											respParams.RetryDownloading = true;
									}

									// The loop goes on only while the socket is down and a retry
									// is wanted. After RETRY_DOWNLOADING_COUNT tries the loop
									// stops, and an unsuccessful UID is added to SkippedUids.
									while ((!clientEmail.Connected) && (respParams.RetryDownloading))
									{
                                        if (InternetConnectionCheck() == false)
                                        {
                                            m_objLogFile.LogInformation(CLASS_NAME + "iterateMailIDList(): " + "Destination is not reachable.");
                                            LastErrorCode = ErrorCode_Messages.INTERNET_CONNECTION_LOST;
                                            return;
                                        }
                                        // With RETRY_DOWNLOADING_COUNT equal to 3, for example,
                                        // passes 1 to 3 each call retryDownloading and pass 4
                                        // leaves the loop. The UID is added to SkippedUids only
                                        // when the last result is false and the folder has a
                                        // SkippedUids list.
                                        if ((++iRetryDownloading) > RETRY_DOWNLOADING_COUNT)
										{
											if (respParams.result == false)
												if (m_folderList != null && m_folderList[folderID.m_strFolderID].SkippedUids != null)
												{
													m_folderList[folderID.m_strFolderID].SkippedUids.Add(mailUid);
													break;
												}
											break;
										}

										rr_Params = retryDownloading(mailUid, strfolderName, FileName, ref clientEmail, ref sslStreamEmail);
										if (rr_Params != null)
										{
											respParams = rr_Params;
										}
										else
											respParams.RetryDownloading = true;
									}
								}
								else
								{
									respParams = null;
									respParams = new ReceiveResponseParams();
									// The header-only fetch appends to the same file but uses
									// receiveResponseForEmail, with no date filter and no retry
									// loop. A failed reply skips the UID after a log line.
									respParams.command = "W3 UID FETCH " + mailUid + " BODY.PEEK[HEADER]\r\n";
									respParams.ssl = sslStreamEmail;
									respParams.bAppendDataTofile = true;
									respParams.fileName = FileName;

                                    // When the host is unreachable here, the method ends with
                                    // INTERNET_CONNECTION_LOST.
                                    if (InternetConnectionCheck() == false)
                                    {
                                        LastErrorCode = ErrorCode_Messages.INTERNET_CONNECTION_LOST;
                                        return;
                                    }
                                    receiveResponseForEmail(ref clientEmail, respParams);
									if (respParams.result == false)
									{
										m_objLogFile.LogInformation(CLASS_NAME + "StartEmailDataProcessing() : Header not Found for the Mail UID : " + mailUid);
										continue;
									}
								}

								// Each UID gets its own manipulator. Removing the handler before
								// adding it leaves exactly one subscription.
								mailManipulator = new MailManipulator();
								mailManipulator.eGetAttachment -= new AttachmentFound1(m_objMailManipulator_eGetAttachment);
								mailManipulator.eGetAttachment += new AttachmentFound1(m_objMailManipulator_eGetAttachment);

								mailManipulator.m_objMail = new TORTEZA.SysMessagingItems.Mail();

								// Mail that was unread gets \Seen taken off explicitly after the
								// fetch, and the Mail item keeps UnRead = true so the original
								// state is kept.
								if (reader == false)
								{
									mailManipulator.m_objMail.UnRead = true;
									respParams = null;
									respParams = new ReceiveResponseParams();
									// -FLAGS.SILENT removes \Seen without the server echoing the
									// flags back. From here on, respParams holds this STORE reply,
									// so for unread mail the isMailProper and result checks below
									// read the STORE reply, and for read mail they read the fetch
									// reply.
									respParams.command = "W4 UID STORE " + mailUid + " -FLAGS.SILENT (\\Seen)\r\n";
									respParams.ssl = sslStreamEmail;
									respParams.bAppendDataTofile = false;
									respParams.fileName = FileName;

                                    if (InternetConnectionCheck() == false)
                                    {
                                        m_objLogFile.LogInformation(CLASS_NAME + "iterateMailIDList(): " + "Destination is not reachable.");
                                        LastErrorCode = ErrorCode_Messages.INTERNET_CONNECTION_LOST;
                                        return;
                                    }
                                    receiveResponseForEmail(ref clientEmail, respParams);
								}
								else
									mailManipulator.m_objMail.UnRead = false;

								// A missing file marks the mail improper. ProcessMail still runs,
								// and a parsed item then goes to the invalid list below.
								if (!File.Exists(FileName))
								{
									respParams.isMailProper = false;
								}

								//Processing Mail Headers here. 
								msg = ProcessMail(FileName, folderPath, mailId, true, null, m_downLoadParams.DownloadOnlyHeaders, mailManipulator, out IsSuccess);

                                // A mail counts as found only when there is a subscriber, parsing
                                // succeeded, msg exists and the last reply was proper and
                                // successful. Any other case forces IsSuccess to false for the
                                // improper-mail step.
                                if (eventMailFound != null && IsSuccess && msg != null && respParams.isMailProper && respParams.result)
                                {
                                    MailEntry _MailPL = new MailEntry();
                                    _MailPL.Mail_Uid = mailUid;
                                    _MailPL.EmlFileName = FileName;

                                    // A stop request here only sets the code. This mail is still
                                    // reported and recorded, and the loop ends at the next UID's
                                    // stop check.
                                    if (m_bStopProcess)
                                    {
                                        LastErrorCode = ErrorCode_Messages.USER_IMPOSED_STOP_PROCESSING;
                                    }
                                    #region ICloudModuleReader
                                    if (m_IsDemo)
                                    {
                                        if (m_DemoMailCount >= 100)
                                        {
                                            LastErrorCode = ErrorCode_Messages.INTERNET_CONN_SUCCESS_MAILS_CREDIT_USED;
                                            break;
                                        }
                                    }
                                    #endregion

                                    if (eventMailFound != null)
                                    {
                                        // The atomic increment reserves a slot before the event is
                                        // raised. If two threads both pass the check at 99, they
                                        // get 100 and 101. The thread holding 101 breaks without
                                        // raising the event, so the event is raised at most 100
                                        // times.
                                        int l_iDemoMailCount = Interlocked.Increment(ref m_DemoMailCount);
                                        if (m_IsDemo)
                                        {
                                            if (l_iDemoMailCount > 100)
                                            {
                                                LastErrorCode = ErrorCode_Messages.INTERNET_CONN_SUCCESS_MAILS_CREDIT_USED;
                                                break;
                                            }
                                        }
                                        eventMailFound(msg);
                                    }
                                    // Records the mail under its unique ID, creating MailList on
                                    // first use, and moves LastDownloadedUID to this UID. All of
                                    // this happens inside the lock.
                                    lock (m_folderList) if (m_folderList.ContainsKey(mailId.m_objFolderID.m_strFolderID))
									{
										if (m_folderList[mailId.m_objFolderID.m_strFolderID].MailList == null)
											m_folderList[mailId.m_objFolderID.m_strFolderID].MailList = new Dictionary<string, MailEntry>();

										if (!m_folderList[mailId.m_objFolderID.m_strFolderID].MailList.ContainsKey(mailId.GetUniqueID()))
										{
											m_folderList[mailId.m_objFolderID.m_strFolderID].MailList.Add(mailId.GetUniqueID(), _MailPL);
										}
										m_folderList[mailId.m_objFolderID.m_strFolderID].LastDownloadedUID = mailUid;
									}

									string StrID = mailId.GetUniqueID();
									// A mail that earlier landed in the invalid list is removed
									// from it once it succeeds.
									lock (m_InvalidMailList)
									{
										if (m_InvalidMailList != null)
											if (m_InvalidMailList.ContainsKey(StrID))
											{
												m_InvalidMailList.Remove(StrID);
											}
									}

									StrID = null;
									m_iLimitReach_MailCount = 0;
								}
								else
									IsSuccess = false;


								// An improper or failed mail that still parsed is stored in
								// m_InvalidMailList under its unique ID, with its file, subject,
								// UID, folder and read state. An existing entry is kept, and
								// nothing is recorded when msg is null.
								if (((!respParams.isMailProper) || (!IsSuccess)) && msg != null)
								{
									ImproperMailInfo improperMailInfo = new ImproperMailInfo();
									string uniqueMessageId = null;

									try
									{
										improperMailInfo.EMLPath = msg.m_strEMLFilePath;
										improperMailInfo.Subject = msg.Subject;
										improperMailInfo.UID = mailUid;
										improperMailInfo.FolderName = strfolderName;
										improperMailInfo.FolderId = folderID;
										improperMailInfo.FolderPath = msg.m_strFolderPath;
										improperMailInfo.Unread = msg.UnRead;

										uniqueMessageId = mailId.GetUniqueID();

										lock (m_InvalidMailList)
										{
											if (!m_InvalidMailList.ContainsKey(uniqueMessageId))
											{
												m_InvalidMailList.Add(uniqueMessageId, improperMailInfo);
											}
										}

										improperMailInfo = null;
										uniqueMessageId = null;

									}
									catch (Exception exAddInvalidMail)
									{
										m_objLogFile.LogError(CLASS_NAME, "StartEmailDataProcessing(): " + " Error while adding item : " + exAddInvalidMail.Message, exAddInvalidMail);
									}
								}
								msg = null;
							}
							catch (Exception ex_mailProc)
							{
								m_objLogFile.LogError(CLASS_NAME, "StartEmailDataProcessing() - Exception during mail processing: ", ex_mailProc);
								// When processing throws, the UID is handed to AddUidInvalidList
								// together with its folder and file.
								AddUidInvalidList(strfolderName, folderID, FileName, mailId, mailUid);
							}
							mailId = null;
						}
						catch (Exception ex_iterateMailIDList)
						{
							m_objLogFile.LogError(CLASS_NAME, "iterateMailIDList() ", ex_iterateMailIDList);
						}
					}
				}
			}
			catch (Exception exIterateMailIdList)
			{
				m_objLogFile.LogError(CLASS_NAME, "iterateMailIDList(): ", exIterateMailIdList);
            }
            finally
            {
                try
                {
                    // Runs on every exit, including the early returns made before any connection
                    // exists, so these calls can receive a null stream and client. The catch keeps
                    // a cleanup failure from leaving the thread.
                    logout(sslStreamEmail, 1);
                    if (sslStreamEmail != null)
                    {
                        sslStreamEmail.Close();
                        sslStreamEmail.Dispose();
                        sslStreamEmail = null;
                    }
                    CloseTCPForEmail(ref clientEmail);
                    respParams = null;
                    mailIDDictionary = null;
                    mailManipulator = null;
                    p_ThreadObj = null;
                    mailId = null;
                }
                catch(Exception eex)
                {
                    m_objLogFile.LogError(CLASS_NAME, "startIteration(): " + " Error in final block : ", eex);
                }
            }
		}
		
		/// <summary>
		/// Sends W2 SELECT with the folder name written as given, and a two-minute read timeout.
		/// f_RespParams is replaced first, so the caller reads result from the new object even when
		/// an exception is logged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SelectFolder(string p_FolderName, ref SslStream sslStream, ref TcpClient p_TCP_Client, ref ReceiveResponseParams f_RespParams)
		{
			try
			{
				f_RespParams = new ReceiveResponseParams();
				f_RespParams.command = "W2 SELECT " + p_FolderName + "\r\n";
				f_RespParams.ssl = sslStream;
				f_RespParams.bAppendDataTofile = false;
				f_RespParams.ssl.ReadTimeout = 120000;
                receiveResponseForEmail(ref p_TCP_Client, f_RespParams);
			}
			catch (Exception exSelectFolder)
			{
				m_objLogFile.LogError(CLASS_NAME, "SelectFolder() : ", exSelectFolder);
				m_objLogFile.LogError(CLASS_NAME, "SelectFolder(): StrackTrace: ", exSelectFolder.StackTrace);
			}
		}

        /// <summary>
        /// A client that is not connected has only its socket closed, and the reference is kept. A
        /// connected one is shut down without reuse, closed and set to null. On an exception the
        /// reference is also set to null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CloseTCPForEmail(ref TcpClient p_tcpClient)
        {
            string strMethodName = "CloseTCPForEmail(): ";
            try
            {
                if (p_tcpClient != null && !p_tcpClient.Connected)
                {
                    p_tcpClient.Client.Close();
                }
                if (p_tcpClient != null && p_tcpClient.Connected)
                {
                    p_tcpClient.Client.Disconnect(false);
                    p_tcpClient.Client.Close();
                    p_tcpClient.Close();
                    p_tcpClient = null;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, strMethodName, ex);
                p_tcpClient = null;
            }
        }


        /// <summary>
        /// Returns null with IsSuccess false when stopped, offline or low on storage, without
        /// touching the file. Otherwise it stamps the MailID, file path and type on the
        /// manipulator's Mail and lets MailHeaderPropertiesMapping fill it from the file. It then
        /// detaches the Mail so only the returned reference holds it, and sets its folder path from
        /// folderName.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private TORTEZA.SysMessagingItems.Mail ProcessMail(string emlFileName, string folderName, TORTEZA.SysMessagingItems.MailID mailid, bool raiseEvent, AttachFilterOptions filterOption, bool DownloadOnlyHeaders, MailManipulator mailProcessing, out bool IsSuccess)
        {
            TORTEZA.SysMessagingItems.Mail msg = null;
            IsSuccess = false;

            try
            {
                if (m_bStopProcess)
                {
                    IsSuccess = false;
                    LastErrorCode = ErrorCode_Messages.USER_IMPOSED_STOP_PROCESSING;
                    return null;
                }

                if ((LastErrorCode == ErrorCode_Messages.INTERNET_CONNECTION_LOST) || (LastErrorCode == ErrorCode_Messages.STORAGE_LOW))
                    return null;

                if (m_bInternetConnection == false)
                    return null;

                mailProcessing.m_objMail.m_objMailID = mailid;
                mailProcessing.m_objMail.m_strEMLFilePath = emlFileName;
                mailProcessing.m_objMail.m_objIPMClassType = IPMClassType.TypeMail;

                mailProcessing.MailHeaderPropertiesMapping(emlFileName, folderName, m_DestinationPath, filterOption);

                msg = mailProcessing.m_objMail;
                mailProcessing.m_objMail = null;
                msg.m_strFolderPath = folderName;
                IsSuccess = true;
            }
            catch (Exception exProcessMail)
            {
                m_objLogFile.LogError(CLASS_NAME, "ProcessMail() - Exception during mail processing: ", exProcessMail);
            }
            mailProcessing = null;
            return msg;
        }

        /// <summary>
        /// Thread entry for a folder. The finally block decrements m_intThreadCounter and sets
        /// m_ManualResetEvent even after an early return or exception, so each started thread
        /// signals exactly once when it ends.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void startIteration(object state)
        {
            try
            {
                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.USER_IMPOSED_STOP_PROCESSING;
                    return;
                }

                if (InternetConnectionCheck() == false)
                {
                    LastErrorCode = ErrorCode_Messages.INTERNET_CONNECTION_LOST;
                    return;
                }

                #region ICloudModuleReader
                if (m_IsDemo)
                {
                    if (m_DemoMailCount >= 100)
                    {
                        LastErrorCode = ErrorCode_Messages.INTERNET_CONN_SUCCESS_MAILS_CREDIT_USED;
                        return;
                    }
                }
                #endregion
                iterateMailIDList(state);
            }
            catch (Exception ex_StartIteration)
            {
                m_objLogFile.LogError(CLASS_NAME, "startIteration(): " + " Error in Thread runs: ", ex_StartIteration);
            }
            finally
            {
                if (m_bStopProcess)
                    LastErrorCode = ErrorCode_Messages.USER_IMPOSED_STOP_PROCESSING;
                Interlocked.Decrement(ref m_intThreadCounter);
                m_ManualResetEvent.Set();
            }
        }

        /// <summary>
        /// Performs only the thread-counter decrement and event signal, the same bookkeeping as
        /// startIteration.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void fetchEmail(object p_objThreadData)
        {
            try
            {
            }
            catch (Exception ex_StartIteration)
            {
                m_objLogFile.LogError(CLASS_NAME, "fetchEmail(): " + " Error in Thread run : ", ex_StartIteration);
            }
            finally
            {
                Interlocked.Decrement(ref m_intThreadCounter);
                m_ManualResetEvent.Set();
            }
        }

        /// <summary>
        /// Tries the TLS handshake up to twice, then reads the greeting and sends W1 LOGIN with
        /// quoted credentials. It returns what chkForSuccessfulResponse makes of the LOGIN reply,
        /// and false when offline, when both handshakes fail, or when an exception occurs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private bool AuthenticateAndLoginforEmail(ref TcpClient p_tcpClient, ref SslStream p_SslStream)
		{
			string strMethodName = "AuthenticateAndLoginforEmail(): ";
			int iRetryConnection = 0;
			bool bAuthenticateClientAs = false;
			string authenticateServerRespons = null;
			bool functionResult = false;
			ReceiveResponseParams rr_Params = null;
			
			try
			{
                if (InternetConnectionCheck() == false)
                {
                    LastErrorCode = ErrorCode_Messages.INTERNET_CONNECTION_LOST;
                    return functionResult;
                }
                bAuthenticateClientAs = AuthenticateASClient(ref p_SslStream, 1);

				if (!bAuthenticateClientAs)
				{
					iRetryConnection++;

					if (AuthenticateASClient(ref p_SslStream, 1))
					{
						bAuthenticateClientAs = true;
						iRetryConnection = RETRY_DOWNLOADING_COUNT;
					}
				}

				if (bAuthenticateClientAs)
				{
					rr_Params = new ReceiveResponseParams();
					// An empty command makes receiveResponseForEmail skip the write and read the
					// server greeting without checking for OK.
					rr_Params.command = "";
					rr_Params.ssl = p_SslStream;
					rr_Params.bAppendDataTofile = false;
                    receiveResponseForEmail(ref p_tcpClient, rr_Params);
                    rr_Params = null;
					rr_Params = new ReceiveResponseParams();
					rr_Params.command = "W1 LOGIN " + QuoteImapString(m_sUserName) + " " + QuoteImapString(m_sPassword) + "\r\n";
					rr_Params.ssl = p_SslStream;
					rr_Params.bAppendDataTofile = false;
                    authenticateServerRespons = receiveResponseForEmail(ref p_tcpClient, rr_Params);

					functionResult = chkForSuccessfulResponse(authenticateServerRespons);

					if (!functionResult)
					{
						m_objLogFile.LogError(CLASS_NAME, strMethodName, "IMAP Server Authentication Failed...");
					}
                    else
                    {

                    }
				}
				else
				{
					m_objLogFile.LogError(CLASS_NAME, strMethodName, "Authentication failed, TCP and SSL connecion not established proper...");
				}

			}
			catch (Exception ex_IMAPAuthenticationAndLogin)
			{
				m_objLogFile.LogError(CLASS_NAME, "AuthenticateAndLoginforEmail(): ", ex_IMAPAuthenticationAndLogin);
                m_objLogFile.LogError(CLASS_NAME, "AuthenticateAndLoginforEmail(): StrackTrace: ", ex_IMAPAuthenticationAndLogin.StackTrace);
            }
            return functionResult;
		}

        /// <summary>
        /// Builds an IMAP quoted string. Backslashes are doubled before quotes are escaped, because
        /// the reverse order would double the backslash added before each quote. For example, a"b\c
        /// becomes "a\"b\\c". Null becomes an empty quoted string.
        /// </summary>
        private static string QuoteImapString(string value)
        {
            if (value == null)
                return "\"\"";
            return "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        /// <summary>
        /// When offline, this sets LastErrorCode and leaves p_tcpClient as passed. Otherwise it
        /// closes any existing client, then connects synchronously to m_hostName on PortNumber. A
        /// failed connect is logged and connectivity is checked again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void CreateTCPForEmails(ref TcpClient p_tcpClient)
		{
			string strMethodName = "CreateTCPForEmails(): ";
			try
			{

                if (InternetConnectionCheck() == false)
                {
                    LastErrorCode = ErrorCode_Messages.INTERNET_CONNECTION_LOST;
                    return;
                }

                CloseTCPForEmail (ref p_tcpClient);
				p_tcpClient = new TcpClient(m_hostName, PortNumber);
			}
			catch (Exception ex)
			{
				m_objLogFile.LogError(CLASS_NAME, strMethodName, ex);

                InternetConnectionCheck();
            }
		}

        /// <summary>
        /// For a non-empty command, writes its UTF-8 bytes when the socket is connected and
        /// writable; otherwise it sets result false and returns null. chkforOK_MSG is set only when
        /// a command was sent. At the demo limit it returns the current DownloadingString without
        /// reading. It otherwise reads the reply through GetDownloadedStringEmail and returns
        /// DownloadingString, which may be null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string receiveResponseForEmail(ref TcpClient p_tcpClient, ReceiveResponseParams p_responseParams)
		{
			string strMethodName = "receiveResponseForEmail(): ";
            byte[] temp;
            try
			{
				if (p_responseParams.command != "")
				{
                    if (InternetConnectionCheck() == false)
                    {
                        LastErrorCode = ErrorCode_Messages.INTERNET_CONNECTION_LOST;
                        return null;
                    }
                    if ((p_tcpClient.Connected) && (p_responseParams.ssl.CanWrite))
					{
						temp = System.Text.Encoding.UTF8.GetBytes(p_responseParams.command);

						if (p_responseParams.ssl.CanWrite)
						{
							p_responseParams.ssl.Write(temp, 0, temp.Length);
						}						
					}
					else
					{
                        InternetConnectionCheck();
						p_responseParams.result = false;
						return null;
					}
				}

				p_responseParams.ssl.Flush();

				if (p_responseParams.command != "")
					p_responseParams.chkforOK_MSG = true;
				else
					p_responseParams.chkforOK_MSG = false;

				bool bFlag = false;

				if (m_IsDemo)
				{
					if (m_DemoMailCount >= 100)
					{
						LastErrorCode = ErrorCode_Messages.INTERNET_CONN_SUCCESS_MAILS_CREDIT_USED;
						return p_responseParams.DownloadingString;
                    }
				}

                GetDownloadedStringEmail(ref p_tcpClient, p_responseParams,out bFlag);
			}
			catch (Exception ex)
			{
				p_responseParams.result = false;
				m_objLogFile.LogError(CLASS_NAME, strMethodName, ex);
			}
            temp = null;
            return p_responseParams.DownloadingString;
		}

        /// <summary>
        /// Same send and read steps as receiveResponseForEmail, but it logs a dropped connection
        /// and reads through GetDownloadedStringEmailMessage, which handles the message body.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private string receiveResponseForMailMessage(ref TcpClient p_tcpClient, ReceiveResponseParams p_responseParams)
		{
			string strMethodName = "receiveResponseForMailMessage(): ";
            byte[] temp;
            try
			{
				if (p_responseParams.command != "")
				{
                    if (InternetConnectionCheck() == false)
                    {
                        LastErrorCode = ErrorCode_Messages.INTERNET_CONNECTION_LOST;
                        return null;
                    }
                    if ((p_tcpClient.Connected) && (p_responseParams.ssl.CanWrite))
					{
						temp = System.Text.Encoding.UTF8.GetBytes(p_responseParams.command);

						if (p_responseParams.ssl.CanWrite)
						{
							p_responseParams.ssl.Write(temp, 0, temp.Length);
						}
					}
					else
					{
                        InternetConnectionCheck();

                        m_objLogFile.LogInformation("receiveResponseForMailMessage()=> Connection has been terminate.");

                        p_responseParams.result = false;
						return null;
					}
				}

				p_responseParams.ssl.Flush();

				if (p_responseParams.command != "")
					p_responseParams.chkforOK_MSG = true;
				else
					p_responseParams.chkforOK_MSG = false;

				bool bFlag = false;

				if (m_IsDemo)
				{
					if (m_DemoMailCount >= 100)
					{
						LastErrorCode = ErrorCode_Messages.INTERNET_CONN_SUCCESS_MAILS_CREDIT_USED;
						return p_responseParams.DownloadingString;
					}
				}
                GetDownloadedStringEmailMessage(ref p_tcpClient, p_responseParams, out bFlag);
			}
			catch (Exception ex)
			{
				p_responseParams.result = false;
				m_objLogFile.LogError(CLASS_NAME, strMethodName, ex);
			}
            temp = null;
			return p_responseParams.DownloadingString;
		}


        /// <summary>
        /// Reads the size between "BODY[] {" and "}". For example, "* 5 FETCH (UID 42 BODY[]
        /// {1234}" yields 1234, and AppendAdditionalBytesOfResponseByHost then adjusts it for this
        /// UID. A size of 0 is returned unchanged, and a parse error is logged and gives 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private int GetSizeFromResponse(string res, string f_uid)
		{
			int outPutResult = 0;
			try
			{
				int iStart = res.IndexOf("BODY[] {") + "BODY[] {".Length ;
				int iEnd = res.IndexOf("}");
				string sFileSize = res.Substring(iStart, iEnd - iStart);
				sFileSize = sFileSize.Trim();
				outPutResult = Convert.ToInt32(sFileSize);
				if (outPutResult != 0)
					outPutResult = AppendAdditionalBytesOfResponseByHost(outPutResult, f_uid);
			}
			catch (Exception ex)
			{
				m_objLogFile.LogError(CLASS_NAME, "GetSizeFromResponse()", ex);
			}
			return outPutResult;
		}
	}
}
