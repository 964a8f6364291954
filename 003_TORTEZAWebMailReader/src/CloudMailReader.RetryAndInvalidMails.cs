using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using TORTEZA.MailExaminerCommon;
using TORTEZA.MessagingHelper;
using TORTEZA.Reader;
using TORTEZA.Reader.Reader2.ICloudReader;
using TORTEZA.SysMessagingItems;
using Chilkat;
using Logger;
using MailEntry = TORTEZA.MailExaminerCommon.MailEntry;
namespace TORTEZA.WebMailReader
{
	internal partial class CloudMailReader : ICloudReaderExtended
	{
		#region time stamp_mail size
		#region "helper functiosn for invlid maillist"
		/// <summary>
		/// Setting the invlid mail list count in the settings file
		/// </summary>
		/// <param name="p_MailId"></param>
		/// <param name="p_isremove"></param>
		/// <param name="p_info"></param>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		void f_ObjEmailEngine_eve_SetInvalidID(string p_MailId, Boolean p_isremove, ImproperMailInfo p_info)
		{
			try
			{
				if (p_isremove)
				{

					if ((m_InvalidMailList != null) && (m_InvalidMailList.ContainsKey(p_MailId)))
					{
						m_InvalidMailList.Remove(p_MailId);
						p_MailId = null;
					}
				}
				else
				{
					// In the add branch m_InvalidMailList is not null-checked. A null list throws,
					// and the exception is logged below.
					if (!m_InvalidMailList.ContainsKey(p_MailId))
					{
						m_InvalidMailList.Add(p_MailId, p_info);
						p_MailId = null;
					}
				}
			}
			catch (Exception ex)
			{
				m_objLogFile.LogError(CLASS_NAME, "f_ObjEmailEngine_eve_SetInvalidID", ex);
			}
			p_MailId = null;
			p_info = null;
		}
		#endregion
		/// <summary>
		/// Getting the details of mail download and debugging messages
		/// </summary>
		/// <param name="p_objMail"></param>
		/// <param name="p_MailID"></param>
		/// <param name="p_MailEntry"></param>
		/// <returns></returns>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		Boolean f_ObjEmailEngine_eve_GetSysEmail(Mail p_objMail, MailID p_MailID, MailEntry p_MailEntry)
		{
			String l_strUniqueID = null;
			try
			{
				if (m_bStopProcess)
				{
					LastErrorCode = ErrorCode_Messages.UserStopped;
					return false;
				}
				// Demo mode stops at 100 mails. That case returns true together with its error
				// code, while every other path returns false.
				if (m_IsDemo)
				{
					if (m_DemoMailCount >= 100)
					{
						LastErrorCode = ErrorCode_Messages.DemoMailLimitCompleted;
						p_objMail = null;
						return true;
					}
				}
				if (eventMailFound != null)
				{
					eventMailFound(p_objMail);
				}
				#region ForTimestamp
				// The count rises for every mail that reaches this point, in demo mode or not.
				m_DemoMailCount++;
				l_strUniqueID = p_MailID.GetUniqueID();
				// Mails from a folder missing in m_folderList are passed on but not recorded.
				// MailList is created on first use. A duplicate unique ID keeps its first entry,
				// yet LastDownloadedUID is still updated.
				if (m_folderList.ContainsKey(p_MailID.m_objFolderID.m_strFolderID))
				{
					if (m_folderList[p_MailID.m_objFolderID.m_strFolderID].MailList == null)
						m_folderList[p_MailID.m_objFolderID.m_strFolderID].MailList = new Dictionary<string, MailEntry>();
					if (!m_folderList[p_MailID.m_objFolderID.m_strFolderID].MailList.ContainsKey(l_strUniqueID))
					{
						m_folderList[p_MailID.m_objFolderID.m_strFolderID].MailList.Add(l_strUniqueID, p_MailEntry);
					}
					m_folderList[p_MailID.m_objFolderID.m_strFolderID].LastDownloadedUID = p_MailEntry.Mail_Uid;
				}
				#endregion
			}
			catch (Exception ex)
			{
				m_objLogFile.LogError(CLASS_NAME, "f_ObjEmailEngine_eve_GetSysEmail", ex);
			}
			p_objMail = null;
			p_MailID = null;
			p_MailEntry = null;
			l_strUniqueID = null;
			return false;
		}
		/// <summary>
		/// Checks the Uid list count
		/// </summary>
		/// <param name="p_Uid"></param>
		/// <returns></returns>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		Boolean f_ObjEmailEngine_eve_CheckUidList(string p_Uid)
		{
			Boolean l_UidList = false;
			try
			{
				if (m_UidList != null)
				{
					// Any stored value other than Unread counts as read. A UID missing from the
					// list throws, gets logged, and the method returns false.
					if (m_UidList[p_Uid].Equals(Flags.Unread.ToString()))
						l_UidList = false;
					else
						l_UidList = true;
				}
			}
			catch (Exception ex)
			{
				m_objLogFile.LogError(CLASS_NAME, "f_ObjEmailEngine_eve_CheckUidList", ex);
			}
			p_Uid = null;
			return l_UidList;
		}
		/// <summary>
		/// This event method overrides when skipping emails based on the uids
		/// </summary>
		/// <param name="p_Id"></param>
		/// <param name="p_KeyID"></param>
		/// <returns></returns>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		Boolean f_ObjEmailEngine_eve_CheckSkipMailID(string p_Id, string p_KeyID)
		{
			Boolean l_bReturn = false;
			try
			{
				// A folder key that is not in m_folderList throws here. That is logged and
				// reported as not skipped.
				if ((m_folderList != null) && (m_folderList[p_KeyID].SkippedUids != null))
				{
					if (m_folderList[p_KeyID].SkippedUids.Contains(p_Id))
						l_bReturn = true;
				}
			}
			catch (Exception ex)
			{
				m_objLogFile.LogError(CLASS_NAME, "f_ObjEmailEngine_eve_CheckSkipMailID", ex);
				l_bReturn = false;
			}
			p_Id = null;
			p_KeyID = null;
			return l_bReturn;
		}
		/// <summary>
		/// Event method overrides when adding the improper mails to invalid maillist
		/// </summary>
		/// <param name="folderName"></param>
		/// <param name="p_folderId"></param>
		/// <param name="EmlFileName"></param>
		/// <param name="mailid"></param>
		/// <param name="uid"></param>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		void f_ObjEmailEngine_eve_AddUidInvalidList(string folderName, FolderID p_folderId, string EmlFileName, MailID mailid, string uid)
		{
			try
			{
				AddUidInvalidList(folderName, p_folderId, EmlFileName, mailid, uid);
			}
			catch (Exception ex)
			{
				m_objLogFile.LogError(CLASS_NAME, "f_ObjEmailEngine_eve_AddUidInvalidList", ex);
			}
			folderName = null;
			p_folderId = null;
			EmlFileName = null;
			mailid = null;
			uid = null;
		}
		/// <summary>
		/// When adding the emails to skip based on UIDs
		/// </summary>
		/// <param name="p_UID"></param>
		/// <param name="p_ID"></param>
		/// <returns></returns>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		Boolean f_ObjEmailEngine_eve_AddSkipMailID(string p_UID, string p_ID)
		{
			Boolean l_bReturn = false;
			try
			{
				// True only when the UID was actually added. A missing folder key is logged and
				// returns false.
				if ((m_folderList != null) && (m_folderList[p_ID].SkippedUids != null))
				{
					m_folderList[p_ID].SkippedUids.Add(p_UID);
					l_bReturn = true;
				}
			}
			catch (Exception ex)
			{
				m_objLogFile.LogError(CLASS_NAME, "f_ObjEmailEngine_eve_AddSkipMailID", ex);
				l_bReturn = false;
			}
			p_UID = null;
			p_ID = null;
			return l_bReturn;
		}


