/*
 * Runs the backup options screen: it fills the view's labels from resource strings in the current
 * application language, validates the options held in the shared ViewDTO, and starts a backup run.
 * LoadBackupProgressView stamps the start time, creates a new History record, navigates to the
 * progress view and then starts an AbortableBackgroundWorker whose DoWork hands the selected
 * folder list and the DTO to Manager.ScanFolderList. CalculatePercentage and
 * InsertFolderIdInDataBase read that same selected folder list, and the insert also reads the
 * start time. stopBackgroundworker clears the list and aborts the worker only on logout. Most
 * methods catch exceptions and log them instead of passing them on.
 */
#region Imports

using TORTEZA.SysMessagingItems;
using TORTEZA.SysMessagingItems.ReaderFilters;
using TORTEZA.SysMessagingItems.WriterFilters;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.SQLite;
using System.IO;
using System.Net.Mail;
using System.Windows.Forms;
using Logger;
using MailBackup;
using MailBackup.Common;
using MailBackup.Model;
using MailBackup.View;
using SYSLocalLibrary;

#endregion//Imports

namespace MailBackup.Presenter
{
    /// <summary>
    /// Class SysFrmBackupOptionPresenter to manage the presenter of the backup options view
    /// </summary>
    class SysFrmBackupOptionPresenter
    {
        #region members

        /// <summary>
        /// Used once per run, to switch to the backup progress view before the worker starts.
        /// </summary>
        private Navigator m_ObjNavigator;
        private Manager m_ObjManager;
        /// <summary>
        /// Shared state for the whole flow: the options DTO (categories, destination, folders,
        /// dates) and the current History record, read both on the UI thread and by the worker's
        /// DoWork.
        /// </summary>
        private ViewDTO m_ObjViewDTO;
        private SysFrmBackupOption m_ObjSysFrmBackupOption;
        /// <summary>
        /// Stays null until LoadBackupProgressView runs, and is replaced by a new worker on every
        /// call; stopBackgroundworker's catch absorbs the exception if it is reached while this is
        /// still null.
        /// </summary>
        private AbortableBackgroundWorker m_objBackWorker;

        #endregion members

        #region Constructor

        /// <summary>
        /// creates the presenter of the backup options view
        /// </summary>
        /// <param name="p_objSysFrmBackupOption">the instance of the backup options view</param>
        /// <param name="p_ObjNavigator">navigator to Navigate to Other page</param>
        /// <param name="p_ObjViewDTO">DTO that has all properties set from USer</param>
        /// <param name="p_ObjManager">Manager instance that does communication between presenter and MOdel Layer</param>
        internal SysFrmBackupOptionPresenter(SysFrmBackupOption p_objSysFrmBackupOption, Navigator p_ObjNavigator, ViewDTO p_ObjViewDTO, Manager p_ObjManager)
        {   
            m_ObjNavigator = null;
            m_ObjManager = null;
            m_ObjViewDTO = null;
            m_ObjSysFrmBackupOption = null;
            m_objBackWorker = null;

            // The view reference is the target that InitializeStringResources writes label and
            // button text into.
            m_ObjSysFrmBackupOption = p_objSysFrmBackupOption;
            m_ObjNavigator = p_ObjNavigator;
            m_ObjViewDTO = p_ObjViewDTO;
            m_ObjManager = p_ObjManager;
        }

        #endregion//Constructor

        #region events
        /// <summary>
        /// to do action on the event when Complete the work of DO work to files
        /// </summary>
        /// <param name="sender">Object Sender</param>
        /// <param name="e">RunWorkerCompletedEventArgs</param>
        private void f_objBackWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }
            
        /// <summary>
        /// to do action on the event when do work to files
        /// </summary>
        /// <param name="sender">Object Sender</param>
        /// <param name="e">DoWorkEventArgs</param>
        private void f_objBackWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // DoWork runs on a worker thread, so any exception from the scan is logged here and
            // not rethrown, which means the completed event never sees it in e.Error.
            try
                {
                    // The list passed here is the same list object that stopBackgroundworker
                    // clears and that CalculatePercentage counts.
                    m_ObjManager.ScanFolderList(m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders, m_ObjViewDTO);
                }
               
