using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using TORTEZA.Export.WriterCommon;
using TORTEZA.MailExaminerCommon;
using TORTEZA.Reader;
using TORTEZA.SysMessagingItems;
using TORTEZA.WebMailReader;
using TORTEZA.Writer;
using MailBackup.Common;

namespace MailBackup.Model
{
    /// <summary>
    /// Manager's bridge to the IMAP reader (CloudMailReader): builds it from the login and the
    /// server settings, drives scan, download, pause, logout and resume, and relays the reader's
    /// mails and folders as its own events. The IMAP reader has no source for calendar, contact,
    /// task, note or document items: those steps report nothing found.
    /// </summary>
    internal class ReadingManager
    {
        #region Members
        private const string CLASS_NAME = "ReadingManager";
        /// <summary>
        /// Access key the reader checks in its constructors.
        /// </summary>
        private const string READER_KEY = "teJFBTomngkTAbBLuZWG";
        private ViewDTO m_ObjViewDTO = null;
        private CloudMailReader m_ObjCloudReader = null;
        /// <summary>
        /// UIDs to skip in the folder GetFolderItems is downloading (null: ask Manager).
        /// </summary>
        private List<string> m_LstSkipUids = null;
        #endregion

        #region Events
        internal delegate void ItemFound(object p_ItemObj);
        internal event ItemFound OnItemFound;

        internal delegate void FolderObjectFound(object p_FolderObj);
        internal event FolderObjectFound OnFolderObjectFound;

        internal delegate void OtherItemFound(int p_iItemCount, DOWNLOAD_TYPE p_enmDownload_Type);
        internal event OtherItemFound OnOtherItemFound;

        internal delegate void OnUpdatePstFolder(Folder p_ObjFolder);
        internal event OnUpdatePstFolder OnUpdatePstFolders;

        internal delegate bool OnUpdatePstItem(CreateParams p_CreateParams, Folder p_ObjFolder);
        internal event OnUpdatePstItem OnUpdatePstItems;

        internal delegate void CurrDownloadFolder(object p_objEntry);
        internal event CurrDownloadFolder OnCurrentFolder;

        internal delegate void AfterDownloadFolder();
        internal event AfterDownloadFolder OnAfterDownloadFolder;

        internal delegate void Status(string p_strStatus);
        internal event Status OnStatus;

        internal delegate void DownloadCompleted();
        internal event DownloadCompleted OnDownloadCompleted;

        internal delegate Dictionary<string, List<string>> GetDownloadedUIDListForFolderPath(string p_strFolderPath);
        internal event GetDownloadedUIDListForFolderPath eGetDownloadedUIDListForFolder;
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal ReadingManager(ViewDTO p_ObjViewDTO)
        {
            m_ObjViewDTO = p_ObjViewDTO;
            // The reader logs from its constructors on: it writes to the program's log.
            CloudMailReader.m_objLogFile = MessageConst.m_ExceptionLogger;
        }

        #region Reader set-up
        /// <summary>
        /// New reader for the login, on AppSettings.ImapServerName / PortNumber.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void IntializeReader(string p_strUserName, string p_strPassword, bool p_bIsEmailSelect)
        {
            try
            {
                CreateCloudParams f_objParams = new CreateCloudParams();
                f_objParams.HostName = AppSettings.ImapServerName;
                f_objParams.PortNumber = Convert.ToInt32(AppSettings.PortNumber);
                f_objParams.UserName = p_strUserName;
                f_objParams.Password = p_strPassword;
                f_objParams.m_strDestinationPath = MailBackup.Common.Common.TempFolderPath;
                f_objParams.m_IsDemoVersion = Constants.IsDemoVersion;
                SetReader(new CloudMailReader(f_objParams, READER_KEY));
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError(CLASS_NAME, "IntializeReader", ex);
            }
        }