		/// <summary>
		/// Retry the existing tcp connection with different port 143
		/// </summary>
		/// <param name="p_TCPClient"></param>
		/// <param name="p_sslStream"></param>
		/// <returns></returns>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		Boolean retryTCPConnectionEmail(ref TcpClient p_TCPClient, ref System.Net.Security.SslStream p_sslStream)
		{
			Boolean l_bReturn = false;
			try
			{
				// If the connectivity check fails, no reconnect is attempted.
				if (!InternetConnectionCheck())
				{
					m_objLogFile.LogInformation(CLASS_NAME + "retryConnection :: Exit by SIG_TERM_WEBMAILREADER signal.");
					return false;
				}
				m_objLogFile.LogError(CLASS_NAME, "retryConnection :: Retry on different port 143 due to connection problem on 993.", "Retry Connection...");
				#region Step1 Create tcp client
				CreateTCPForEmails(ref p_TCPClient);
				#endregion
				#region Step2 Try Authenticate
				// The client receive timeout is 60 s when isUse_Max_Value is set. The TLS stream
				// read timeout is 120 s either way.
				if (isUse_Max_Value)
					p_TCPClient.ReceiveTimeout = 60000;
				else
					p_TCPClient.ReceiveTimeout = RECEIVE_TIMEOUT;
				// Both ref arguments are replaced, so the caller continues on the new client and
				// stream.
				p_sslStream = new System.Net.Security.SslStream(p_TCPClient.GetStream());
				p_sslStream.ReadTimeout = 120000;
				if (AuthenticateAndLoginforEmail(ref p_TCPClient, ref p_sslStream))
					l_bReturn = true;
				#endregion
			}
			catch (Exception ex)
			{
				m_objLogFile.LogError(CLASS_NAME, "retryConnection :: Retry on different port 143 due to connection problem on 993.", ex);
				m_objLogFile.LogError(CLASS_NAME, "Retry Connection exception e=", ex.StackTrace);
			}
			return l_bReturn;
		}