                catch (Exception ex)
                {
                    MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOptionPresenter", "f_objBackWorker_DoWork", ex);
                }
        }
    

        /// <summary>
        /// to abort the work to files
        /// </summary>
        public void stopBackgroundworker()
        {
            try
            {
                // Clears the selected folder list in place, which also empties the list object
                // that was handed to ScanFolderList and makes a later CalculatePercentage count
                // zero folders for email.
                m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders.Clear();

                // The worker is aborted and disposed only when a logout is under way; in every
                // other case only the list is cleared and the worker is left as it is.
                if (Constants.IsLogOut == true)
                {
                    m_objBackWorker.Abort();
                    m_objBackWorker.Dispose();
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion events

        #region Methods

        /// <summary>
        /// to Load Backup Process View
        /// </summary>
        internal void LoadBackupProgressView()
        {
            try
            {
                // This timestamp later becomes the DateTime column of every FolderId row that
                // InsertFolderIdInDataBase writes for this run.
                m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_DtStartDownloadTime = DateTime.Now;
                // Each run from the options screen is a new record (a new History row).
                m_ObjViewDTO.m_ObjCurrentRecord = new History();
                // A fresh record starts with all three last-item IDs set to the empty string, not
                // null.
                m_ObjViewDTO.m_ObjCurrentRecord.LastDocumentID = "";
                m_ObjViewDTO.m_ObjCurrentRecord.LastContactID = "";
                m_ObjViewDTO.m_ObjCurrentRecord.LastCalendarID = "";

                //Load Backup Progress View
                m_ObjNavigator.NavigateToView(ViewNames.SysFrmBackupProgress, m_ObjManager);

                // A new worker is built on each call, so the handlers below are attached to a
                // fresh instance and are never subscribed twice.
                m_objBackWorker = new AbortableBackgroundWorker();
                // Specify that the form can report on worker progress and support cancellation. 
                m_objBackWorker.WorkerReportsProgress = true;
                // Cancellation support is switched on here, while stopBackgroundworker stops the
                // worker through Abort rather than through CancelAsync.
                m_objBackWorker.WorkerSupportsCancellation = true;

                // Attach the DoWork event handler. 
                m_objBackWorker.DoWork += new DoWorkEventHandler(f_objBackWorker_DoWork);
                // The completed handler has an empty body, so the end of the run triggers nothing
                // from this class.
                m_objBackWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(f_objBackWorker_RunWorkerCompleted);

                // The worker was created a few lines above and has not been started, so IsBusy is
                // false and RunWorkerAsync is reached every time this point is hit.
                if (!m_objBackWorker.IsBusy)
                {
                    // Call the background worker method, and then return. 
                    m_objBackWorker.RunWorkerAsync();
                }
            }
            catch (Exception bug)
            {
                // The message and the stack trace are logged as two separate entries.
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOptionPresenter", "LoadBackupProgressView", bug.Message);
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOptionPresenter", "LoadBackupProgressView", bug.StackTrace);
            }
        }

        /// <summary>
        /// to Intilize controls hard coded strings
        /// </summary>
        internal void InitializeStringResources()
        {
            try
            {
                // Fetched through GetResourceManager, whereas ValidateAllFields reads the
                // Common.m_ResourcesManager field directly.
                ClassResourceManager oRM = MailBackup.Common.Common.GetResourceManager();

                // Each key is looked up for AppSettings.AppLanguage at the moment of the call, so
                // after a language change this method must run again to relabel the view.
                m_ObjSysFrmBackupOption.BtnApplyFilterText = oRM.GetString("BACKUPFORM_APPLY_FILTER", AppSettings.AppLanguage);
                m_ObjSysFrmBackupOption.BtnBrowseText = oRM.GetString("BACKUPFORM_BROWSE_DESTINATION_PATH", AppSettings.AppLanguage);
                m_ObjSysFrmBackupOption.BtnContactsText = oRM.GetString("BACKUPFORM_BTN_CONTACTS", AppSettings.AppLanguage);
                m_ObjSysFrmBackupOption.BtnDeleteAfterDownloadText = oRM.GetString("BACKUPFORM_DELETE_AFTER_DOWNLOAD", AppSettings.AppLanguage);
                m_ObjSysFrmBackupOption.BtnDocumentText = oRM.GetString("BACKUPFORM_BTN_DOCUMENT", AppSettings.AppLanguage);
                m_ObjSysFrmBackupOption.BtnMailsText = oRM.GetString("BACKUPFORM_BTN_EMAIL", AppSettings.AppLanguage);
                m_ObjSysFrmBackupOption.BtnEMLText = oRM.GetString("BACKUPFORM_FORMAT_EML", AppSettings.AppLanguage);
                m_ObjSysFrmBackupOption.BtnMboxText = oRM.GetString("BACKUPFORM_FORMAT_MBOX", AppSettings.AppLanguage);
                m_ObjSysFrmBackupOption.BtnMSGText = oRM.GetString("BACKUPFORM_FORMAT_MSG", AppSettings.AppLanguage);
                m_ObjSysFrmBackupOption.BtnPstText = oRM.GetString("BACKUPFORM_FORMAT_PST", AppSettings.AppLanguage);
                m_ObjSysFrmBackupOption.BtnStartText = oRM.GetString("BACKUPFORM_START", AppSettings.AppLanguage);
                m_ObjSysFrmBackupOption.BtnTimeIntervalText = oRM.GetString("BACKUPFORM_FILETR_TIMEINTERVALS", AppSettings.AppLanguage);
                m_ObjSysFrmBackupOption.LblFromText = oRM.GetString("BACKUPFORM_FILETR_TIMEINTERVALS_FROM", AppSettings.AppLanguage);
                m_ObjSysFrmBackupOption.LblToText = oRM.GetString("BACKUPFORM_FILETR_TIMEINTERVALS_TO", AppSettings.AppLanguage);
                m_ObjSysFrmBackupOption.LblSelectDestinationText = oRM.GetString("BACKUPFORM_SELECT_DESTINATION", AppSettings.AppLanguage);
                m_ObjSysFrmBackupOption.LblSelectCategoryText = oRM.GetString("BACKUPFORM_SELECTCATEGARY", AppSettings.AppLanguage);
                m_ObjSysFrmBackupOption.cmbSelectEmail = oRM.GetString("BACKUPFORM_SELECTEMAILF",AppSettings.AppLanguage);
                m_ObjSysFrmBackupOption.LblSelectFormatText = oRM.GetString("BACKUPFORM_SELECT_EMAIL_FORMAT", AppSettings.AppLanguage);
                m_ObjSysFrmBackupOption.LblSelectFoldersText = oRM.GetString("BACKUPFORM_SELECT_FOLDERS", AppSettings.AppLanguage);
                m_ObjSysFrmBackupOption.BtnCalendarsText = oRM.GetString("BACKUPFORM_BTN_CALENDARS", AppSettings.AppLanguage);
                m_ObjSysFrmBackupOption.BtnTaskText = oRM.GetString("BACKUPFORM_BTN_TASK", AppSettings.AppLanguage);
                m_ObjSysFrmBackupOption.BtnNotesText = oRM.GetString("BACKUPFORM_BTN_NOTES", AppSettings.AppLanguage);
                m_ObjSysFrmBackupOption.TabItemFilterText = oRM.GetString("BACKUPFORM_FILTERS", AppSettings.AppLanguage);
                m_ObjSysFrmBackupOption.TabItemOptionsText = oRM.GetString("BACKUPFORM_OPTIONS", AppSettings.AppLanguage);
                m_ObjSysFrmBackupOption.LblNoteSelectCategoryText = oRM.GetString("BACKUPFORM_LBL_NOTE_SELECT_ITEMS_TYPE", AppSettings.AppLanguage);
                m_ObjSysFrmBackupOption.CheckboxSaveAttachmentonDisk= oRM.GetString("BACKUPFORM_CHECK_SAVE_ATTACHMENT", AppSettings.AppLanguage);
                m_ObjSysFrmBackupOption.LblDateFiltersText = oRM.GetString("BACKUPFORM_FILETR_OPTIONS", AppSettings.AppLanguage);
                m_ObjSysFrmBackupOption.CheckBoxOutlookMustText = oRM.GetString("CHECKBOX_OUTLOOK_MUST", AppSettings.AppLanguage);

                //Incremental Backup
                m_ObjSysFrmBackupOption.BtnIncrementalBKPText = oRM.GetString("INCREMENTAL_BACKUP", AppSettings.AppLanguage);
                m_ObjSysFrmBackupOption.LblIncreBackupText = oRM.GetString("INCREMENTAL_TEXT", AppSettings.AppLanguage);

            }
            catch (Exception ex)
            {
                // All the assignments share one try, so a failure on one lookup leaves every later
                // control with its previous text.
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOptionPresenter", "InitializeStringResources", ex.Message);
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOptionPresenter", "InitializeStringResources", ex.StackTrace);
            }
        }

        /// <summary>
        /// to validate all form fileds
        /// </summary>
        /// <param name="p_Message">out string of endusermessage if any error for falures</param>
        /// <returns>true , if no any problem found</returns>
        internal bool ValidateAllFields(out string p_Message, ref bool p_IsOptionError)
        {
            // The out parameter is assigned before anything else so that every return path,
            // including the exception path, leaves it set; p_IsOptionError is only written on the
            // failure paths that set it explicitly.
            p_Message = "";
            try
            {
                //remove \\ if it is last character
                m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_strDestPath = m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_strDestPath.TrimEnd('\\');
                // The trimmed path is also written back into the DTO, so, for example,
                // "D:\Backup\" is stored and checked as "D:\Backup".
                string f_strDestinationPath = m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_strDestPath;
                ClassResourceManager resManager = MailBackup.Common.Common.m_ResourcesManager;

                // The rules are checked in order and the first failure returns; when all six
                // category flags are false, this is reported as an option error.
                if (m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisEmailSelect == false && m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisDocSelect == false &&
                    m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisContactSelect == false && m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisCalendarSelect == false &&
                    m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisTaskSelect == false && m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisNotesSelect == false)
                {
                    p_IsOptionError = true;
                    p_Message = resManager.GetString("MESSAGE_SELECT_ATLEAST_ONE_CATEGORY", AppSettings.AppLanguage);
                    return false;
                }
                if (string.IsNullOrEmpty(f_strDestinationPath))
                {
                    p_IsOptionError = true;
                    p_Message = resManager.GetString("MESSAGE_DESTINATION_PATH_NOT_SELECTED", AppSettings.AppLanguage);
                    return false;
                }
                // The path passes only if the directory exists, it does not start with a backslash
                // (which rules out a share such as \\server\share), it contains no doubled
                // backslash and it contains no "//"; for example, an existing "C:\Mail" passes.
                if (!(Directory.Exists(f_strDestinationPath) && !f_strDestinationPath.StartsWith("\\") && !f_strDestinationPath.Contains(@"\\")) || f_strDestinationPath.Contains("//"))
                {
                      p_IsOptionError = true;
                      p_Message = resManager.GetString("MESSAGE_DESTINATION_PATH_NOT_VALID", AppSettings.AppLanguage);
                    return false;
                
                }
                // A null list is reported as a selection still in progress, and p_IsOptionError is
                // left with whatever value the caller passed in.
                if (m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders == null)
                {
                    p_Message = resManager.GetString("MESSAGE_SELECTION_PROCESS_IN_PROGRESS", AppSettings.AppLanguage);
                    return false;
                }
                // An empty folder list with email selected fails in both cases: without a filter,
                // the message says the folder list is still being read; with a filter, it asks the
                // user to choose at least one folder.
                if ((m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders == null || m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders.Count == 0) && m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisEmailSelect==true && m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bIsApplyFilter==false)
                {
                    p_IsOptionError = false;
                    p_Message = resManager.GetString("MESSAGE_READING_GMAIL_FOLDERLIST", AppSettings.AppLanguage);
                    return false;
                }
                if ((m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders == null || m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders.Count == 0) && m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisEmailSelect == true && m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bIsApplyFilter == true)
                {
                    p_IsOptionError = false;
                    p_Message = resManager.GetString("MESSAGE_SELECT_ATLEAST_ONE_FOLDER", AppSettings.AppLanguage);
                    return false;
                }
                // Dates are checked only when the filter and the time intervals are both on.
                if (m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bIsApplyFilter && m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bIsTimeIntervals)
                {
                    // This fails when the To day comes before the From day (From the 10th, To the
                    // 9th) or when the full To timestamp, time of day included, is later than now.
                    if (m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_DtToDate.Date.CompareTo(m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_DtFromDate.Date) < 0 ||
                            DateTime.Now.CompareTo(m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_DtToDate) < 0)
                    {
                        p_IsOptionError = false;
                        p_Message = resManager.GetString("MESSAGE_SELECTED_DATE_IS_NOT_PROPER", AppSettings.AppLanguage);
                        return false;
                    }
                }

                // Reaching this line means no rule failed.
                return true;
            }
            catch (Exception ex)
            {
                // On an exception, p_IsOptionError is left unchanged and the empty message set at
                // the start is returned with false.
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOptionPresenter", "ValidateAllFields", ex.Message);
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOptionPresenter", "ValidateAllFields", ex.StackTrace);
            }
            // An exception is logged, and the options are reported as not valid.
            return false;
        }

        /// <summary>
        /// to calculate percentage of progress 
        /// </summary>
        /// <returns>Percentage</returns>
        internal float CalculatePercentage()
        {
            // The divisor is the number of selected email folders (when email is selected) plus
            // one each for calendar, contacts and documents; tasks and notes add nothing.
            float iCountOfSelection = 0; // get the no of user seelctio options having TRUE selected property
            float iHowMuchPercentExecuted = 0;  //  iIncrement percetage calculation
            float iHundred = 100; // 100 %
            try
            {
                
                // If email is selected while the folder list is null, the exception is caught, 0
                // is returned and IncrementVal is not written.
                if (m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisEmailSelect)
                    iCountOfSelection += m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders.Count;
                
                if (m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisCalendarSelect)
                    iCountOfSelection += 1;
                
                if (m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisContactSelect)
                    iCountOfSelection += 1;
                
                if (m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisDocSelect)
                    iCountOfSelection += 1;

                // Example: three folders plus contacts gives 4, so each step is 100 / 4 = 25; with
                // a count of 0, this float division yields infinity instead of throwing.
                iHowMuchPercentExecuted = iHundred / iCountOfSelection;

                // The step is stored on whichever History record is current, so calling this after
                // LoadBackupProgressView puts it on that run's new record.
                m_ObjViewDTO.m_ObjCurrentRecord.IncrementVal = iHowMuchPercentExecuted;
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOptionPresenter", "CalculatePercentage",ex);
            }
            return iHowMuchPercentExecuted;
        }
       
        /// <summary>
        /// To insert Folderid in database
        /// </summary>
        internal void InsertFolderIdInDataBase()
        {
            try
            {
                 //Make connection to Database
                  SqlLiteDataBase oSqlLiteDatabase = SqlLiteDataBase.GetInstance();
                  // The table is created only when it is absent, so repeated runs append rows to
                  // the same table.
                  string l_strCreateFolderIDTable = "Create table if not exists FolderId" +
                      "(DateTime DateTime,FolderID TEXT,MailBoxId TEXT,ReaderID TEXT,PerantID TEXT,FolderName TEXT,Status INT)";
                  oSqlLiteDatabase.ExecuteQuery(l_strCreateFolderIDTable, oSqlLiteDatabase.m_oSQLiteConnection);

                    // get selected folders 
                    List<TORTEZA.SysMessagingItems.Folder> l_Folders = m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders;

                    // One row is inserted per selected folder; a null list throws at Count and
                    // lands in the catch with no rows written.
                    for (int l_iCount = 0; l_iCount < l_Folders.Count; l_iCount++)
                    {
                        // get current FolderID
                        FolderID l_objFolderId = l_Folders[l_iCount].m_objFolderID;

                        //Create Query
                        String l_Insert = "insert into FolderId values('" + m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_DtStartDownloadTime.ToString("yyyy-MM-dd HH:mm:ss")
                                           + "','" + EscapeSqlText(l_objFolderId.m_strFolderID) + "','" + EscapeSqlText(l_objFolderId.m_objMailboxId.m_strMailboxID)
                                           + "','" + EscapeSqlText(l_objFolderId.m_objMailboxId.m_strReaderID) + "','" + EscapeSqlText(l_Folders[l_iCount].m_parentFolderID) + "','" +
                                            EscapeSqlText(l_Folders[l_iCount].m_strFolderName) + "'," + 0.ToString() + ")";

                         //Execute Query
                         oSqlLiteDatabase.ExecuteQuery(l_Insert, oSqlLiteDatabase.m_oSQLiteConnection);

                   }
            }
            catch (Exception l_objEx)
            {
                // The loop stops at the first failing insert and the error is logged, so folders
                // after that point are not inserted.
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOptionPresenter", "InsertFolderIdInDataBase", l_objEx);
            }


        }

        /// <summary>
        /// to escape a value placed inside a quoted SQL text literal
        /// </summary>
        /// <param name="p_Value">value to escape</param>
        /// <returns>escaped text, empty for null</returns>
        private static string EscapeSqlText(object p_Value)
        {
            // Null becomes an empty string; otherwise, each single quote in ToString's result is
            // doubled, which is how SQL writes a quote inside a quoted literal, so it's becomes
            // it''s.
            return p_Value == null ? string.Empty : p_Value.ToString().Replace("'", "''");
        }
        #endregion//Methods
    }
}