        /// <summary>
        /// Reader restored from the state file getSerializePath wrote.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void IntializeReader(string p_strDeserializePath)
        {
            try
            {
                CreateParam f_objParams = new CreateParam();
                f_objParams.m_strDeSerialiseFilePath = p_strDeserializePath;
                f_objParams.m_IsDemoVersion = Constants.IsDemoVersion;
                SetReader(new CloudMailReader(f_objParams, READER_KEY));
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError(CLASS_NAME, "IntializeReader(string)", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetReader(CloudMailReader p_ObjReader)
        {
            m_ObjCloudReader = p_ObjReader;
            m_ObjCloudReader.eGetMail += new MailFound(CloudReader_MailFound);
            m_ObjCloudReader.eGetFolder += new FolderFound(CloudReader_FolderFound);
            m_ObjCloudReader.eventNetWorkFailure += new TORTEZA.Reader.Reader2.ICloudReader.NetworkFailure(CloudReader_NetworkFailure);
            m_ObjCloudReader.GetDownloadedUIDListForFolder += new TORTEZA.Reader.Reader2.ICloudReader.GetDownloadedUIDListForFolder(CloudReader_GetDownloadedUIDListForFolder);
        }
        #endregion

        #region Reader event handlers
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CloudReader_MailFound(Mail p_objMail)
        {
            if (OnItemFound != null)
                OnItemFound(p_objMail);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CloudReader_FolderFound(Folder p_objFolder)
        {
            if (OnFolderObjectFound != null)
                OnFolderObjectFound(p_objFolder);
        }

        /// <summary>
        /// The reader reports 1 when the connection is lost and 0 when it is back.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CloudReader_NetworkFailure(int p_iOffline)
        {
            if (OnStatus != null)
                OnStatus(p_iOffline == 1 ? DownloadStatus.Disconnected.ToString() : DownloadStatus.Connected.ToString());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Dictionary<string, List<string>> CloudReader_GetDownloadedUIDListForFolder(string p_strFolderPath)
        {
            try
            {
                if (m_LstSkipUids != null)
                {
                    Dictionary<string, List<string>> f_Dic = new Dictionary<string, List<string>>();
                    f_Dic.Add(p_strFolderPath, m_LstSkipUids);
                    return f_Dic;
                }
                if (eGetDownloadedUIDListForFolder != null)
                    return eGetDownloadedUIDListForFolder(p_strFolderPath);
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError(CLASS_NAME, "CloudReader_GetDownloadedUIDListForFolder", ex);
            }
            return null;
        }
        #endregion

        #region Mail
        /// <summary>
        /// Logs in and lists the mailbox's folders (each raised as OnFolderObjectFound).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool Scan(string p_strUserName)
        {
            try
            {
                DownloadParams f_objParams = new DownloadParams();
                f_objParams.m_objScanType = ScanType.Supporting_File;
                f_objParams.IsIncludeFolders = false;
                f_objParams.IncludeFoldrList = new List<string>();
                return m_ObjCloudReader.Scan(f_objParams);
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError(CLASS_NAME, "Scan", ex);
                return false;
            }
        }

        /// <summary>
        /// Downloads one folder within the filter's dates, skipping the given UIDs; each mail is
        /// raised as OnItemFound.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal uint GetFolderItems(string p_strUserName, FolderID p_objFolderID, Filter p_objFilter, List<string> p_LstSkipUids)
        {
            try
            {
                CloudGetParams f_objParams = new CloudGetParams();
                if (p_objFilter.f_DtFromDate != DateTime.MinValue)
                {
                    f_objParams.FromFilterDate = p_objFilter.f_DtFromDate.ToString();
                    f_objParams.ToFilterDate = p_objFilter.f_DtToDate.ToString();
                }
                f_objParams.IsDeleteTheServerMails = p_objFilter.f_bIsDeleteAfterDownload;
                f_objParams.DownloadOnlyHeaders = false;
                f_objParams.IsUseTimeSloatThrottleList = false;
                // The licence decision made at Start caps the download (the reader was built at sign-in).
                m_ObjCloudReader.m_IsDemo = Constants.IsDemoVersion;
                m_LstSkipUids = p_LstSkipUids;
                return m_ObjCloudReader.GetFolderItems(f_objParams, p_objFolderID);
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError(CLASS_NAME, "GetFolderItems", ex);
                return 0;
            }
            finally
            {
                m_LstSkipUids = null;
            }
        }

        /// <summary>
        /// 1 = network error, 2 = success, 3 = login page error, 4 = authentication error,
        /// 5 = stopped by the user, 0 = other.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int GetLastErrorCode()
        {
            try
            {
                string f_strMessage = null;
                int f_iCode = m_ObjCloudReader.GetLastErrorCode(out f_strMessage);
                if (!string.IsNullOrEmpty(f_strMessage))
                    MessageConst.m_ExceptionLogger.LogInformation(CLASS_NAME + "::GetLastErrorCode::" + f_iCode + "::" + f_strMessage);
                return f_iCode;
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError(CLASS_NAME, "GetLastErrorCode", ex);
                return 0;
            }
        }

        /// <summary>
        /// Retries the mails that came down damaged; returns those still failing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal ArrayList GetSkippedMailList()
        {
            try
            {
                return m_ObjCloudReader.GetSkippedMailList();
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError(CLASS_NAME, "GetSkippedMailList", ex);
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void Logout()
        {
            try
            {
                m_ObjCloudReader.LOGOUT();
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError(CLASS_NAME, "Logout", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DeleteServerMails()
        {
            try
            {
                m_ObjCloudReader.DeleteServerMails();
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError(CLASS_NAME, "DeleteServerMails", ex);
            }
        }

        /// <summary>
        /// Thread body: true stops the reader's download, false lets it run again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void PauseDownloading(object p_objIsPause)
        {
            try
            {
                if ((bool)p_objIsPause)
                {
                    m_ObjCloudReader.StopProcess();
                    if (OnStatus != null)
                        OnStatus(DownloadStatus.Paused.ToString());
                }
                else
                {
                    m_ObjCloudReader.Reset();
                    if (OnStatus != null)
                        OnStatus(DownloadStatus.Connected.ToString());
                }
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError(CLASS_NAME, "PauseDownloading", ex);
            }
        }

        /// <summary>
        /// Saves the reader's state to a new file under Cache beside the program and returns its
        /// path (empty when it could not be saved).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string getSerializePath(string p_strUserName)
        {
            try
            {
                string f_strFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Cache");
                Directory.CreateDirectory(f_strFolder);
                string f_strPath = Path.Combine(f_strFolder, p_strUserName + "_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".dat");
                // A resume continues only the folders chosen for the run.
                List<Folder> f_LstFolders = m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders;
                if (f_LstFolders != null && f_LstFolders.Count > 0)
                    m_ObjCloudReader.KeepFoldersForResume(f_LstFolders.ConvertAll(f => f.m_objFolderID.m_strFolderID));
                if (m_ObjCloudReader.Serialize(f_strPath))
                    return f_strPath;
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError(CLASS_NAME, "getSerializePath", ex);
            }
            return string.Empty;
        }

        /// <summary>
        /// Resumed run: downloads what the restored reader has left, then reports completion.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ScanFolderItems()
        {
            try
            {
                m_ObjCloudReader.Resume();
                if (!Constants.IsPause && OnDownloadCompleted != null)
                    OnDownloadCompleted();
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError(CLASS_NAME, "ScanFolderItems", ex);
            }
        }
        #endregion

        #region Other item types (no source in the IMAP reader)
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CreateICSFile(string p_strUserName, string p_strDestPath, bool p_bIsPst, bool p_bIsPdf, string p_strPassword, ViewDTO p_ObjViewDTO)
        {
            NoItemsOfType("Calendar", DOWNLOAD_TYPE.CALENDER, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CreateVCard(string p_strUserName, string p_strDestPath, bool p_bIsPst, bool p_bIsPdf, string p_strPassword)
        {
            NoItemsOfType("Contacts", DOWNLOAD_TYPE.CONTACT, true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CreateTasks(string p_strUserName, string p_strDestPath, bool p_bIsPst, bool p_bIsPdf, string p_strPassword)
        {
            NoItemsOfType("Task", DOWNLOAD_TYPE.TASK, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CreateNotes(string p_strUserName, string p_strDestPath, bool p_bIsPst, bool p_bIsPdf, string p_strPassword)
        {
            NoItemsOfType("Notes", DOWNLOAD_TYPE.NOTES, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DownloadDocs(string p_strDestPath)
        {
            NoItemsOfType("Documents", DOWNLOAD_TYPE.DOCUMENT, true);
        }

        /// <summary>
        /// Reports zero items of the type and, for the steps the progress counts (calendar,
        /// contacts, documents), the end of the step.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NoItemsOfType(string p_strFolderName, DOWNLOAD_TYPE p_enmType, bool p_bIsProgressStep)
        {
            try
            {
                MessageConst.m_ExceptionLogger.LogInformation(CLASS_NAME + "::" + p_enmType + ":: the IMAP reader has no source for this item type");
                if (OnCurrentFolder != null)
                    OnCurrentFolder(p_strFolderName);
                if (OnOtherItemFound != null)
                    OnOtherItemFound(0, p_enmType);
                if (p_bIsProgressStep && OnAfterDownloadFolder != null)
                    OnAfterDownloadFolder();
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError(CLASS_NAME, "NoItemsOfType", ex);
            }
        }
        #endregion
    }
}