		/// <summary>
		/// This Function Reads the email data after get successful response to download request
		/// And puts the email item to reportItemclass
		/// </summary>
		/// <param name="p_ThreadObj"></param>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		void readEmailData(object p_ThreadObj)
		{

			String l_strFolderName = null;
			SslStream l_sslStream = null;
			FolderID l_folderId = null;
			String l_strUid = null;
			ReceiveResponseParams l_objReceiveParams = null;
			String l_strStaticData = "";
			String l_strFolderPath = null;
			String l_strEMLPath = null;
			String l_strFileName = null;
			MailManipulator l_objMM = null;
			MailID l_objMailID = null;
			try
			{
				#region Reading the email
				//to get the parameters from the threaddata
				#region Step1
				l_objReceiveParams = ((ThreadData)p_ThreadObj)._Params;
				l_folderId = ((ThreadData)p_ThreadObj).folderId;
				l_strFolderName = ((ThreadData)p_ThreadObj).folderName;
				l_strFolderPath = ((ThreadData)p_ThreadObj).folderPath;
				l_strUid = ((ThreadData)p_ThreadObj).uid;
				#endregion
				m_objLogFile.LogInformation(CLASS_NAME + "readEmailData :: Begin uid=" + l_strUid);
				#region Step2 Check For Client connection
				if (m_bStopProcess)
				{
					m_objLogFile.LogInformation(l_strStaticData + "readEmailData :: Exit by SIG_TERM_WEBMAILREADER signal.");
					LastErrorCode = ErrorCode_Messages.UserStopped;
					return;
				}
				if (!m_tcpClient.Connected)
				{
					// A reconnect counts only if the folder select succeeded, the new stream is
					// readable and the client reports connected. Otherwise this mail is abandoned.
					if (!(retryConnection(l_strFolderName, ref l_sslStream) && l_sslStream.CanRead) || !m_tcpClient.Connected)
						return;
				}
				else
					l_sslStream = sslGlobalStream;
				// UIDs that ended up in SkippedUids, for example after running out of retries
				// below, are never fetched again in this run.
				if (m_folderList[l_folderId.m_strFolderID].SkippedUids.Contains(l_strUid))
					return;
				#endregion
				try
				{
					l_strFileName = null;
					l_strEMLPath = null;
					//to ccreate the path for eml file
					l_strEMLPath = Path.Combine(m_DestinationPath, l_folderId.m_objMailboxId.m_strReaderID + l_folderId.m_strFolderID + l_strUid) + ".eml";
					// The receive steps below append to this file. Any file left from an earlier
					// attempt must go first, or its bytes would be joined to the new message. One
					// second delete is tried, and a failure there is ignored.
					try
					{if (File.Exists(l_strEMLPath)) File.Delete(l_strEMLPath);}
					catch (Exception ex)
					{
						try
						{if (File.Exists(l_strEMLPath)) File.Delete(l_strEMLPath);}
						catch (Exception ee) { }
					}
					#region Step3 FullDownload and receives the eml
					if (!m_downLoadParams.DownloadOnlyHeaders)
					{
						l_objReceiveParams = null;
						l_objReceiveParams = new ReceiveResponseParams();
						int l_iCount = 0;
						ReceiveResponseParams l_prevReceiveParams = null;
						#region Apply Date filter Before download Email

						// The date filter applies only when both bounds are set. Only headers are
						// fetched first, so mails outside the range are never downloaded in full.
						if (!String.IsNullOrEmpty(m_downLoadParams.FromFilterDate) && !String.IsNullOrEmpty(m_downLoadParams.ToFilterDate))
						{
							Boolean l_bIsEmailWithInDateRange = ApplyDateFilterBeforeDownloading(l_sslStream, l_strUid);
							if (!l_bIsEmailWithInDateRange)
								return;
						}
						#endregion
						l_objReceiveParams.command = TORTEZA.WebMailReader.Strings.FETCH_BODY_CORUID + l_strUid + TORTEZA.WebMailReader.Strings.END_Bodypeek;
						l_objReceiveParams.ssl = l_sslStream;
						l_objReceiveParams.bAppendDataTofile = true;
						l_objReceiveParams.fileName = l_strEMLPath;
						l_strStaticData = receiveResponse(l_objReceiveParams);
						if (l_objReceiveParams.isForceFullyCloseConnection)
						{
							// The fetch is sent again on the new connection, into a fresh file.
							if (retryConnection(l_strFolderName, ref l_sslStream))
							{
								if (File.Exists(l_strEMLPath)) File.Delete(l_strEMLPath);
								l_objReceiveParams.ssl = l_sslStream;
								l_objReceiveParams.isForceFullyCloseConnection = false;
								l_objReceiveParams.isMailProper = true;
								l_strStaticData = receiveResponse(l_objReceiveParams);
							}
							if (l_prevReceiveParams != null)
								l_objReceiveParams = l_prevReceiveParams;
							else
								l_objReceiveParams.RetryDownloading = true;
						}
						// The loop runs only while the client stays disconnected and a retry is
						// requested. It stops on lost internet, a user stop, or after
						// RETRY_DOWNLOADING_COUNT passes.
						while (!m_tcpClient.Connected && l_objReceiveParams.RetryDownloading)
						{
							if (!InternetConnectionCheck() || m_bStopProcess)
							{
								break;
							}
							if (++l_iCount > RETRY_DOWNLOADING_COUNT)
							{
								// After too many attempts, a UID that never received a good
								// response is put on the skip list so later calls drop it at once.
								if (!l_objReceiveParams.result)
									m_folderList[l_folderId.m_strFolderID].SkippedUids.Add(l_strUid);
								break;
							}
							if (l_prevReceiveParams != null)
								l_objReceiveParams = l_prevReceiveParams;
							else
								l_objReceiveParams.RetryDownloading = true;
						}
					}
					#endregion
					#region Step3-2 Partial download and receive only the headers of the mail
					else
					{
						l_objReceiveParams = null;
						l_objReceiveParams = new ReceiveResponseParams();
						l_objReceiveParams.command = TORTEZA.WebMailReader.Strings.FETCH_CORUID + l_strUid + TORTEZA.WebMailReader.Strings.HEADERS_PEEK;
						l_objReceiveParams.ssl = l_sslStream;
						l_objReceiveParams.bAppendDataTofile = true;
						l_objReceiveParams.fileName = l_strEMLPath;
						l_strStaticData = receiveResponse(l_objReceiveParams);
						// In header-only mode a failed fetch returns without adding the mail to
						// the invalid list.
						if (!l_objReceiveParams.result)
						{
							m_objLogFile.LogInformation(CLASS_NAME + "readEmailData :: reportItemList=Problem while GETTING HEADER for l_strUid" + l_strUid);
							return;
						}
					}
					#endregion
					l_strFileName = null;
					l_objMM = new MailManipulator();
					l_objMM.eGetAttachment += new AttachmentFound1(m_objMailManipulator_eGetAttachment);
					l_objMM.m_objMail = new Mail();
					//getting the read or unread flags from the stored data
					lock (m_UidList)
					{
						// A mail stored as unread gets the unread flag sent back to the server
						// after the download, so the server keeps showing it as unread.
						if (m_UidList[l_strUid].Equals(Flags.Unread.ToString()))
						{
							#region Setting Email Flag to unread (i.e to set filter unseen) at last to perform download
							l_objReceiveParams = null;
							l_objReceiveParams = new ReceiveResponseParams();
							l_objReceiveParams.command = TORTEZA.WebMailReader.Strings.STORE_UID + l_strUid + TORTEZA.WebMailReader.Strings.Unread_Flag;
							l_objReceiveParams.ssl = l_sslStream;
							l_objReceiveParams.bAppendDataTofile = false;
							l_objReceiveParams.fileName = l_strEMLPath;
							l_strStaticData = receiveResponse(l_objReceiveParams);
							#endregion 
						}
						// The read state is carried in the file name suffix as well as in the
						// UnRead property.
						if (m_UidList[l_strUid].Equals(Flags.Read.ToString()))
						{
							l_strFileName = l_strUid + TORTEZA.SysMessagingItems.Strings.FLAG_READ_NAME;
							l_objMM.m_objMail.UnRead = false;
						}
						else
						{
							l_strFileName = l_strUid + TORTEZA.SysMessagingItems.Strings.FLAG_UNREAD_NAME;
							l_objMM.m_objMail.UnRead = true;
						}
					}
					#region Processing the Emails
					l_objMailID = new MailID(m_objMailbox.m_objMailboxID.m_strReaderID,
						m_objMailbox.m_objMailboxID.m_strMailboxID, l_folderId.m_strFolderID, l_strFileName);
					Boolean l_bIsProcessed = false;
					// A missing file does not stop processing. It only marks the mail improper, so
					// it is recorded as invalid afterwards.
					if (!File.Exists(l_strEMLPath))
					{
						m_objLogFile.LogInformation("readEmailData :: Emailfile is not exists for a uid");
						l_objReceiveParams.isMailProper = false;
					}
					TORTEZA.SysMessagingItems.Mail l_objMail = ProcessMail(l_strEMLPath, l_strFolderPath, l_objMailID, true,
																		null, m_downLoadParams.DownloadOnlyHeaders,
																		l_objMM, out l_bIsProcessed, l_objReceiveParams.isMailProper, l_strUid);
					// l_bIsProcessed is true for a mail that ProcessMail accepted. The mail goes to
					// eventMailFound only when that flag is true, a Mail object exists, the process
					// is not stopped, and both receive flags are true.
					if ((eventMailFound != null) && (l_bIsProcessed) && (l_objMail != null) && !m_bStopProcess && l_objReceiveParams.isMailProper && l_objReceiveParams.result)
					{
						m_objLogFile.LogInformation(CLASS_NAME + "readEmailData :: Proper mail");
						lock (eventMailFound)
						{
							eventMailFound(l_objMail);
						}

						m_objLogFile.LogInformation(CLASS_NAME + "readEmailData :: emailitem count increased");
						String l_strUniqueID = l_objMailID.GetUniqueID();
						if (m_InvalidMailList != null) lock (m_InvalidMailList) if (m_InvalidMailList.ContainsKey(l_strUniqueID))
						{
							m_InvalidMailList.Remove(l_strUniqueID);
							l_strUniqueID = null;
						}
					}
					else
						l_bIsProcessed = false;//evenif the downloaded mail is improper or retry failed keep this flag false;
					#region adding improper mails to invalid maillist
					// A mail is recorded as invalid when the receive step marked it improper or
					// processing failed, but only if ProcessMail still returned a Mail object. A
					// duplicate unique ID is ignored, so the first recorded info is kept.
					if ((!l_objReceiveParams.isMailProper || !l_bIsProcessed) && (l_objMail != null))
					{//Add improper mails to invalid maillist
						ImproperMailInfo l_objInfo = new ImproperMailInfo();
						String l_strUniqueID = null;
						try
						{
							l_objInfo.EMLPath = l_objMail.m_strEMLFilePath;
							l_objInfo.Subject = l_objMail.Subject;
							l_objInfo.UID = l_strUid;
							l_objInfo.FolderName = l_strFolderName;
							l_objInfo.FolderId = l_folderId;
							l_objInfo.FolderPath = l_objMail.m_strFolderPath;
							l_strUniqueID = l_objMailID.GetUniqueID();
							lock (m_InvalidMailList) if (!m_InvalidMailList.ContainsKey(l_strUniqueID))
							{
								m_objLogFile.LogError("readEmailData :: adding invlaid mail to invlaid xml with uniqueid=" + l_strUniqueID, "", "folder Name=" + l_strFolderName);
								m_InvalidMailList.Add(l_strUniqueID, l_objInfo);
								l_strUniqueID = null;
							}
						}
						catch (Exception ex)
						{
							m_objLogFile.LogError(CLASS_NAME, "readEmailData :: [AddUidInvalidList]=", ex);
						}
					}
					#endregion
					#region last downloaded Uid
					//Incrementing the last downloaded Uid
					if (m_folderList.ContainsKey(l_folderId.m_strFolderID) && l_bIsProcessed)
					{
						m_folderList[l_folderId.m_strFolderID].LastDownloadedUID = l_strUid;
					}
					#endregion
					#endregion
				}
				catch (Exception ex)
				{
					m_objLogFile.LogError(CLASS_NAME, "readEmailData :: [ChilkatStingtoXLS.WriteRow] Problems after parsing =>", ex);
					//Problems handling or parsing the eml so adding to the InvalidUids
					AddUidInvalidList(l_strFolderName, l_folderId, l_strEMLPath, l_objMailID, l_strUid);
				}
				#endregion
			}
			catch (Exception ptex)
			{
				m_objLogFile.LogError(CLASS_NAME, "readEmailData", ptex);
			}
			finally
			{
				// This runs on every exit, including the early returns above. It decrements the
				// worker count and signals the waiting side, so a waiter never blocks on a thread
				// that has already finished.
				Interlocked.Decrement(ref m_intThreadCounter);
				// The event is only set here, never reset, so whoever waits on it is expected to
				// recheck m_intThreadCounter itself.
				m_ManualResetEvent.Set();
			}
		}
		/// <summary>
		/// Adding the invlaid mail to invalid maillist
		/// </summary>
		/// <param name="folderName"></param>
		/// <param name="p_folderId"></param>
		/// <param name="EmlFileName"></param>
		/// <param name="mailid"></param>
		/// <param name="uid"></param>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		void AddUidInvalidList(string folderName, FolderID p_folderId, string EmlFileName, MailID mailid, string uid)
		{
			ImproperMailInfo l_objInfo = new ImproperMailInfo();
			String l_strUniqueID = null;
			try
			{
				l_objInfo.EMLPath = EmlFileName;
				l_objInfo.UID = uid;
				l_objInfo.FolderName = folderName;
				l_objInfo.FolderId = p_folderId;
				// The folder name is also stored as the folder path, since no path is available to
				// this method.
				l_objInfo.FolderPath = folderName;
				l_strUniqueID = mailid.GetUniqueID();
				// The invalid list is locked here because worker threads add to it at the same
				// time.
				lock (m_InvalidMailList)
				{
					if (!m_InvalidMailList.ContainsKey(l_strUniqueID))
					{
						m_InvalidMailList.Add(l_strUniqueID, l_objInfo);
						l_strUniqueID = null;
						m_objLogFile.LogInformation("[AddUidInvalidList]::adding invlaid mail to invlaid xml at catch");
					}
				}
			}
			catch (Exception ex)
			{
				m_objLogFile.LogError(CLASS_NAME, "[readEmailData][AddUidInvalidList]", "::FolderName", ex);
			}
		}
		#endregion
		
