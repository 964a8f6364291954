using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using TORTEZA.Export.WriterCommon;
using TORTEZA.MailExaminerCommon;
using TORTEZA.Reader;
using TORTEZA.SysMessagingItems;
using TORTEZA.WebMailReader;
using TORTEZA.Writer;
using MailBackup.Common;
using EWS = Microsoft.Exchange.WebServices.Data;

namespace MailBackup.Model
{
    /// <summary>
    /// Manager's bridge to the IMAP reader (CloudMailReader): builds it from the login and the
    /// server settings, drives scan, download, pause, logout and resume, and relays the reader's
    /// mails and folders as its own events. Calendar, contacts, tasks and notes come from Exchange
    /// Web Services (Common.ObjEWSService) and documents from OneDrive (Common.graphClient), both
    /// set at sign-in.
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
        /// <summary>
        /// Items asked of Exchange at a time.
        /// </summary>
        private const int EWS_PAGE_SIZE = 100;
        /// <summary>
        /// Longest file name made from an item's subject or name.
        /// </summary>
        private const int MAX_FILE_NAME = 100;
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
        internal void InitializeReader(string p_strUserName, string p_strPassword, bool p_bIsEmailSelect)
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
                MessageConst.m_ExceptionLogger.LogError(CLASS_NAME, "InitializeReader", ex);
            }
        }

        /// <summary>
        /// Reader restored from the state file getSerializePath wrote.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void InitializeReader(string p_strDeserializePath)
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
                MessageConst.m_ExceptionLogger.LogError(CLASS_NAME, "InitializeReader(string)", ex);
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

        #region Other item types (Exchange Web Services and OneDrive)
        /// <summary>
        /// Calendar items as .ics files under dest\Calendar (to the writer for PST or PDF).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CreateICSFile(string p_strUserName, string p_strDestPath, bool p_bIsPst, bool p_bIsPdf, string p_strPassword, ViewDTO p_ObjViewDTO)
        {
            SaveFolderItems(EWS.WellKnownFolderName.Calendar, DOWNLOAD_TYPE.CALENDER, p_strUserName, p_strDestPath, ".ics", p_bIsPst || p_bIsPdf, null, MailBackup.Common.Common.TempFolderPath);
            AfterProgressStep();
        }

        /// <summary>
        /// Contacts as .vcf files under dest\Contacts, or all in Contacts.vcf there when the
        /// merge option is set (to the writer for PST or PDF).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CreateVCard(string p_strUserName, string p_strDestPath, bool p_bIsPst, bool p_bIsPdf, string p_strPassword)
        {
            SaveFolderItems(EWS.WellKnownFolderName.Contacts, DOWNLOAD_TYPE.CONTACT, p_strUserName, p_strDestPath, ".vcf", p_bIsPst || p_bIsPdf, MailBackup.Common.Common.isVcardMerge ? "Contacts.vcf" : null, MailBackup.Common.Common.TempFolderPath);
            AfterProgressStep();
        }

        /// <summary>
        /// Tasks as their MIME content (.eml) under dest\Tasks; for PDF they go to the writer
        /// through dest\user.pdf\Task, which Manager removes afterwards.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CreateTasks(string p_strUserName, string p_strDestPath, bool p_bIsPst, bool p_bIsPdf, string p_strPassword)
        {
            string f_strTempPath = MailBackup.Common.Common.TempFolderPath;
            try
            {
                if (p_bIsPdf)
                {
                    f_strTempPath = p_strDestPath + "\\" + p_strUserName + ".pdf" + "\\Task";
                    Directory.CreateDirectory(f_strTempPath);
                }
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError(CLASS_NAME, "CreateTasks", ex);
            }
            SaveFolderItems(EWS.WellKnownFolderName.Tasks, DOWNLOAD_TYPE.TASK, p_strUserName, p_strDestPath, ".eml", p_bIsPst || p_bIsPdf, null, f_strTempPath);
        }

        /// <summary>
        /// Notes as their MIME content (.eml) under dest\Notes (to the writer for PST or PDF).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CreateNotes(string p_strUserName, string p_strDestPath, bool p_bIsPst, bool p_bIsPdf, string p_strPassword)
        {
            SaveFolderItems(EWS.WellKnownFolderName.Notes, DOWNLOAD_TYPE.NOTES, p_strUserName, p_strDestPath, ".eml", p_bIsPst || p_bIsPdf, null, MailBackup.Common.Common.TempFolderPath);
        }

        /// <summary>
        /// Copies the OneDrive files, folder by folder, under dest\Documents.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DownloadDocs(string p_strDestPath)
        {
            try
            {
                if (OnCurrentFolder != null)
                    OnCurrentFolder("Documents");
                if (OnOtherItemFound != null)
                    OnOtherItemFound(0, DOWNLOAD_TYPE.DOCUMENT);
                Microsoft.Graph.GraphServiceClient f_objClient = MailBackup.Common.Common.graphClient;
                DownloadDriveFolder(f_objClient, f_objClient.Me.Drive.Root.Children.Request().GetAsync().Result, Path.Combine(p_strDestPath, "Documents"), 0);
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError(CLASS_NAME, "DownloadDocs", ex);
            }
            AfterProgressStep();
        }

        /// <summary>
        /// Writes the files of a drive folder's pages into p_strDestPath and its subfolders into
        /// subfolders of it; returns the count of files so far.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int DownloadDriveFolder(Microsoft.Graph.GraphServiceClient p_objClient, Microsoft.Graph.IDriveItemChildrenCollectionPage p_objPage, string p_strDestPath, int p_iCount)
        {
            while (p_objPage != null)
            {
                foreach (Microsoft.Graph.DriveItem f_objItem in p_objPage)
                {
                    string f_strName = FileNameOf(f_objItem.Name, "Document");
                    if (f_objItem.Folder != null)
                        p_iCount = DownloadDriveFolder(p_objClient, p_objClient.Me.Drive.Items[f_objItem.Id].Children.Request().GetAsync().Result, Path.Combine(p_strDestPath, f_strName), p_iCount);
                    else if (f_objItem.File != null)
                    {
                        Directory.CreateDirectory(p_strDestPath);
                        using (Stream f_objContent = p_objClient.Me.Drive.Items[f_objItem.Id].Content.Request().GetAsync().Result)
                        using (FileStream f_objFile = File.Create(NewFilePath(p_strDestPath, Path.GetFileNameWithoutExtension(f_strName), Path.GetExtension(f_strName))))
                            f_objContent.CopyTo(f_objFile);
                        p_iCount++;
                        if (OnOtherItemFound != null)
                            OnOtherItemFound(p_iCount, DOWNLOAD_TYPE.DOCUMENT);
                    }
                }
                p_objPage = p_objPage.NextPageRequest == null ? null : p_objPage.NextPageRequest.GetAsync().Result;
            }
            return p_iCount;
        }

        /// <summary>
        /// Reads every item of an Exchange well-known folder with its MIME content and writes it to
        /// dest\folder (into p_strMergeFile there when given), or, for a writer format, hands
        /// it to the writer through a file in p_strTempPath. Counts go out as OnOtherItemFound.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveFolderItems(EWS.WellKnownFolderName p_enmFolder, DOWNLOAD_TYPE p_enmType, string p_strUserName, string p_strDestPath, string p_strExtension, bool p_bIsWriter, string p_strMergeFile, string p_strTempPath)
        {
            string f_strFolderName = p_enmFolder.ToString();
            int f_iCount = 0;
            try
            {
                if (OnCurrentFolder != null)
                    OnCurrentFolder(f_strFolderName);
                if (OnOtherItemFound != null)
                    OnOtherItemFound(0, p_enmType);
                Folder f_objFolder = null;
                if (p_bIsWriter)
                {
                    f_objFolder = new Folder(new FolderID(string.Empty, p_strUserName, f_strFolderName, FolderType.IPF_Mail), p_strUserName, p_strUserName, f_strFolderName);
                    if (OnUpdatePstFolders != null)
                        OnUpdatePstFolders(f_objFolder);
                }
                string f_strFolderPath = Path.Combine(p_strDestPath, f_strFolderName);
                EWS.ItemView f_objView = new EWS.ItemView(EWS_PAGE_SIZE);
                EWS.PropertySet f_objProperties = new EWS.PropertySet(EWS.ItemSchema.Subject, EWS.ItemSchema.MimeContent);
                EWS.FindItemsResults<EWS.Item> f_objResults;
                do
                {
                    f_objResults = MailBackup.Common.Common.ObjEWSService.FindItems(p_enmFolder, f_objView);
                    foreach (EWS.Item f_objItem in f_objResults)
                    {
                        f_objItem.Load(f_objProperties);
                        byte[] f_Content = f_objItem.MimeContent.Content;
                        string f_strName = FileNameOf(f_objItem.Subject, f_strFolderName);
                        if (p_bIsWriter)
                        {
                            string f_strTempFile = Path.Combine(p_strTempPath, f_strName + p_strExtension);
                            File.WriteAllBytes(f_strTempFile, f_Content);
                            CreateParams f_objParams = new CreateParams();
                            f_objParams.DestinationFolderPath = p_strDestPath;
                            f_objParams.DestinationFileNameWithoutExtension = f_strName;
                            f_objParams.ShortFolderPath = f_strFolderName;
                            f_objParams.TempStorageFolderPath = p_strTempPath;
                            if (OnUpdatePstItems != null && OnUpdatePstItems(f_objParams, f_objFolder))
                                f_iCount++;
                            File.Delete(f_strTempFile);
                        }
                        else
                        {
                            Directory.CreateDirectory(f_strFolderPath);
                            if (p_strMergeFile == null)
                                File.WriteAllBytes(NewFilePath(f_strFolderPath, f_strName, p_strExtension), f_Content);
                            else
                                using (FileStream f_objFile = new FileStream(Path.Combine(f_strFolderPath, p_strMergeFile), FileMode.Append))
                                {
                                    f_objFile.Write(f_Content, 0, f_Content.Length);
                                    if (f_Content.Length > 0 && f_Content[f_Content.Length - 1] != (byte)'\n')
                                        f_objFile.Write(new byte[] { (byte)'\r', (byte)'\n' }, 0, 2);
                                }
                            f_iCount++;
                        }
                        if (OnOtherItemFound != null)
                            OnOtherItemFound(f_iCount, p_enmType);
                    }
                    f_objView.Offset += f_objResults.Items.Count;
                }
                while (f_objResults.MoreAvailable);
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError(CLASS_NAME, "SaveFolderItems::" + f_strFolderName, ex);
            }
        }

        /// <summary>
        /// Ends a step the progress counts (calendar, contacts, documents).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AfterProgressStep()
        {
            if (OnAfterDownloadFolder != null)
                OnAfterDownloadFolder();
        }

        /// <summary>
        /// The name as a file name (p_strDefault when it is empty).
        /// </summary>
        private static string FileNameOf(string p_strName, string p_strDefault)
        {
            string f_strName = string.IsNullOrWhiteSpace(p_strName) ? p_strDefault : p_strName.Trim();
            foreach (char f_Char in Path.GetInvalidFileNameChars().Concat("\\/:*?\"<>|"))
                f_strName = f_strName.Replace(f_Char, '_');
            return f_strName.Length > MAX_FILE_NAME ? f_strName.Substring(0, MAX_FILE_NAME) : f_strName;
        }

        /// <summary>
        /// A path in the folder for the name that no file has yet: name, name(1), name(2), ...
        /// </summary>
        private static string NewFilePath(string p_strFolder, string p_strName, string p_strExtension)
        {
            string f_strPath = Path.Combine(p_strFolder, p_strName + p_strExtension);
            for (int i = 1; File.Exists(f_strPath); i++)
                f_strPath = Path.Combine(p_strFolder, p_strName + "(" + i + ")" + p_strExtension);
            return f_strPath;
        }
        #endregion
    }
}
