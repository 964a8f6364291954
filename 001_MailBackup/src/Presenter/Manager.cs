/*
 * Coordinates a mailbox backup run by sitting between a reading manager that fetches folders and
 * items and a writing manager that exports them. Reader events are relayed to the screen through
 * Manager's own events, and mail objects go onto a per-user Queue that a separate dequeue thread
 * drains into the writer. Writer success and failure events fill per-folder counters, and
 * DownloadComplete turns these into CSV reports once per run. An incremental SQLite-backed manager
 * records each exported mail UID per folder and format, and later hands those UIDs back so already
 * exported mails can be skipped. Pause, resume, logout and completion are coordinated through
 * flags in Constants, with the user-to-queue Hashtable doubling as the lock object.
 * ReadUserMailBox (fresh run) or CreateReaderObject (resume) must run first, because they create
 * the reader and register the queue that later calls rely on.
 */
using TORTEZA.Export.WriterCommon;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using MailBackup.Common;
using MailBackup.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace MailBackup.Presenter
{
    /// <summary>
    /// Manages classes
    /// </summary>
    internal class Manager
    {
        #region Objects
        /// <summary>
        /// Reader for the current run, replaced by ReadUserMailBox or CreateReaderObject; its
        /// events are wired right after creation by RegisterReaderManagerEvents.
        /// </summary>
        ReadingManager m_ObjReaderMang = null;
        /// <summary>
        /// Writer for the current run, rebuilt by each CreateWriterObject call; DeQueItems and the
        /// PST item handler both feed it.
        /// </summary>
        WritingManager m_ObjWriterMang = null;
        /// <summary>
        /// Maps a user name to that user's Queue of mail objects. It is also the lock object that
        /// guards enqueue, peek, dequeue, the dequeue thread's exit decision and the resume that
        /// clears the pause.
        /// </summary>
        Hashtable m_HTUserIdNQue = null;
        /// <summary>
        /// Screen state for the run, stored by ReadUserMailBox; CreateReaderObject, DeQueItems and
        /// most handlers read it, so it must be set before they run.
        /// </summary>
        ViewDTO m_ObjViewDTO = null;
        #endregion

        #region Members

        public string m_AccessToken = null;
        public string m_RefreshToken = null;
        /// <summary>
        /// Folder that receives ExportReport.csv and FailedItemsExportReport.csv; while it is empty
        /// WriteStatisticsInCSVFile writes nothing.
        /// </summary>
        private string m_DestinationPath = string.Empty;
        /// <summary>
        /// Item count per folder as first reported by the reader, keyed by the folder path with all
        /// leading backslashes removed; a later report for the same path does not change it.
        /// </summary>
        public Dictionary<string, int> m_DicFolderWiseCount = new Dictionary<string, int>();
        /// <summary>
        /// Exported email count per folder, keyed by a path with no leading "\" and exactly one
        /// trailing "\", for example "Inbox\Sub\".
        /// </summary>
        public Dictionary<string, int> m_DicFolderWiseSuccessCount = new Dictionary<string, int>();
        /// <summary>
        /// Subjects of failed items per folder, keyed like the failure counts; a repeated subject
        /// is stored again.
        /// </summary>
        public Dictionary<string, List<string>> m_DicFolderWiseFailureDetails = new Dictionary<string, List<string>>();
        /// <summary>
        /// Failed item count per folder, keyed like the success counts so both can be joined in the
        /// CSV report.
        /// </summary>
        public Dictionary<string, int> m_DicFolderWiseFailureCount = new Dictionary<string, int>();

        /// <summary>
        /// Incremental database manager; each InitIncrementalManager call replaces it with a
        /// freshly opened one.
        /// </summary>
        IncrementalBKPManager m_objBKPManager = null;
        public bool IsIncrementalBackup = false;

        /// <summary>
        /// Holds only the output format flags, copied in CreateWriterObject; the UID insert and the
        /// UID lookup read them. It is separate from the local Filter that ScanFolderList builds
        /// for the reader.
        /// </summary>
        private Filter m_ObjFilter = new Filter();
        /// <summary>
        /// The signed-in user's queue as picked up by DeQueItems; it stays null until a dequeue
        /// thread has run, and the completion waits treat null as nothing left to write.
        /// </summary>
        public Queue f_ObjQue = null;
        /// <summary>
        /// The dequeue thread StartWriterThread started last; null once it has chosen to end.
        /// </summary>
        private Thread m_objDeqThread = null;
        #endregion

        #region Public Methods

        /// <summary>
        /// event raised for item found
        /// </summary>
        /// <param name="p_objEntry"></param>
        internal delegate void CurrentDownloadFolder(object p_objEntry);
        /// <summary>
        /// Raised with a folder name or reader payload when a folder is entered, both from reader
        /// events and from FolderwiseDownload; handlers run on the raising thread.
        /// </summary>
        internal event CurrentDownloadFolder OnCurrentFolder;

        /// <summary>
        /// Event raised 
        /// </summary>
        /// <param name="p_ItemObj"></param>
        internal delegate void FolderFound(object p_ItemObj);
        /// <summary>
        /// Raised with the reader's Folder object; only while it has a subscriber are folder item
        /// counts recorded.
        /// </summary>
        internal event FolderFound OnFolderFound;

        /// <summary>
        /// Event raised 
        /// </summary>
        /// <param name="p_objEntry"></param>
        internal delegate void ItemFound(object p_objEntry);
        /// <summary>
        /// Raised with an EntryFound carrying a count, item type and the signed-in user name, for
        /// both reader and writer progress.
        /// </summary>
        internal event ItemFound OnItemFound;

        /// <summary>
        /// Event raised to indicate entry of folder
        /// </summary>
        internal delegate void DownloadFolder();
        /// <summary>
        /// Raised after a folder is finished or skipped at the demo cap, so progress can advance
        /// per folder.
        /// </summary>
        internal event DownloadFolder OnDownloadFolder;

        /// <summary>
        /// Event raised to indicate Completion of Downloading
        /// </summary>
        internal delegate void DownloadCompleted();
        /// <summary>
        /// Raised at most once per run, from DownloadComplete, after the CSV reports are written.
        /// </summary>
        internal event DownloadCompleted OnDownloadCompleted;

        /// <summary>
        /// event raised for updating status
        /// </summary>
        internal delegate void UpdateStatus(string p_DownloadStatus);
        internal event UpdateStatus OnUpdateStatus;

        /// <summary>
        /// OnFileNameChanged
        /// </summary>
        internal delegate void FileNameChanged(ExportFileInfo p_ObjExportInfo);
        /// <summary>
        /// Forwards the writer's file name change to the screen.
        /// </summary>
        internal event FileNameChanged eFileNameChanged;

        internal delegate void UpdateDestPath(string p_strChangedDestPath);
        /// <summary>
        /// Raised when ScanFolderList had to pick a numbered destination folder because the plain
        /// one already existed.
        /// </summary>
        internal event UpdateDestPath eUpdateDestPath;
        #endregion

        /// <summary>
        /// Manager class constructor, initializes members of manager class
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Manager()
        {
            // Only the queue table is created here; the reader, writer, screen state and database
            // arrive later through ReadUserMailBox, CreateReaderObject and ScanFolderList.
            m_HTUserIdNQue = new Hashtable();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriterMang_eFileNameChanged(ExportFileInfo p_ObjExportInfo)
        {
            // A subscriber's exception is logged here instead of reaching the writer that raised
            // the event.
            try
            {
                if (eFileNameChanged != null)
                    eFileNameChanged(p_ObjExportInfo);
            }
            catch (System.Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager", "WriterMang_eFileNameChanged", ex);
            }
        }

        #region Event handlers

        /// <summary>
        /// Event raised from Reader when downloading is completed
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReaderMang_OnDownloadCompleted()
        {
            // Runs on the thread that raised the reader's completion event and blocks it, polling
            // every 100 ms, until the dequeue thread has emptied the queue. With no dequeue thread
            // yet (f_ObjQue null) completion follows at once; a repeated completion is ignored by
            // DownloadComplete.
            try
            {
                if (f_ObjQue != null)
                {
                    while (f_ObjQue.Count != 0)
                    {
                        // In demo mode the wait ends, as in ScanFolderList, once the writer has
                        // stopped taking items at the cap.
                        if (IsWriterStoppedAtDemoCap())
                            break;
                        Thread.Sleep(100);
                    }
                }

                DownloadComplete();
            }
            catch (System.Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager", "ReaderMang_OnDownloadCompleted", ex);
            }
        }

        /// <summary>
        /// Event raised from Reader for update status
        /// </summary>
        /// <param name="p_StatusVal"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReaderMang_OnStatus(string p_StatusVal)
        {
            try
            {
                // Status text from the reader is passed on unchanged; a subscriber's exception is
                // logged.
                if (OnUpdateStatus != null)
                    OnUpdateStatus(p_StatusVal);
            }
            catch (System.Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager", "ReaderMang_OnStatus", ex);

            }
        }

        /// <summary>
        /// Event raised from Reader to create new folder in Pst file
        /// </summary>
        /// <param name="p_ObjFolder"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReaderMang_OnUpdatePstFolders(Folder p_ObjFolder)
        {
            // Folders for a PST are created in the writer directly, not through the queue. Unlike
            // the other handlers this one has no try/catch, so an exception from AddFolder reaches
            // the reader that raised it.
            m_ObjWriterMang.AddFolder(p_ObjFolder);
        }

        /// <summary>
        /// Event raised from Reader to create new entry in Pst file
        /// </summary>
        /// <param name="p_CreateParams"></param>
        /// <param name="p_ObjFolder"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool ReaderMang_OnUpdatePstItems(CreateParams p_CreateParams, Folder p_ObjFolder)
        {
            // A trace line is written through the error logger on every item.
            MessageConst.m_ExceptionLogger.LogError("Manager", "ReaderMang_OnUpdatePstItems", "Inside ReaderMang_OnUpdatePstItems");
            
            // PST items skip the queue: the writer's result goes straight back to the reader that
            // raised the event.
            return m_ObjWriterMang.AddItems(p_CreateParams, p_ObjFolder);
        }

        /// <summary>
        /// Event raised from Reader to add to listview
        /// </summary>
        /// <param name="p_FolderObj"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReaderMang_OnFolderFound(object p_FolderObj)
        {
            // The payload is taken to be the folder name as a string; the cast sits before the
            // try, so it is not covered by the log below.
            string f_strFolder = (string)p_FolderObj;
            try
            {
                if (OnCurrentFolder != null)
                    OnCurrentFolder(f_strFolder);
            }
            catch (System.Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager", "ReaderMang_OnFolderFound", ex);
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReaderMang_OnOtherItemFound(int p_iItemCount, DOWNLOAD_TYPE p_enmDownload_Type)
        {
            try
            {
                // Wraps the reader's count and item type with the signed-in user name;
                // m_ObjViewDTO must already be set.
                EntryFound f_ObjEntryFound = new EntryFound(p_iItemCount, p_enmDownload_Type, m_ObjViewDTO.m_ObjSysFrmLoginInfoDTO.m_strUserName);
                if (OnItemFound != null)
                    OnItemFound(f_ObjEntryFound);
            }
            catch (System.Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager", "m_ObjReaderMang_OnOtherItemFound", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReaderMang_OnItemFound(object p_ItemObj)
        {
            try
            {
                // Mail objects are only queued here; the dequeue thread writes them later, so the
                // reader does not wait on the writer.
                EnQueItems(p_ItemObj);
            }
            catch (System.Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager", "m_ObjReaderMang_OnItemFound", ex.Message);
                MessageConst.m_ExceptionLogger.LogError("Manager", "m_ObjReaderMang_OnItemFound", ex.StackTrace);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReaderMang_OnFolderObjectFound(object p_FolderObj)
        {
            try
            {
                if (OnFolderFound != null)
                {
                    // The folder is forwarded first. The count is recorded only inside this
                    // branch, so without a subscriber nothing is counted.
                    OnFolderFound(p_FolderObj);

                    Folder f_ObjFolder = (Folder)p_FolderObj;

                    if (f_ObjFolder != null)
                    {
                        // TrimStart removes every leading backslash, so "\\Inbox" and "\Inbox"
                        // share the key "Inbox"; only the first count for a key is kept.
                        string folderPath = f_ObjFolder.m_folderPath.TrimStart('\\');
                        if (!m_DicFolderWiseCount.ContainsKey(folderPath))
                        {
                            m_DicFolderWiseCount.Add(folderPath, f_ObjFolder.FolderItemCount);
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager", "m_ObjReaderMang_OnFolderObjectFound", ex.Message);
                MessageConst.m_ExceptionLogger.LogError("Manager", "m_ObjReaderMang_OnFolderObjectFound", ex.StackTrace);
            }
        }

        #endregion

        #region Writer Event handlers

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriterMang_onItemFound(Object p_Obj)
        {
            int iItemCount = 0;
            try
            {
                // The writer reports its running count as a boxed int; any other payload throws
                // here and is logged.
                iItemCount = (int)p_Obj;

                // Writer progress is always reported as the EMAIL type, whatever the item was.
                EntryFound f_ObjEntryFound = new EntryFound(iItemCount, DOWNLOAD_TYPE.EMAIL, m_ObjViewDTO.m_ObjSysFrmLoginInfoDTO.m_strUserName);
                if (OnItemFound != null)
                    OnItemFound(f_ObjEntryFound);
            }
            catch (System.Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager", "WriterMang_onItemFound", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReaderMang_OnAfterDownloadFolder()
        {
            try
            {
                // Relays the reader's end-of-folder signal to the screen.
                if (OnDownloadFolder != null)
                    OnDownloadFolder();
            }
            catch (System.Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager", "ReaderMang_OnAfterDownloadFolder ", ex);
            }
        }

        /// <summary>
        /// Event raised from Reader to add to listview
        /// </summary>
        /// <param name="p_objEntry"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReaderMang_OnCurrentFolder(object p_objEntry)
        {
            try
            {
                // Relays the reader's current-folder payload unchanged.
                if (OnCurrentFolder != null)
                    OnCurrentFolder(p_objEntry);
            }
            catch (System.Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager", "", ex);
            }
        }

        #endregion

        /// <summary>
        /// get que from hashtable
        /// </summary>
        /// <param name="p_strUserName">user name</param>
        /// <returns>returns Que</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Queue GetQue(string p_strUserName)
        {
            // A missing user and a failed lookup both give null.
            Queue f_objQue = null;
            try
            {
                // Returns null when the user has no queue. The queue is created only by ReadMailbox
                // or CreateReaderObject.
                if (m_HTUserIdNQue.ContainsKey(p_strUserName))
                {
                    f_objQue = (Queue)m_HTUserIdNQue[p_strUserName];
                }
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager", "GetQue", ex.Message);
                MessageConst.m_ExceptionLogger.LogError("Manager", "GetQue", ex.StackTrace);
            }

            return f_objQue;
        }

        #region methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void EnQueItems(object p_ItemObj)
        {
            string f_strUserName = string.Empty;
            Queue f_objQue = null;

            try
            {
                // The queue is chosen by the signed-in user name, the same key DeQueItems uses to
                // find it.
                f_strUserName = m_ObjViewDTO.m_ObjSysFrmLoginInfoDTO.m_strUserName;
                // GetQue returns null when neither ReadMailbox nor CreateReaderObject has
                // registered this user; the Enqueue below then throws, the exception is logged and
                // the item is not queued.
                f_objQue = GetQue(f_strUserName);

                // Held while enqueuing so the dequeue thread's peek, dequeue and exit decision,
                // which take the same lock, never see a half-done change.
                lock (m_HTUserIdNQue)
                {
                    f_objQue.Enqueue(p_ItemObj);
                    // A mail the reader still delivers as a pause stops the writer (DeQueItems) is
                    // written too: the reader already counts it as delivered for the resume.
                    if (Constants.IsPause && m_objDeqThread == null)
                        StartWriterThread();
                }
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager", "EnQueItems", ex.Message);
                MessageConst.m_ExceptionLogger.LogError("Manager", "EnQueItems", ex.StackTrace);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RegisterWriterManagerEvents()
        {
            try
            {
                // Each handler is removed before it is added, so a second call on the same writer
                // still leaves one subscription per event; on a new writer the removals do
                // nothing.
                m_ObjWriterMang.onItemFound -= new WritingManager.ItemFound(WriterMang_onItemFound);
                m_ObjWriterMang.eFileNameChanged -= new WritingManager.FileNameChanged(WriterMang_eFileNameChanged);

                m_ObjWriterMang.onItemExportSuccess -= new WritingManager.ItemExportSuccess(M_ObjWriterMang_onItemExportSuccess);
                m_ObjWriterMang.onItemExportFailure -= new WritingManager.ItemExportFailure(M_ObjWriterMang_onItemExportFailure);

                m_ObjWriterMang.onItemExportFailure += new WritingManager.ItemExportFailure(M_ObjWriterMang_onItemExportFailure);
                m_ObjWriterMang.onItemExportSuccess += new WritingManager.ItemExportSuccess(M_ObjWriterMang_onItemExportSuccess);

                m_ObjWriterMang.onItemFound += new WritingManager.ItemFound(WriterMang_onItemFound);
                m_ObjWriterMang.eFileNameChanged += new WritingManager.FileNameChanged(WriterMang_eFileNameChanged);
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager", "RegisterWriterManagerEvents", ex.Message);
                MessageConst.m_ExceptionLogger.LogError("Manager", "RegisterWriterManagerEvents", ex.StackTrace);
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void M_ObjWriterMang_onItemExportFailure(ItemInfo p_ObjItemInfo)
        {
            try
            {
                // The key is normalised to no leading and one trailing backslash, e.g.
                // "\\Inbox\Sub" becomes "Inbox\Sub\". Every item type is counted here, while
                // successes count only emails.
                string folderPath = p_ObjItemInfo.FolderPath.TrimStart('\\');

                if (!folderPath.EndsWith("\\"))
                {
                    folderPath += "\\";
                }

                if (m_DicFolderWiseFailureCount.ContainsKey(folderPath))
                {
                    // First failure for a folder starts the count at 1, later ones add to it.
                    m_DicFolderWiseFailureCount[folderPath]++;
                }
                else
                {
                    m_DicFolderWiseFailureCount[folderPath] = 1;
                }

                if (m_DicFolderWiseFailureDetails.ContainsKey(folderPath))
                {
                    // Each failure appends the subject, so a folder with three failures has three
                    // entries even if subjects repeat.
                    m_DicFolderWiseFailureDetails[folderPath].Add(p_ObjItemInfo.Subject);
                }
                else
                {
                    List<string> folderFailureDetails = new List<string>();
                    folderFailureDetails.Add(p_ObjItemInfo.Subject);
                    m_DicFolderWiseFailureDetails[folderPath] = folderFailureDetails;
                }
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager", " M_ObjWriterMang_onItemExportFailure", ex.Message);
                MessageConst.m_ExceptionLogger.LogError("Manager", " M_ObjWriterMang_onItemExportFailure", ex.StackTrace);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void M_ObjWriterMang_onItemExportSuccess(ItemInfo p_ObjItemInfo)
        {
            try
            {
                // Only emails are recorded in the database and counted; other exported item types
                // are ignored here.
                if (p_ObjItemInfo.Type == ItemType.Email)
                {
                    // The UID is stored before counting; its exceptions are caught inside, so a
                    // database error does not stop the count.
                    AddCompletedRecordinDataBase(p_ObjItemInfo);
                    // Same key normalisation as the failure handler, so the CSV report can match
                    // success and failure rows per folder.
                    string folderPath = p_ObjItemInfo.FolderPath.TrimStart('\\');

                    if (!folderPath.EndsWith("\\"))
                    {
                        folderPath += "\\";
                    }

                    if (m_DicFolderWiseSuccessCount.ContainsKey(folderPath))
                    {
                        m_DicFolderWiseSuccessCount[folderPath]++;
                    }
                    else
                    {
                        m_DicFolderWiseSuccessCount[folderPath] = 1;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager", " M_ObjWriterMang_onItemExportSuccess", ex.Message);
                MessageConst.m_ExceptionLogger.LogError("Manager", " M_ObjWriterMang_onItemExportSuccess", ex.StackTrace);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddCompletedRecordinDataBase(ItemInfo p_ObjItemInfo)
        {
            try
            {
                if (p_ObjItemInfo.Type == ItemType.Email)
                {
                    // The UID comes from the writer's exported entry ID; it is an empty string
                    // when the ID is null or cannot be parsed.
                    string uid = GetUIDFromEntryID(p_ObjItemInfo.ExportedEntryID);
                    Dictionary<string, string> folderPathUidDict = new Dictionary<string, string>();
                    try
                    {
                        string path = p_ObjItemInfo.FolderPath;
                        try
                        {
                            // TrimEnd and TrimStart remove every trailing and leading backslash,
                            // not just one.
                            if (path.EndsWith(@"\"))
                            {
                                path = path.TrimEnd('\\');
                            }

                            if (path.StartsWith(@"\"))
                            {
                                path = path.TrimStart('\\');
                                path = path.TrimStart('\\');
                            }


                            // Removes the "\[Gmail]" segment when it follows another segment. For
                            // example "\Account\[Gmail]\Sent\" becomes "Account\[Gmail]\Sent" and
                            // then "Account\Sent".
                            if ((path.Contains("[Gmail]")))
                            {
                                path = path.Replace("\\[Gmail]", "");
                                path = path.Trim(' ');
                            }
                        }
                        catch (Exception)
                        {
                        }
                        // One-entry dictionary from the normalised folder path to the mail's UID,
                        // the shape the insert call takes.
                        folderPathUidDict.Add(path, uid);
                        // The record is inserted once for each format flag set in m_ObjFilter, so
                        // with EML and PDF both set the UID is stored under both writer types.
                        if (m_ObjFilter.f_bisRBEML)
                            m_objBKPManager.InsertFolderTableRecords(folderPathUidDict, WriterType.EML);
                        if (m_ObjFilter.f_bisRBMBOX)
                            m_objBKPManager.InsertFolderTableRecords(folderPathUidDict, WriterType.MBOX);
                        if (m_ObjFilter.f_bisRBMSG)
                            m_objBKPManager.InsertFolderTableRecords(folderPathUidDict, WriterType.MSG);
                        if (m_ObjFilter.f_bisRBPST)
                            m_objBKPManager.InsertFolderTableRecords(folderPathUidDict, WriterType.PST);
                        if (m_ObjFilter.f_bisRBPDF)
                            m_objBKPManager.InsertFolderTableRecords(folderPathUidDict, WriterType.PDF);
                    }
                    catch (Exception ex)
                    {
                        MessageConst.m_ExceptionLogger.LogError("Manager", " AddCompletedRecordinDataBase", ex.Message);
                        MessageConst.m_ExceptionLogger.LogError("Manager", " AddCompletedRecordinDataBase", ex.StackTrace);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager", " AddCompletedRecordinDataBase", ex.Message);
                MessageConst.m_ExceptionLogger.LogError("Manager", " AddCompletedRecordinDataBase", ex.StackTrace);

            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetUIDFromEntryID(string ExportedEntryID)
        {
            string uid = string.Empty;
            try
            {
                if (ExportedEntryID != null)
                {
                    // The entry ID is parsed into a MailID and its m_strMailID is taken as the
                    // UID; a parse exception is logged and leaves the empty string.
                    MailID f_objMailID = MailID.GetMailIDObject(ExportedEntryID);
                    uid = f_objMailID.m_strMailID;
                }
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager", " GetUIDFromEntryID", ex.Message);
                MessageConst.m_ExceptionLogger.LogError("Manager", " GetUIDFromEntryID", ex.StackTrace);

            }
            return uid;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RegisterReaderManagerEvents()
        {
            try
            {
                // Each reader handler is removed before being added again, so repeated calls on
                // one reader keep a single subscription per event.
                m_ObjReaderMang.OnItemFound -= new ReadingManager.ItemFound(ReaderMang_OnItemFound);
                m_ObjReaderMang.OnFolderObjectFound -= new ReadingManager.FolderObjectFound(ReaderMang_OnFolderObjectFound);
                m_ObjReaderMang.OnOtherItemFound -= new ReadingManager.OtherItemFound(ReaderMang_OnOtherItemFound);
                m_ObjReaderMang.OnUpdatePstFolders -= new ReadingManager.OnUpdatePstFolder(ReaderMang_OnUpdatePstFolders);
                m_ObjReaderMang.OnUpdatePstItems -= new ReadingManager.OnUpdatePstItem(ReaderMang_OnUpdatePstItems);
                m_ObjReaderMang.OnCurrentFolder -= new ReadingManager.CurrDownloadFolder(ReaderMang_OnCurrentFolder);
                m_ObjReaderMang.OnAfterDownloadFolder -= new ReadingManager.AfterDownloadFolder(ReaderMang_OnAfterDownloadFolder);
                m_ObjReaderMang.OnStatus -= new ReadingManager.Status(ReaderMang_OnStatus);
                m_ObjReaderMang.OnDownloadCompleted -= new ReadingManager.DownloadCompleted(ReaderMang_OnDownloadCompleted);

                m_ObjReaderMang.OnItemFound += new ReadingManager.ItemFound(ReaderMang_OnItemFound);
                m_ObjReaderMang.OnFolderObjectFound += new ReadingManager.FolderObjectFound(ReaderMang_OnFolderObjectFound);
                m_ObjReaderMang.OnOtherItemFound += new ReadingManager.OtherItemFound(ReaderMang_OnOtherItemFound);
                m_ObjReaderMang.OnUpdatePstFolders += new ReadingManager.OnUpdatePstFolder(ReaderMang_OnUpdatePstFolders);
                m_ObjReaderMang.OnUpdatePstItems += new ReadingManager.OnUpdatePstItem(ReaderMang_OnUpdatePstItems);
                m_ObjReaderMang.OnCurrentFolder += new ReadingManager.CurrDownloadFolder(ReaderMang_OnCurrentFolder);
                m_ObjReaderMang.OnAfterDownloadFolder += new ReadingManager.AfterDownloadFolder(ReaderMang_OnAfterDownloadFolder);
                m_ObjReaderMang.OnStatus += new ReadingManager.Status(ReaderMang_OnStatus);
                m_ObjReaderMang.OnDownloadCompleted += new ReadingManager.DownloadCompleted(ReaderMang_OnDownloadCompleted);
                // The UID-list request is added without a prior removal; each call to this method
                // follows the creation of a new reader.
                m_ObjReaderMang.eGetDownloadedUIDListForFolder += new ReadingManager.GetDownloadedUIDListForFolderPath(M_ObjReaderMang_eGetDownloadedUIDListForFolder);
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager", "RegisterReaderManagerEvents", ex.Message);
                MessageConst.m_ExceptionLogger.LogError("Manager", "RegisterReaderManagerEvents", ex.StackTrace);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Dictionary<string, List<string>> M_ObjReaderMang_eGetDownloadedUIDListForFolder(string FolderPath)
        {
            Dictionary<string, List<string>> dict = new Dictionary<string, List<string>>();
            List<string> uidList = null;
            string dbTable = null;
            try
            {
                // Outside incremental mode the dictionary stays empty, which FolderwiseDownload
                // treats as no UIDs to skip.
                if (Constants.IsIncremental)
                {
                    // The checks run in the order EML, PST, MBOX, MSG, PDF and each overwrites
                    // uidList, so the last set flag wins; with EML and PDF set, the PDF list is
                    // returned.
                    if (m_ObjFilter.f_bisRBEML)
                        uidList = m_objBKPManager.GetGivenFolderPathUIDs(FolderPath, WriterType.EML);
                    if (m_ObjFilter.f_bisRBPST)
                        uidList = m_objBKPManager.GetGivenFolderPathUIDs(FolderPath, WriterType.PST);
                    if (m_ObjFilter.f_bisRBMBOX)
                        uidList = m_objBKPManager.GetGivenFolderPathUIDs(FolderPath, WriterType.MBOX);
                    if (m_ObjFilter.f_bisRBMSG)
                        uidList = m_objBKPManager.GetGivenFolderPathUIDs(FolderPath, WriterType.MSG);
                    if (m_ObjFilter.f_bisRBPDF)
                        uidList = m_objBKPManager.GetGivenFolderPathUIDs(FolderPath, WriterType.PDF);
                    // Keyed by the exact path passed in, so the caller must look it up with the
                    // same string. With no format flag set the stored list is null.
                    dict.Add(FolderPath, uidList);
                }
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager", " M_ObjReaderMang_eGetDownloadedUIDListForFolder ", ex.Message);
                MessageConst.m_ExceptionLogger.LogError("Manager", " M_ObjReaderMang_eGetDownloadedUIDListForFolder ", ex.StackTrace);
            }
            return dict;
        }
        #endregion

        /// <summary>
        /// Call a reader to read email folders.
        /// </summary>
        /// <param name="p_ObjViewDTO">view data object</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ReadUserMailBox(ViewDTO p_ObjViewDTO)
        {
            try
            {
                //Read Mailbox 
                m_ObjViewDTO = p_ObjViewDTO;
                // A new reader per call; its events are wired before ReadMailbox starts scanning
                // so no early event is missed.
                m_ObjReaderMang = new ReadingManager(m_ObjViewDTO);

                RegisterReaderManagerEvents();

                ReadThreadData f_objReadThreadData = new ReadThreadData();
                f_objReadThreadData.m_strUserName = m_ObjViewDTO.m_ObjSysFrmLoginInfoDTO.m_strUserName;
                // The credentials go only into the thread data handed to ReadMailbox; Manager does
                // not keep them in fields.
                f_objReadThreadData.m_strPassWord = m_ObjViewDTO.m_ObjSysFrmLoginInfoDTO.m_strPassword;
                // Registers the user's queue and runs the scan on this thread.
                ReadMailbox(f_objReadThreadData);

                // The incremental database is opened after the scan returns.
                InitIncrementalManager();
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager", "ReadUserMailBox", ex.Message);
                MessageConst.m_ExceptionLogger.LogError("Manager", "ReadUserMailBox", ex.StackTrace);
            }
        }

        #region  checkExportType 
        /// <summary>
        /// returns export category
        /// </summary>
        /// <param name="p_ObjViewDTO">viewdto</param>
        /// <returns>export type enum</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ExportType checkExportType(ViewDTO p_ObjViewDTO)
        {
            ExportType enmExportCategory = ExportType.EML;

            try
            {
                // The stored int is cast to the enum; EML is kept only if reading the record
                // throws, e.g. when it is null.
                enmExportCategory = (ExportType)p_ObjViewDTO.m_ObjCurrentRecord.ExportType;
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager->", "checkCategory :: ", ex.Message);
            }
            return enmExportCategory;
        }
        #endregion

        /// <summary>
        /// Call a reader to get message from mailbox.
        /// </summary>
        /// <param name="p_ObjFolderList">folders to download</param>
        /// <param name="p_ObjViewDTO">view data object</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ScanFolderList(List<Folder> p_ObjFolderList, ViewDTO p_ObjViewDTO)
        {
            string f_strPassWord = string.Empty;
            string f_strUserName = string.Empty;
            string f_strDestPathUser = string.Empty;
            bool f_bIsChanged = false;
            try
            {
                #region Read Option Selected
                // A fresh run starts unpaused and exporting; the dequeue thread keeps waiting for
                // items while IsExporting is true.
                Constants.IsPause = false;
                Constants.IsExporting = true;
                // A fresh run's record takes the login and the options chosen on the screen.
                m_ObjViewDTO.m_ObjCurrentRecord.UserName = m_ObjViewDTO.m_ObjSysFrmLoginInfoDTO.m_strUserName;
                m_ObjViewDTO.m_ObjCurrentRecord.DestinationPath = m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_strDestPath;
                m_ObjViewDTO.m_ObjCurrentRecord.IsEmailSelect = m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisEmailSelect;
                f_strUserName = m_ObjViewDTO.m_ObjCurrentRecord.UserName;

                string f_strDestPathUserTemp = m_ObjViewDTO.m_ObjCurrentRecord.DestinationPath + "\\" + m_ObjViewDTO.m_ObjCurrentRecord.UserName;

                f_strDestPathUser = GetNewDestPath(f_strDestPathUserTemp, out f_bIsChanged);
                if ((eUpdateDestPath != null) && (f_bIsChanged))
                    eUpdateDestPath(f_strDestPathUser);

                // The chosen folder goes into the options, the report path and the record; the
                // record must be updated first because CreateWriterObject reads its
                // DestinationPath.
                m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_strDestPath = m_DestinationPath = f_strDestPathUser;
                m_ObjViewDTO.m_ObjCurrentRecord.DestinationPath = f_strDestPathUser;
                // The writer and, when email is selected, the dequeue thread are set up before any
                // mail is read, so queued items are written as they arrive.
                CreateWriterObject(p_ObjViewDTO, f_strUserName, f_strDestPathUser, false);
                #endregion

                #region Get Filter
                // This Filter is local and goes to the reader; m_ObjFilter holds only the format
                // flags used for the incremental database.
                Filter f_ObjFilter = new Filter();

                f_strUserName = p_ObjViewDTO.m_ObjSysFrmLoginInfoDTO.m_strUserName;
                f_strPassWord = p_ObjViewDTO.m_ObjSysFrmLoginInfoDTO.m_strPassword;

                #region initialize filter
                f_ObjFilter.f_bisEmailSelect = p_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisEmailSelect;
                f_ObjFilter.f_bisCalendarSelect = p_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisCalendarSelect;
                f_ObjFilter.f_bisContactSelect = p_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisContactSelect;
                f_ObjFilter.f_bisDocSelect = p_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisDocSelect;
                f_ObjFilter.f_bisTaskSelect = p_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisTaskSelect;
                f_ObjFilter.f_bisNotesSelect = p_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisNotesSelect;

                f_ObjFilter.f_bisRBEML = p_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBEML;
                f_ObjFilter.f_bisRBMBOX = p_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBMBOX;
                f_ObjFilter.f_bisRBMSG = p_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBMSG;
                f_ObjFilter.f_bisRBPST = p_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBPST;
                f_ObjFilter.f_bisRBPDF = p_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBPDF;
                f_ObjFilter.f_bIsDeleteAfterDownload = p_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bIsDeleteAfterDownload;
                f_ObjFilter.f_DTThrottleVal = p_ObjViewDTO.m_ObjSysFrmThrottlingDTO.m_DTObjTimeSlot;
                f_ObjFilter.f_strDestPath = p_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_strDestPath;
                // Date bounds are set only when a time interval is chosen; otherwise the Filter
                // keeps its own defaults.
                if (p_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bIsTimeIntervals)
                {
                    f_ObjFilter.f_DtFromDate = p_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_DtFromDate;
                    f_ObjFilter.f_DtToDate = p_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_DtToDate;
                }
                #endregion

                #endregion

                #region folderwise download
                if (p_ObjFolderList == null) MessageConst.m_ExceptionLogger.LogInformation("Manager::ScanFolderList::FOLDER list is null");
                if (p_ObjFolderList.Count == 0) MessageConst.m_ExceptionLogger.LogInformation("Manager::ScanFolderList::FOLDER list count is zero");

                // Emails are read folder by folder only when selected and not paused.
                if (f_ObjFilter.f_bisEmailSelect && !Constants.IsPause)
                {
                    FolderwiseDownload(p_ObjFolderList, f_strUserName, f_ObjFilter);
                }

                // A pause holds the run here until the resume. On logout while paused, the method
                // returns before logout and before any other category is processed; a resume from
                // the history continues from the saved state.
                while (Constants.IsPause && !Constants.IsLogOut)
                    Thread.Sleep(100);
                if (Constants.IsPause)
                {
                    return;
                }

                // Runs after the folder loop and the pause wait, once the run is neither paused
                // nor logged out.
                m_ObjReaderMang.GetSkippedMailList();
                if (!Constants.IsPause)
                {
                    m_ObjReaderMang.Logout();
                    m_ObjViewDTO.m_ObjCurrentRecord.LastEmailID = "COMPLETED";
                }

                if (!Constants.IsLogOut)
                {
                    m_ObjReaderMang.Logout();
                    m_ObjViewDTO.m_ObjCurrentRecord.LastEmailID = "COMPLETED";
                }
                #endregion

                #region Calendar
                // Calendar export runs only when IsAspose is off.
                if (!Constants.IsAspose)
                {
                    if (MailBackup.Common.Common.ICS || MailBackup.Common.Common.VCF)
                    {
                        // Turning PST and PDF off here changes the shared local filter, so
                        // contacts, tasks and notes below are also exported without them.
                        f_ObjFilter.f_bisRBPST = false;
                        f_ObjFilter.f_bisRBPDF = false;

                    }
                    // Each category is downloaded when selected and not paused, then marked
                    // "Complete" in the record only if no pause or logout happened meanwhile.
                    if (f_ObjFilter.f_bisCalendarSelect && !Constants.IsPause) CalendarDownload(f_strUserName, f_strPassWord, f_strDestPathUser, f_ObjFilter.f_bisRBPST, f_ObjFilter.f_bisRBPDF, p_ObjViewDTO);
                    if (f_ObjFilter.f_bisCalendarSelect && !Constants.IsPause && !Constants.IsLogOut)
                    {
                        m_ObjViewDTO.m_ObjCurrentRecord.LastCalendarID = "Complete";
                    }
                }
                #endregion

                #region Contact
                if (f_ObjFilter.f_bisContactSelect && !Constants.IsPause) ContactDownload(f_strUserName, f_strPassWord, f_strDestPathUser, f_ObjFilter.f_bisRBPST, f_ObjFilter.f_bisRBPDF);
                if (f_ObjFilter.f_bisContactSelect && !Constants.IsPause && !Constants.IsLogOut)
                {
                    m_ObjViewDTO.m_ObjCurrentRecord.LastContactID = "Complete";
                }
                #endregion

                #region Task
                if (f_ObjFilter.f_bisTaskSelect && !Constants.IsPause) TasksDownload(f_strUserName, f_strPassWord, f_strDestPathUser, f_ObjFilter.f_bisRBPST, f_ObjFilter.f_bisRBPDF);
                if (f_ObjFilter.f_bisTaskSelect && !Constants.IsPause && !Constants.IsLogOut)
                {
                    m_ObjViewDTO.m_ObjCurrentRecord.LastTaskID = "Complete";
                }
                #endregion

                #region Notes
                if (f_ObjFilter.f_bisNotesSelect && !Constants.IsPause) NotesDownload(f_strUserName, f_strPassWord, f_strDestPathUser, f_ObjFilter.f_bisRBPST, f_ObjFilter.f_bisRBPDF);
                if (f_ObjFilter.f_bisNotesSelect && !Constants.IsPause && !Constants.IsLogOut)
                {
                    m_ObjViewDTO.m_ObjCurrentRecord.LastNotesID = "Complete";
                }
                #endregion

                #region Document
                if (f_ObjFilter.f_bisDocSelect && !Constants.IsPause) DocumentDownload(f_strDestPathUser);
                if (f_ObjFilter.f_bisDocSelect && !Constants.IsPause && !Constants.IsLogOut)
                {
                    m_ObjViewDTO.m_ObjCurrentRecord.LastDocumentID = "Complete";
                }

                // When a "<user>.pdf" folder exists, its Task subfolder and then the folder are
                // removed. Directory.Delete without the recursive flag removes only empty
                // directories and otherwise throws, which is logged below.
                if (Directory.Exists(f_strDestPathUser + "\\" + f_strUserName + ".pdf"))
                {
                    try
                    {
                        Directory.Delete(f_strDestPathUser + "\\" + f_strUserName + ".pdf" + "\\Task");
                        Directory.Delete(f_strDestPathUser + "\\" + f_strUserName + ".pdf");

                    }
                    catch (Exception ex)
                    {
                        MessageConst.m_ExceptionLogger.LogError("Manager", "ScanFolderList", ex.Message + ex.StackTrace + "\n");
                    }
                }
                #endregion

                #region DownloadFinalize
                // Finalisation is skipped on pause or logout; a paused run completes later through
                // the resumed path.
                if (!Constants.IsPause && !Constants.IsLogOut)
                {
                    if (f_ObjQue != null)
                    {
                        while (f_ObjQue.Count != 0)
                        {
                            // In demo mode the wait ends once the writer has stopped taking items
                            // at the cap (DeQueItems); the mails still in the queue stay unwritten.
                            if (IsWriterStoppedAtDemoCap())
                            {
                                break;
                            }
                            Thread.Sleep(100);
                        }
                    }

                    // A pause while the last mails are written holds the completion until the resume.
                    while (Constants.IsPause && !Constants.IsLogOut)
                        Thread.Sleep(100);
                    // DownloadComplete itself ignores a second call in the same run, so the
                    // reader's completion event and this call do not both write reports.
                    DownloadComplete();
                }
                #endregion
            }
            catch (System.Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager->", "ScanFolderList :: ", ex.Message);
            }
        }

        /// <summary>
        /// In demo mode: the writer has reached the cap and its thread has ended, so its last mail
        /// is written and reported (the count rises before the mail is reported).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsWriterStoppedAtDemoCap()
        {
            // The field is read once into a local, so the null check and IsAlive see the same
            // thread even if DeQueItems clears the field meanwhile. The check is true only in demo
            // mode once the count reaches 100 and no dequeue thread is running.
            Thread lWriter = m_objDeqThread;
            return Constants.IsDemoVersion && Constants.m_MailCount >= 100 && (lWriter == null || !lWriter.IsAlive);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DownloadComplete()
        {
            try
            {
                // The mail count is kept in the program's settings file.
                Settings.SetSettingValue("MailCount", Constants.m_MailCount.ToString());
                // A run completes once (IsComplete is set first): the reports are written, then
                // OnDownloadCompleted is raised. Nothing completes while paused.
                if (!Constants.IsPause)
                {
                    if (!Constants.IsComplete)
                    {
                        // Setting IsComplete first makes a second caller skip the block, and lets
                        // DeQueItems exit once the queue is empty.
                        Constants.IsComplete = true;
                        // Clearing IsExporting ends DeQueItems' wait on an empty queue.
                        Constants.IsExporting = false;
                        // write exportreports
                        WriteStatisticsInCSVFile();
                        if (OnDownloadCompleted != null)
                            OnDownloadCompleted();
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager->", "DownloadComplete :: ", ex.Message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteStatisticsInCSVFile()
        {
            try
            {
                // Both reports are appended, so running again into the same folder adds another
                // header and more rows.
                if (!string.IsNullOrEmpty(m_DestinationPath))
                {
                    // Header row; the rows below follow the order FolderPath, success count,
                    // failure count.
                    File.AppendAllText(m_DestinationPath + "\\ExportReport.csv", " FolderPath ,Success Count, Failed Count " + Environment.NewLine);

                    // One row per folder: a folder where every item failed gets a success count of 0.
                    foreach (string keys in m_DicFolderWiseFailureCount.Keys)
                        if (!m_DicFolderWiseSuccessCount.ContainsKey(keys))
                            m_DicFolderWiseSuccessCount[keys] = 0;
                    // One row per folder, e.g. "Inbox\" with 10 successes and 2 failures gives
                    // "Inbox\,10,2". With PDF selected the success count is halved by integer
                    // division, so 10 gives 5 and 7 gives 3.
                    foreach (string keys in m_DicFolderWiseSuccessCount.Keys)
                    {
                        try
                        {
                            if (m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBPDF)
                                File.AppendAllText(m_DestinationPath + "\\ExportReport.csv", keys + "," + (m_DicFolderWiseSuccessCount[keys] / 2).ToString() + ",");
                            else
                                File.AppendAllText(m_DestinationPath + "\\ExportReport.csv", keys + "," + m_DicFolderWiseSuccessCount[keys].ToString() + ",");

                            // Folders with no failures get a 0 in the last column.
                            if (m_DicFolderWiseFailureCount.ContainsKey(keys))
                            {
                                File.AppendAllText(m_DestinationPath + "\\ExportReport.csv", m_DicFolderWiseFailureCount[keys].ToString() + Environment.NewLine);
                            }
                            else
                            {
                                File.AppendAllText(m_DestinationPath + "\\ExportReport.csv", "0" + Environment.NewLine);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failed row is logged with its folder key and the loop goes on with
                            // the next folder.
                            MessageConst.m_ExceptionLogger.LogError("Manager->", "WriteStatisticsInCSVFile :: " + keys, ex.Message);
                        }
                    }

                    // The failure detail file is written only when at least one item failed.
                    if (m_DicFolderWiseFailureDetails != null && m_DicFolderWiseFailureDetails.Count > 0)
                    {

                        File.AppendAllText(m_DestinationPath + "\\FailedItemsExportReport.csv", "FolderPath,Subject" + Environment.NewLine);
                        foreach (string keys in m_DicFolderWiseFailureDetails.Keys)
                        {
                            foreach (var item in m_DicFolderWiseFailureDetails[keys])
                            {
                                // Each subject gets its own row followed by an empty line, since
                                // two newlines are appended.
                                File.AppendAllText(m_DestinationPath + "\\FailedItemsExportReport.csv", keys + "," + item + Environment.NewLine + Environment.NewLine);
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager->", "WriteStatisticsInCSVFile :: ", ex.Message);
            }
        }


        /// <summary>
        /// Create new destination path
        /// </summary>
        /// <param name="f_strDestPathUser">source path</param>
        /// <returns>new destination path</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetNewDestPath(string f_strDestPathUser, out bool IsChanged)
        {
            // IsChanged is true only when a numbered name had to be chosen.
            IsChanged = false;
            if (!Directory.Exists(f_strDestPathUser))
            {
                // A missing folder is created as is; CreateDirectory exceptions propagate to
                // ScanFolderList's catch.
                Directory.CreateDirectory(f_strDestPathUser);
            }
            else
            {
                IsChanged = true;
                int i = 1;
                string s = f_strDestPathUser;
                // Numbering starts at (2), since i is incremented before use, and skips names
                // taken by a folder or a file. For example, if "user1" and "user1(2)" exist,
                // "user1(3)" is created.
                while (Directory.Exists(s) || File.Exists(s))
                {
                    s = f_strDestPathUser + "(" + ++i + ")";
                }
                f_strDestPathUser = s;
                Directory.CreateDirectory(f_strDestPathUser);
            }
            return f_strDestPathUser;
        }

        /// <summary>
        /// Create writer object
        /// </summary>
        /// <param name="p_ObjViewDTO">view data object</param>
        /// <param name="p_strUserName">user name</param>
        /// <param name="p_strDestPathUser">destination path</param>
        /// <param name="p_IsResume">resume flag</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateWriterObject(ViewDTO p_ObjViewDTO, string p_strUserName, string p_strDestPathUser, bool p_IsResume)
        {
            WriteThreadData f_objWriteThreadData = null;

            try
            {
                // A new writer per run, seeded with the selected folders and the record's email
                // count; events are wired before WriteMailbox initializes it.
                m_ObjWriterMang = new WritingManager(m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders, m_ObjViewDTO.m_ObjCurrentRecord.EmailCount);
                RegisterWriterManagerEvents();

                #region Writer mailBox
                f_objWriteThreadData = new WriteThreadData();
                f_objWriteThreadData.m_strUserName = p_strUserName;
                f_objWriteThreadData.m_strDestPath = m_ObjViewDTO.m_ObjCurrentRecord.DestinationPath;
                // WriteMailbox replaces this export type with its own choice from the format
                // flags.
                f_objWriteThreadData.m_enmExportType = checkExportType(p_ObjViewDTO);
                f_objWriteThreadData.isResume = p_IsResume;
                // Runs on this thread, so the writer is initialized before the dequeue thread can
                // hand it items.
                WriteMailbox(f_objWriteThreadData);
                // The dequeue thread starts only when the record says email is selected; otherwise
                // EnQueItems starts one only while paused.
                if (m_ObjViewDTO.m_ObjCurrentRecord.IsEmailSelect)
                {
                    StartWriterThread();
                }
                #endregion

                // These flags steer the incremental UID inserts and lookups; they are copied after
                // the dequeue thread has started.
                m_ObjFilter.f_bisRBEML = p_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBEML;
                m_ObjFilter.f_bisRBMBOX = p_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBMBOX;
                m_ObjFilter.f_bisRBMSG = p_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBMSG;
                m_ObjFilter.f_bisRBPST = p_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBPST;
                m_ObjFilter.f_bisRBPDF = p_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBPDF;

                // Replaces the database manager, so on a fresh run it is opened once by
                // ReadUserMailBox and again here.
                InitIncrementalManager();

            }
            catch (System.Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager", "CreateWriterObject", ex);
            }
        }


        /// <summary>
        /// Start writer thread
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartWriterThread()
        {
            // A foreground thread, so it keeps the process alive until DeQueItems returns.
            System.Threading.Thread f_objDeqThread = new System.Threading.Thread(new ThreadStart(DeQueItems));
            // The field is set before Start so the new thread, comparing itself with the field
            // when it exits, recognises itself; EnQueItems and PauseDownloadProcess call this
            // under the queue lock.
            m_objDeqThread = f_objDeqThread;
            f_objDeqThread.Start();
        }

        /// <summary>
        /// Call Reader to download calender and create Calender file
        /// </summary>
        /// <param name="f_strUserName"></param>
        /// <param name="f_strPassword"></param>
        /// <param name="f_strDestPathUser"></param>
        /// <param name="p_bIsPst"></param>
        /// <param name="p_bIsPdf"></param>
        /// <param name="p_ObjViewDTO"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CalendarDownload(string f_strUserName, string f_strPassword, string f_strDestPathUser, bool p_bIsPst, bool p_bIsPdf, ViewDTO p_ObjViewDTO)
        {
            try
            {
                // The reader both fetches calendar entries and writes the ICS output; exceptions
                // are logged and the run goes on.
                m_ObjReaderMang.CreateICSFile(f_strUserName, f_strDestPathUser, p_bIsPst, p_bIsPdf, f_strPassword, p_ObjViewDTO);
            }
            catch (System.Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager", "CalendarDownload", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void PauseDownloadProcess(bool p_IsPause)
        {
            try
            {
                // Resuming lets the reader run again before the pause flag clears (the folder loop
                // then asks it for the rest), and starts a dequeue thread only when none is left:
                // the previous one exits once paused with an empty queue (DeQueItems).
                if (!p_IsPause)
                {
                    // The reader is released outside the lock, before the flag clears.
                    m_ObjReaderMang.PauseDownloading(false);
                    lock (m_HTUserIdNQue)
                    {
                        Constants.IsPause = false;
                        // Checked under the lock DeQueItems uses to decide its exit, so either the
                        // old thread sees the pause cleared and keeps going, or it has already
                        // cleared the field and a new one starts.
                        if (m_objDeqThread == null || !m_objDeqThread.IsAlive)
                            StartWriterThread();
                    }
                    return;
                }

                // On pause the flag is set first; DeQueItems keeps writing what is already queued
                // and exits once the queue is empty.
                Constants.IsPause = p_IsPause;
                // The reader's pause runs on its own thread so the caller is not blocked.
                Thread f_objPauseThread = new Thread(new ParameterizedThreadStart(m_ObjReaderMang.PauseDownloading));
                f_objPauseThread.Start(p_IsPause);
            }
            catch (System.Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager", "PauseDownloadProcess", ex);
            }
        }

        /// <summary>
        /// Call Reader to download contact and create vcard file
        /// </summary>
        /// <param name="f_strUserName"></param>
        /// <param name="f_strPassword"></param>
        /// <param name="f_strDestPathUser"></param>
        /// <param name="p_IsPst"></param>
        /// <param name="p_IsPdf"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ContactDownload(string f_strUserName, string f_strPassword, string f_strDestPathUser, bool p_IsPst, bool p_IsPdf)
        {
            try
            {
                // The reader fetches contacts and writes the vCard output; exceptions are logged
                // and later categories still run.
                m_ObjReaderMang.CreateVCard(f_strUserName, f_strDestPathUser, p_IsPst, p_IsPdf, f_strPassword);
            }
            catch (System.Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager", "ContactDownload", ex);
            }
        }

        /// <summary>
        /// Call Reader to download tasks and create task file
        /// </summary>
        /// <param name="f_strUserName"></param>
        /// <param name="f_strPassword"></param>
        /// <param name="f_strDestPathUser"></param>
        /// <param name="p_IsPst"></param>
        /// <param name="p_IsPdf"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void TasksDownload(string f_strUserName, string f_strPassword, string f_strDestPathUser, bool p_IsPst, bool p_IsPdf)
        {
            try
            {
                // The reader fetches tasks and writes them; exceptions are logged.
                m_ObjReaderMang.CreateTasks(f_strUserName, f_strDestPathUser, p_IsPst, p_IsPdf, f_strPassword);
            }
            catch (System.Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager", "TasksDownload", ex);
            }
        }

        /// <summary>
        /// Call Reader to download Notes and create Notes file
        /// </summary>
        /// <param name="f_strUserName"></param>
        /// <param name="f_strPassword"></param>
        /// <param name="f_strDestPathUser"></param>
        /// <param name="p_IsPst"></param>
        /// <param name="p_IsPdf"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void NotesDownload(string f_strUserName, string f_strPassword, string f_strDestPathUser, bool p_IsPst, bool p_IsPdf)
        {
            try
            {
                // The reader fetches notes and writes them; exceptions are logged.
                m_ObjReaderMang.CreateNotes(f_strUserName, f_strDestPathUser, p_IsPst, p_IsPdf, f_strPassword);
            }
            catch (System.Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager", "NotesDownload", ex);
            }
        }

        /// <summary>
        /// Call Reader to download Documents
        /// </summary>
        /// <param name="f_strDestPathUser"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DocumentDownload(string f_strDestPathUser)
        {
            try
            {
                // Documents are downloaded by the reader into the user's destination folder.
                m_ObjReaderMang.DownloadDocs(f_strDestPathUser);
            }
            catch (System.Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager", "DocumentDownload", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void CreateReaderObject(string p_strDeserializePath)
        {
            string f_strUserName = string.Empty;
            Queue f_objQue = null;

            try
            {
                // Resume path: the record, taken from the saved history, must already be in
                // m_ObjViewDTO, since the user name and destination come from it.
                f_strUserName = m_ObjViewDTO.m_ObjCurrentRecord.UserName;

                f_objQue = new Queue();

                m_ObjReaderMang = new ReadingManager(m_ObjViewDTO);
                // The global user-to-reader table is replaced before the new reader is set up.
                Constants.m_HTUserNameNReaderObj = new Hashtable();
                RegisterReaderManagerEvents();

                // Clearing leaves only this user's queue, which the Add below requires, since
                // Hashtable.Add throws on an existing key.
                m_HTUserIdNQue.Clear();
                // The reader restores its state from the serialized file before any scan.
                m_ObjReaderMang.InitializeReader(p_strDeserializePath);

                InitIncrementalManager();
                m_HTUserIdNQue.Add(f_strUserName, f_objQue);

                // The writer creation and the scan run on a worker thread, so this method returns
                // at once.
                System.ComponentModel.BackgroundWorker f_objBackWorker = new System.ComponentModel.BackgroundWorker();
                f_objBackWorker.WorkerReportsProgress = true;
                f_objBackWorker.WorkerSupportsCancellation = true;
                f_objBackWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(f_objBackWorker_DoWork);
                if (!f_objBackWorker.IsBusy)
                {
                    f_objBackWorker.RunWorkerAsync();
                }
            }
            catch (System.Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager", "CreateReaderObject", ex);
            }
        }


        /// <summary>
        /// Initialize IncrementalDatabase
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitIncrementalManager()
        {
            try
            {
                // The database lives next to the executing assembly.
                string f_strApplicationPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                m_objBKPManager = new IncrementalBKPManager();
                // CreateDatabase returns the path that the connection is opened on; the tables are
                // created only after the connection is open.
                f_strApplicationPath = m_objBKPManager.CreateDatabase("Incremental", f_strApplicationPath);
                m_objBKPManager.GetConnection(f_strApplicationPath);
                m_objBKPManager.OpenConnection();
                m_objBKPManager.createFolderPathTable();
                m_objBKPManager.createUIDTables();
            }
            catch (Exception ex)
            {
                // A failure at any step is only logged and may leave a partly set up manager in
                // m_objBKPManager.
                MessageConst.m_ExceptionLogger.LogError("Manager", " InitIncrementalManager ", ex);

            }
        }

        /// <summary>
        /// Background worker creates the writer and resumes scanning folder items
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void f_objBackWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // A resumed run starts as exporting and unpaused, like a fresh ScanFolderList run.
                Constants.IsExporting = true; Constants.IsPause = false;

                string f_strUserName = m_ObjViewDTO.m_ObjCurrentRecord.UserName;
                // The destination is taken from the record as is, without GetNewDestPath, so the
                // resumed run keeps writing into the folder it used before.
                string f_strDestPathUser = m_ObjViewDTO.m_ObjCurrentRecord.DestinationPath;
                // The reports are written to the run's destination, as after ScanFolderList.
                m_DestinationPath = f_strDestPathUser;

                // The writer is created in resume mode before the scan so the dequeue thread is
                // ready for items.
                CreateWriterObject(m_ObjViewDTO, f_strUserName, f_strDestPathUser, true);
                // Completion then comes through the reader's OnDownloadCompleted event rather than
                // from this method.
                m_ObjReaderMang.ScanFolderItems();

            }
            catch (System.Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager", "f_objBackWorker_DoWork", ex);
            }
        }

        /// <summary>
        /// Call a reader to download the emails
        /// </summary>
        /// <param name="p_ObjFolderList">folders to download</param>
        /// <param name="f_strUserName">user name</param>
        /// <param name="f_ObjFilter">filter</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FolderwiseDownload(List<Folder> p_ObjFolderList, string f_strUserName, Filter f_ObjFilter)
        {
            Folder f_objFolder = null;

            try
            {
                if (!Constants.IsPause)
                {
                    // Folders are visited in list order; index can be stepped back below to repeat
                    // one folder.
                    for (int index = 0; index < p_ObjFolderList.Count; index++)
                    {
                        try
                        {
                            f_objFolder = p_ObjFolderList[index];
                            int iLastErrorCode = 0;
                            // Waits out a pause before each folder; logout ends the wait.
                            while (Constants.IsPause && !Constants.IsLogOut)
                                Thread.Sleep(100);
                            if (!Constants.IsPause)
                            {

                                // In demo mode, once 100 mails are counted, each remaining folder
                                // only raises OnDownloadFolder and is skipped, so progress still
                                // reaches the end.
                                if (Constants.IsDemoVersion)
                                {
                                    if (Constants.m_MailCount >= 100)
                                    {
                                        if (OnDownloadFolder != null && !Constants.IsPause)
                                            OnDownloadFolder();
                                        continue;
                                    }
                                }

                                if (OnCurrentFolder != null)
                                    OnCurrentFolder(f_objFolder.m_strFolderName);
                                string strFolderPath = f_objFolder.m_folderPath;
                                // Leading and trailing "\" and the "\[Gmail]" segment are removed,
                                // as for the key stored in AddCompletedRecordinDataBase. For
                                // example, "\\Inbox\Sub\" becomes "Inbox\Sub".
                                if (strFolderPath.StartsWith(@"\"))
                                {
                                    strFolderPath = strFolderPath.TrimStart('\\');
                                    if (strFolderPath.EndsWith(@"\"))
                                    {
                                        strFolderPath = strFolderPath.TrimEnd('\\');
                                    }
                                }
                                if (strFolderPath.Contains("[Gmail]"))
                                    strFolderPath = strFolderPath.Replace("\\[Gmail]", "").Trim(' ');

                                // Called directly, not as an event, with the normalised path so
                                // the lookup key matches the one built inside it.
                                Dictionary<string, List<string>> d_FolderPath = M_ObjReaderMang_eGetDownloadedUIDListForFolder(strFolderPath);
                                // An empty dictionary (not incremental, or an error) means a null
                                // list, and the reader gets no UIDs to skip.
                                if (d_FolderPath.Count > 0)
                                {
                                    m_ObjReaderMang.GetFolderItems(f_strUserName, f_objFolder.m_objFolderID, f_ObjFilter, d_FolderPath[strFolderPath]);
                                }
                                else
                                {
                                    m_ObjReaderMang.GetFolderItems(f_strUserName, f_objFolder.m_objFolderID, f_ObjFilter, null);
                                }
                                // This stop uses the reader's own demo counter rather than
                                // Constants.m_MailCount.
                                if (Constants.IsDemoVersion && TORTEZA.WebMailReader.CloudMailReader.m_DemoMailCount >= 100)
                                    break;

                                // Blocks here while paused after the folder call; only logout
                                // breaks the wait.
                                while (Constants.IsPause)
                                {
                                    if (Constants.IsLogOut)
                                        break;
                                    Thread.Sleep(100);
                                }

                                iLastErrorCode = m_ObjReaderMang.GetLastErrorCode();
                                // A folder the pause stopped (5) is asked for again after the
                                // resume, of a reader let run again (a pause thread may stop it
                                // late); the reader skips the mails it has already delivered.
                                if (iLastErrorCode == 5 && !Constants.IsLogOut)
                                {
                                    m_ObjReaderMang.PauseDownloading(false);
                                    // Stepping back one lets the loop's increment return to the
                                    // same folder.
                                    index--;
                                    continue;
                                }

                                // OnDownloadFolder is raised unless paused or the reader reported
                                // code 1 or 4; those cases are logged with the folder name and
                                // code.
                                if (OnDownloadFolder != null && !Constants.IsPause && iLastErrorCode != 1 && iLastErrorCode != 4)
                                    OnDownloadFolder();
                                else
                                    MessageConst.m_ExceptionLogger.LogError("Manager", "FolderwiseDownload::" + f_objFolder.m_strFolderName + ":: ErroCode :: ", iLastErrorCode.ToString());
                            }
                            else
                            {
                                break;
                            }
                        }
                        catch (System.Exception ex)
                        {
                            MessageConst.m_ExceptionLogger.LogError("Manager", "FolderwiseDownload::foreach :: ", ex);
                        }
                        // Logout stops the loop after the current folder, whether it succeeded or
                        // threw.
                        if (Constants.IsLogOut)
                        {
                            break;
                        }
                    }

                    // Server deletion runs once, after the loop, only when the option is set and
                    // no pause is active.
                    if (f_ObjFilter.f_bIsDeleteAfterDownload && !Constants.IsPause)
                        m_ObjReaderMang.DeleteServerMails();
                }
            }
            catch (System.Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager", "FolderwiseDownload", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string getSerializePath(string p_strUserName, ref History p_CurrentHistory)
        {
            string f_strSerializePath = string.Empty;
            try
            {
                // Clearing IsExporting lets the dequeue thread leave its wait on an empty queue.
                Constants.IsExporting = false;
                // The reader saves its state and returns the file path, which CreateReaderObject
                // later takes to resume.
                f_strSerializePath = m_ObjReaderMang.getSerializePath(p_strUserName);

                // The last IDs of every item type go into the history.
                p_CurrentHistory.LastEmailID = m_ObjViewDTO.m_ObjCurrentRecord.LastEmailID;
                // The last IDs per category are copied from the record into the caller's history
                // object.
                p_CurrentHistory.LastContactID = m_ObjViewDTO.m_ObjCurrentRecord.LastContactID;
                p_CurrentHistory.LastCalendarID = m_ObjViewDTO.m_ObjCurrentRecord.LastCalendarID;
                p_CurrentHistory.LastDocumentID = m_ObjViewDTO.m_ObjCurrentRecord.LastDocumentID;
                p_CurrentHistory.LastTaskID = m_ObjViewDTO.m_ObjCurrentRecord.LastTaskID;
                p_CurrentHistory.LastNotesID = m_ObjViewDTO.m_ObjCurrentRecord.LastNotesID;
            }
            catch (System.Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager", "getSerializePath", ex);
            }
            return f_strSerializePath;
        }

        /// <summary>
        /// Read the folder list and status message from reader
        /// </summary>
        /// <param name="p_ObjThreadData">read thread data holding user name and password</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ReadMailbox(Object p_ObjThreadData)
        {
            string f_strUserName = string.Empty;
            string f_strPassWord = string.Empty;
            Queue f_objQue = null;
            bool f_bisEmailSelect = true;

            try
            {
                // Each call makes a new, empty queue for the user.
                f_objQue = new Queue();

                ReadThreadData f_objReadThreadData = (ReadThreadData)p_ObjThreadData;
                f_strUserName = f_objReadThreadData.m_strUserName;
                f_strPassWord = f_objReadThreadData.m_strPassWord;
                // Email reading is always requested here, whatever the options say.
                m_ObjReaderMang.InitializeReader(f_strUserName, f_strPassWord, f_bisEmailSelect);

                // The user must not have a queue yet; if one exists Add throws, the exception is
                // logged and Scan does not run. ResetUserQueue or CreateReaderObject empty the
                // table.
                m_HTUserIdNQue.Add(f_strUserName, f_objQue);
                // The scan runs after the queue is registered, so items it reports can be queued.
                m_ObjReaderMang.Scan(f_strUserName);
            }
            catch (System.Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager", "ReadMailbox", ex.Message);
                MessageConst.m_ExceptionLogger.LogError("Manager", "ReadMailbox", ex.StackTrace);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void WriteMailbox(Object p_ObjWriteThreadData)
        {
            WriteThreadData f_objWriteThreadData = null;
            string f_strUserName = string.Empty;
            string f_strDestPath = string.Empty;
            ExportType enmExportType = ExportType.EML;
            // Chosen before the try, so an exception from GetWriterType itself is caught there and
            // yields EML.
            enmExportType = GetWriterType();

            if (MailBackup.Common.Common.ICS || MailBackup.Common.Common.VCF)
            {
                // With ICS or VCF set, the writer is set up for EML whatever format was chosen.
                enmExportType = ExportType.EML;
            }

            // The record keeps the chosen type; DeQueItems reads it when deciding whether to
            // release the writer.
            m_ObjViewDTO.m_ObjCurrentRecord.ExportType = (int)enmExportType;
            try
            {
                f_objWriteThreadData = (WriteThreadData)p_ObjWriteThreadData;
                f_objWriteThreadData.m_enmExportType = enmExportType;

                f_strUserName = f_objWriteThreadData.m_strUserName;
                f_strDestPath = f_objWriteThreadData.m_strDestPath;

                // The resume flag is set on the writer before InitializeWriter is called.
                m_ObjWriterMang.m_isResume = f_objWriteThreadData.isResume;
                // PST needs at least one item category selected before the writer is initialized.
                // MSG, MBOX and PDF are always initialized. EML gets no InitializeWriter call here.
                if (enmExportType == ExportType.PST
                    && (m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisEmailSelect
                    || m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisCalendarSelect
                    || m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisContactSelect
                    || m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisNotesSelect || m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisTaskSelect))
                {
                    m_ObjWriterMang.InitializeWriter(f_strDestPath, GetWriterType(), f_strUserName, f_strDestPath);
                }
                else if (enmExportType == ExportType.MSG || enmExportType == ExportType.MBOX || enmExportType == ExportType.PDF)
                {
                    m_ObjWriterMang.InitializeWriter(f_strDestPath, GetWriterType(), f_strUserName, f_strDestPath);
                }
            }
            catch (System.Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager", "WriteMailbox", ex.Message);
                MessageConst.m_ExceptionLogger.LogError("Manager", "WriteMailbox", ex.StackTrace);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ExportType GetWriterType()
        {
            try
            {
                // Priority is PST, then MSG, then MBOX, then PDF; with MSG and PDF both set the
                // result is MSG. EML is the fallback when none is set, its own flag is not
                // checked.
                if (m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBPST)
                    return ExportType.PST;
                else if (m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBMSG)
                    return ExportType.MSG;
                else if (m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBMBOX)
                    return ExportType.MBOX;
                else if (m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBPDF)
                    return ExportType.PDF;
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager", "GetWriterType", ex.Message);
                MessageConst.m_ExceptionLogger.LogError("Manager", "GetWriterType", ex.StackTrace);

            }
            return ExportType.EML;
        }

        /// <summary>
        /// Dequeue the Transfer collection objects and call writer to 
        /// write in pst as an email object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void DeQueItems()
        {
            string f_strUserName = string.Empty;
            string f_strDestPath = string.Empty;
            object f_objItem = null;
            try
            {
                // Never set, so WaitOne below is only a 500 ms timed sleep.
                ManualResetEvent f_objThreadSleep = new ManualResetEvent(false);
                f_strUserName = m_ObjViewDTO.m_ObjSysFrmLoginInfoDTO.m_strUserName;
                // The options' destination path, which ScanFolderList sets to the chosen user
                // folder before this thread starts.
                f_strDestPath = m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_strDestPath;

                if (m_HTUserIdNQue.ContainsKey(f_strUserName))
                    f_ObjQue = (Queue)m_HTUserIdNQue[f_strUserName];

                while (true)
                {
                    try
                    {
                        if (Constants.IsDemoVersion)
                        {
                            // Demo mode stops writing once 100 mails are counted, leaving later
                            // items in the queue.
                            if (Constants.m_MailCount >= 100)
                                break;
                        }

                        // Waits while the queue is empty and the run is still exporting; an
                        // arriving item, the end of export, the demo cap or logout ends the wait.
                        while (f_ObjQue != null && f_ObjQue.Count == 0 && Constants.IsExporting)
                        {
                            if (Constants.IsDemoVersion)
                            {
                                if (Constants.m_MailCount >= 100)
                                    break;
                            }
                            if (Constants.IsLogOut)
                            {
                                break;
                            }
                            f_objThreadSleep.WaitOne(500);
                        }

                        lock (m_HTUserIdNQue)
                        {
                            // The item is peeked, not removed, so the queue is not empty while the
                            // item is being written and the completion waits keep waiting.
                            if (f_ObjQue.Count > 0)
                                f_objItem = f_ObjQue.Peek();
                        }

                        if (Constants.IsLogOut)
                        {
                            break;
                        }

                        if (f_objItem != null)
                        {
                            // Writing happens outside the lock, so the reader can keep enqueuing
                            // during a slow write.
                            m_ObjWriterMang.AddItem(f_objItem, f_strDestPath);
                            // The item leaves the queue once written, so a drained queue means all are written.
                            lock (m_HTUserIdNQue)
                                f_ObjQue.Dequeue();
                        }

                        // The thread exits only after the queue is drained once completion or
                        // pause is flagged. Items already queued are written before it stops. The
                        // choice is made under the lock a resume takes to clear the pause.
                        lock (m_HTUserIdNQue) if ((Constants.IsComplete || Constants.IsPause) && f_ObjQue.Count == 0)
                        {
                            // The field is cleared only if it still names this thread, so a newer
                            // thread started by a resume is not erased.
                            if (m_objDeqThread == Thread.CurrentThread) m_objDeqThread = null;
                            break;
                        }
                        // Reset so that, if the queue is empty next time, the item just written is
                        // not added again.
                        f_objItem = null;
                    }
                    catch (System.Exception ex)
                    {
                        MessageConst.m_ExceptionLogger.LogError("Manager", "DeQueItems", ex.Message);
                    }
                }
            }
            catch (System.Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Manager", "DeQueItems", ex.Message);
                MessageConst.m_ExceptionLogger.LogError("Manager", "DeQueItems", ex.StackTrace);
            }
            finally
            {
                f_objItem = null;
                // The writer is released only when export has ended, the type is not PST and no
                // pause is active, so a paused run can continue with the same writer.
                if (!Constants.IsExporting && m_ObjViewDTO.m_ObjCurrentRecord.ExportType != (int)ExportType.PST)
                {
                    if (!Constants.IsPause)
                        m_ObjWriterMang.ReleaseWriter();
                }
            }
        }
        /// <summary>
        /// Clear the userque stored in hashtable
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ResetUserQueue()
        {
            // Removes every user's queue, which ReadMailbox needs before registering the same user
            // again.
            m_HTUserIdNQue.Clear();
        }


    }
}