		/// <summary>
		/// Tries to connection when connection failed
		/// </summary>
		/// <param name="sslStream"></param>
		/// <returns></returns>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		Boolean RETRY_Connection(ref SslStream sslStream)
		{
			bool l_bReturn = false;
			try
			{
				if (m_bStopProcess)
				{
					LastErrorCode = ErrorCode_Messages.UserStopped;
					return false;
				}
				// No reconnect is attempted after an authentication or credential error.
				if (LastErrorCode == ErrorCode_Messages.Authentication_Error || LastErrorCode == ErrorCode_Messages.UserNameOrPasswordError)
					return false;

				if (m_bInternetConnection == false) return false;

				m_objLogFile.LogInformation(CLASS_NAME + "RETRY_Connection==");

				if (!InternetConnectionCheck())
				{
					m_objLogFile.LogInformation(CLASS_NAME + "retryConnection :: Exit by SIG_TERM_WEBMAILREADER signal.");
					return false;
				}

				if (m_bStopProcess)
				{
					LastErrorCode = ErrorCode_Messages.UserStopped;
					return false;
				}
				// This rebuilds m_tcpClient, the shared client checked by readEmailData. The
				// stream read timeout here is 180 s.
				CreateTcpClient(1);
				if (isUse_Max_Value)
					m_tcpClient.ReceiveTimeout = 60000;
				else
					m_tcpClient.ReceiveTimeout = RECEIVE_TIMEOUT;
				sslStream = new System.Net.Security.SslStream(m_tcpClient.GetStream());
				sslStream.ReadTimeout = 180000;


				if (AuthenticateAndLogin(ref  sslStream)) l_bReturn = true;

				if (l_bReturn)
				{
					// Set followed by Reset releases the threads waiting at that moment, then
					// leaves the event unset for later waits.
					if (m_ManualResetTCP != null)
					{
						m_ManualResetTCP.Set();
						m_ManualResetTCP.Reset();
					}
				}
			}
			catch (Exception ex)
			{
				m_objLogFile.LogError(CLASS_NAME, "retryConnection :: Retry on 143 due to connection problem on 993.", ex);
			}
			m_objLogFile.LogInformation(CLASS_NAME + "RETRY_Connection RETRY_Connection==");
			return l_bReturn;
		}
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		Boolean retryConnection(String folderName, ref SslStream sslStream)
		{
			ReceiveResponseParams l_objReceiveParams = null;
			try
			{
				if (m_bStopProcess)
				{
					LastErrorCode = ErrorCode_Messages.UserStopped;
					return false;
				}
				m_objLogFile.LogInformation(CLASS_NAME + "retryConnection :: " + "Retrying for connection due to connection problem.");

				// A new IMAP session starts with no folder selected, so the folder is selected
				// again before any fetch. The result of that select is the result of the whole
				// retry.
				if (RETRY_Connection(ref sslStream))
				{
					#region Set For that Folder

					l_objReceiveParams = new ReceiveResponseParams();
					l_objReceiveParams.command = TORTEZA.WebMailReader.Strings.select + folderName + "\r\n";
					l_objReceiveParams.ssl = sslStream;
					l_objReceiveParams.bAppendDataTofile = false;
					receiveResponse(l_objReceiveParams);
					return l_objReceiveParams.result;
					#endregion
				}
				return false;
			}
			catch (Exception ex)
			{
				m_objLogFile.LogError(CLASS_NAME, "retryConnection :: Retry on 143 due to connection problem on 993.", ex);
			}
			m_objLogFile.LogInformation(CLASS_NAME +"retryConnection :: " + "Retrying for connection compeleted.");
			return l_objReceiveParams.result;
		}
		/// <summary>
		/// Retries the downloading due to problem in receiving data or connection
		/// </summary>
		/// <param name="uid"></param>
		/// <param name="folderName"></param>
		/// <param name="EmlFileName"></param>
		/// <param name="p_tcpClient"></param>
		/// <param name="sslStream"></param>
		/// <returns></returns>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		ReceiveResponseParams retryDownloading(String uid, String folderName, String EmlFileName, ref TcpClient p_tcpClient, ref SslStream sslStream)
		{
			ReceiveResponseParams l_objReceiveParams = null;
			try
			{
				Boolean l_IsRetried = false;
				// A connection that is still usable is reused. Only a broken one triggers a full
				// reconnect and login.
				if (p_tcpClient.Connected && sslStream != null && sslStream.CanRead && sslStream.CanWrite)
					l_IsRetried = true;
				else
					l_IsRetried = RETRY_Connection(ref sslStream);

				if (l_IsRetried)
				{
					#region Select the folder
					l_objReceiveParams = new ReceiveResponseParams();
					l_objReceiveParams.command = TORTEZA.WebMailReader.Strings.select + folderName + "\r\n";
					l_objReceiveParams.ssl = sslStream;
					l_objReceiveParams.bAppendDataTofile = false;
					receiveResponseForEmail(ref p_tcpClient, l_objReceiveParams);
					// If the select fails, the same params object is returned with result false
					// and no fetch is sent.
					if (!l_objReceiveParams.result) return l_objReceiveParams;
					#endregion
					#region Further download
					// The params object from the select is reused, so its fields are overwritten
					// for the body fetch. Null is returned when reconnecting fails.
					l_objReceiveParams.command = TORTEZA.WebMailReader.Strings.FETCH_BODY_CORUID + uid + TORTEZA.WebMailReader.Strings.END_Bodypeek;
					l_objReceiveParams.ssl = sslStream;
					l_objReceiveParams.bAppendDataTofile = true;
					l_objReceiveParams.fileName = EmlFileName;
					l_objReceiveParams.f_uid = uid;
					receiveResponseForMailMessage(ref p_tcpClient, l_objReceiveParams);
					#endregion
					return l_objReceiveParams;
				}
			}
			catch (Exception ex)
			{
				m_objLogFile.LogError(CLASS_NAME, "readEmailData :: retryReceive ReceiveEmail Body=", ex);
			}
			return l_objReceiveParams;
		}
		/// <summary>
		/// Applying date filter before downncloading the mail
		/// </summary>
		/// <param name="sslStream"></param>
		/// <param name="uid"></param>
		/// <returns></returns>
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		Boolean ApplyDateFilterBeforeDownloading(SslStream sslStream, string uid)
		{
			m_objLogFile.LogInformation(CLASS_NAME + "::ApplyDateFilterBeforeDownloading");
			ReceiveResponseParams l_objReceiveParams = null;
			String l_strStaticData = null;
			Email p_objEmail = null;
			Boolean isEMailwithInDateRange = false;
			try
			{
				l_objReceiveParams = null;
				l_objReceiveParams = new ReceiveResponseParams();
				l_objReceiveParams.command = TORTEZA.WebMailReader.Strings.FETCH_CORUID + uid + TORTEZA.WebMailReader.Strings.HEADERS_PEEK;
				l_objReceiveParams.ssl = sslStream;
				l_objReceiveParams.bAppendDataTofile = false;
				l_strStaticData = receiveResponse(l_objReceiveParams);
				// If the header fetch fails, the mail counts as out of range and the caller skips
				// it.
				if (!l_objReceiveParams.result) return isEMailwithInDateRange;
				p_objEmail = new Email();
				p_objEmail.SetFromMimeText(ImapLiteral(l_strStaticData) ?? l_strStaticData);
				if (!String.IsNullOrEmpty(m_downLoadParams.FromFilterDate) && !String.IsNullOrEmpty(m_downLoadParams.ToFilterDate))
				{
					DateTime l_dtFromDateFilter = Convert.ToDateTime(m_downLoadParams.FromFilterDate);
					DateTime l_dtToDateFilter = Convert.ToDateTime(m_downLoadParams.ToFilterDate);
					// Both bounds are inclusive, and only the date part of the mail's local date
					// is compared. A mail sent late on the To day still passes.
					if (l_dtFromDateFilter <= p_objEmail.LocalDate.Date && p_objEmail.LocalDate.Date <= l_dtToDateFilter)
						isEMailwithInDateRange = true;
					else
					{
						m_objLogFile.LogInformation(CLASS_NAME + "ApplyDateFilterBeforeDownloading :: Email is not with in date range");
						isEMailwithInDateRange = false;
					}
				}
			}
			catch (Exception ex)
			{
				m_objLogFile.LogError(CLASS_NAME, "readEmailData :: Problem while receiving header of the email to apply date filter.", ex);
			}
			l_objReceiveParams = null;
			l_strStaticData = null;
			if (p_objEmail != null)
			{
				p_objEmail.Dispose();
				p_objEmail = null;
			}
			m_objLogFile.LogInformation(CLASS_NAME + "::ApplyDateFilterBeforeDownloading");
			return isEMailwithInDateRange;
		}
		[MethodImplAttribute(MethodImplOptions.NoInlining)]
		String deleteTheMailAfterDownloadComplete(SslStream sslStream, string uid)
		{
			m_objLogFile.LogInformation(CLASS_NAME + "::deleteTheMailAfterDownloadComplete");
			ReceiveResponseParams l_objReceiveParams = null;
			String l_strStaticData = null;
			String l_strDeleted = null;
			try
			{
				l_objReceiveParams = null;
				l_objReceiveParams = new ReceiveResponseParams();
				l_objReceiveParams.command = TORTEZA.WebMailReader.Strings.STORE_UID + uid + TORTEZA.WebMailReader.Strings.DELETED_FLAG;
				l_objReceiveParams.ssl = sslStream;
				l_objReceiveParams.bAppendDataTofile = false;
				l_strStaticData = receiveResponse(l_objReceiveParams);

				// Once the deleted flag is stored, a UID expunge removes that one mail.
				if (l_objReceiveParams.result)
				{
					l_objReceiveParams = null;
					l_objReceiveParams = new ReceiveResponseParams();
					l_objReceiveParams.command = TORTEZA.WebMailReader.Strings.UID_EXPUNGE + uid + TORTEZA.WebMailReader.Strings.END_EXPUNGE;
					l_objReceiveParams.ssl = sslStream;
					l_objReceiveParams.bAppendDataTofile = false;
					l_strStaticData = receiveResponse(l_objReceiveParams);
				}

				//For aol When connection closed after complete the downloading retry that case and complete with out committing
				if (l_objReceiveParams.isForceFullyCloseConnection)
				{
					Boolean isReconnected = false;
					// At most RETRY_DOWNLOADING_COUNT reconnects are tried. The first success ends
					// the loop.
					for (int i = 0; i < RETRY_DOWNLOADING_COUNT; i++)
					{
						if (RETRY_Connection(ref sslStream))
						{
							isReconnected = true;
							break;
						}
					}
					l_objReceiveParams = null;
					l_objReceiveParams = new ReceiveResponseParams();
					l_objReceiveParams.command = TORTEZA.WebMailReader.Strings.STORE_UID + uid + TORTEZA.WebMailReader.Strings.DELETED_FLAG;
					l_objReceiveParams.ssl = sslStream;
					l_objReceiveParams.bAppendDataTofile = false;
					// The deleted flag is sent again only after a successful reconnect, and no
					// expunge follows it.
					if (isReconnected)
					{
						l_strStaticData = receiveResponse(l_objReceiveParams);
					}
				}
			}
			catch (Exception ex)
			{
				m_objLogFile.LogError(CLASS_NAME, "deleteTheMailAfterDownloadComplete :: exception raised during deleting mail after download complete.", ex);
			}
			l_objReceiveParams = null;
			l_strStaticData = null;
			m_objLogFile.LogInformation(CLASS_NAME + "::deleteTheMailAfterDownloadComplete");
			return l_strDeleted;
		}
	}
}
