/*
 * Restores a past backup run from its history record so it can be continued. The history view
 * first calls InitializeResource to fill its labels in the current language. When a row is chosen,
 * GetSerializePath reads the matching History row by its DateTime text, deletes that row and
 * copies the record into the shared ViewDTO through setViewDTObj and SetWriterType. It then
 * switches to the backup progress view and asks the Manager to build a reader from the record's
 * saved path. Every method catches and logs its own exceptions, so a failure partway leaves the
 * steps before it done and skips the ones after.
 */
using System;
using System.Windows.Forms;
using SYSLocalLibrary;
using MailBackup.Common;
using MailBackup.View;
using MailBackup.Model;

namespace MailBackup.Presenter
{
    /// <summary>
    /// Presenter for the backup history view; it holds the navigator, manager, view and DTO passed
    /// in and writes restored settings into that DTO and into global Constants flags.
    /// </summary>
    class SysFrmBackupHistoryPresenter
    {
        /// <summary>
        /// Used only to switch to the progress view once a history record has been restored.
        /// </summary>
        private Navigator m_ObjNavigator;
        /// <summary>
        /// Passed to the navigator and then asked to create the reader for the restored run.
        /// </summary>
        private Manager m_ObjManager;
        private SysFrmBackupHistory m_ObjBackupHistoryView;
        /// <summary>
        /// Shared DTO that receives the restored destination, user, counts, selections and export
        /// format.
        /// </summary>
        private ViewDTO m_objViewDTO;

        /// <summary>
        /// The fields are first set to null and then to the arguments, so they end up holding
        /// exactly what was passed in; no argument is checked for null.
        /// </summary>
        internal SysFrmBackupHistoryPresenter(Navigator p_ObjNavigator, Manager p_ObjManager, ViewDTO p_objViewDTO
            , SysFrmBackupHistory p_ObjBackupHistoryView)
        {
            m_ObjNavigator = null;
            m_ObjManager = null;
            m_ObjBackupHistoryView = null;
            m_objViewDTO = null;
            m_ObjNavigator = p_ObjNavigator;
            m_ObjManager = p_ObjManager;
            m_objViewDTO = p_objViewDTO;
            m_ObjBackupHistoryView = p_ObjBackupHistoryView;
        }

        /// <summary>
        /// Each label comes from the shared resource manager for AppSettings.AppLanguage. If one
        /// lookup throws, the exception is logged and the labels after it keep their old text.
        /// </summary>
        internal void InitializeResource()
        {
            try
            {
                ClassResourceManager resourceManager = Common.Common.m_ResourcesManager;
                m_ObjBackupHistoryView.Lbl_HeaderText = resourceManager.
                    GetString("BACKUPHISTORY_LBL_HEADERTEXT",
                    AppSettings.AppLanguage);
                m_ObjBackupHistoryView.DestinationHeaderText = resourceManager.
                    GetString("HISTORY_COL_HEADER_DESTINATION_PATH",
                    AppSettings.AppLanguage);
                m_ObjBackupHistoryView.DateTimeHeaderText = resourceManager.
                    GetString("HISTORY_COL_DATETIME",
                    AppSettings.AppLanguage);
                m_ObjBackupHistoryView.CountHeaderText = resourceManager.
                    GetString("HISTORY_COL_COUNT",
                    AppSettings.AppLanguage);
                m_ObjBackupHistoryView.StatusHeaderText = resourceManager.
                    GetString("HISTORY_COL_HEADER_PROGRESS",
                    AppSettings.AppLanguage);
                m_ObjBackupHistoryView.LblViewPastInfo = resourceManager.
                    GetString("HISTORY_VIEW_PAST_INFO",
                    AppSettings.AppLanguage);
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.
                    LogError("SysFrmBackupHistoryPresenter", "InitializeResource", ex);
            }
        }

        /// <summary>
        /// Takes the DateTime text of the chosen history row and uses it as the key both for
        /// reading the record and for deleting it.
        /// </summary>
        internal void GetSerializePath(string p_strDateTime)
        {
            HistoryDetails ObjHistoryDet = null;
            SqlLiteDataBase objInstance = null;
            try
            {
                // Clears the global pause flag before the restored run is handed on.
                Constants.IsPause = false;
                // Doubles each single quote so the text stays inside the SQL string literal, for
                // example a'b becomes a''b; a null argument is treated as an empty string.
                string strSafeDateTime = (p_strDateTime ?? string.Empty).Replace("'", "''");
                string query = "select * from History WHERE DateTime='" + strSafeDateTime + "'";
                objInstance = SqlLiteDataBase.GetInstance();
                // The result is cast to HistoryDetails; if the cast throws, it is logged and
                // nothing after this line runs, so the row is not deleted.
                ObjHistoryDet = (HistoryDetails)objInstance.GetSerialisePath(query);
                // Matches on the same DateTime text as the select, so every row with that exact
                // text is removed, not only the one that was read.
                string strDeleteQuery = "delete  from History where DateTime='" + strSafeDateTime +
                    "'";
                objInstance.ExecuteQuery(strDeleteQuery, objInstance.m_oSQLiteConnection);
                // The DTO and flags are filled before navigation and reader creation, so both of
                // those steps run with the restored values already in place.
                setViewDTObj(ObjHistoryDet);
                m_ObjNavigator.NavigateToView(ViewNames.SysFrmBackupProgress, m_ObjManager);
                // The reader is built from the path saved in the record, after the progress view
                // has been shown.
                m_ObjManager.CreateReaderObject(ObjHistoryDet.m_strDeserializePath);
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupHistoryPresenter",
                    "GetSerializePath", ex);
            }
        }

        /// <summary>
        /// Copies a history record into the DTO. The start time is set to the current time rather
        /// than taken from the record. Each selection flag is written to both the current record
        /// and the backup option DTO, so the two stay in step.
        /// </summary>
        private void setViewDTObj(HistoryDetails p_objHistoryDet)
        {
            try
            {
                m_objViewDTO.m_ObjSysFrmBackupOptionDTO.m_strDestPath = p_objHistoryDet.m_strDestPath;
                m_objViewDTO.m_ObjSysFrmLoginInfoDTO.m_strUserName = p_objHistoryDet.m_strUserName;
                m_objViewDTO.m_ObjSysFrmBackupOptionDTO.m_DtStartDownloadTime = DateTime.Now;
                // Percentage, per-type counts, increment value and last IDs are carried over so
                // the restored run can pick up where the saved one stopped.
                m_objViewDTO.m_ObjCurrentRecord.Percentage = p_objHistoryDet.m_iPer;
                m_objViewDTO.m_ObjCurrentRecord.EmailCount = p_objHistoryDet.m_iEmailCount;
                m_objViewDTO.m_ObjCurrentRecord.CalendarCount = p_objHistoryDet.m_iCalCount;
                m_objViewDTO.m_ObjCurrentRecord.ContactCount = p_objHistoryDet.m_iContCount;
                m_objViewDTO.m_ObjCurrentRecord.DocumentCount = p_objHistoryDet.m_iDocCount;
                m_objViewDTO.m_ObjCurrentRecord.NotesCount = p_objHistoryDet.m_iNotesCount;
                m_objViewDTO.m_ObjCurrentRecord.TasksCount = p_objHistoryDet.m_iTaskCount;
                m_objViewDTO.m_ObjCurrentRecord.IncrementVal = p_objHistoryDet.m_fIncrementVal;
                m_objViewDTO.m_ObjCurrentRecord.DateTime = p_objHistoryDet.m_DateTime;
                m_objViewDTO.m_ObjCurrentRecord.IsEmailSelect = p_objHistoryDet.m_IsMailSelect;
                m_objViewDTO.m_ObjCurrentRecord.IsCalendarSelect = p_objHistoryDet.m_IsCalendarSelect;
                m_objViewDTO.m_ObjCurrentRecord.IsContactSelect = p_objHistoryDet.m_IsContactSelect;
                m_objViewDTO.m_ObjCurrentRecord.IsDocumentSelect = p_objHistoryDet.m_IsDocSelect;
                m_objViewDTO.m_ObjCurrentRecord.IsNotesSelect = p_objHistoryDet.m_IsNotesSelect;
                m_objViewDTO.m_ObjCurrentRecord.IsTaskSelect = p_objHistoryDet.m_IsTasksSelect;
                m_objViewDTO.m_ObjCurrentRecord.LastEmailID = p_objHistoryDet.m_LastEmailID;
                m_objViewDTO.m_ObjCurrentRecord.LastCalendarID = p_objHistoryDet.m_LastCalendarId;
                m_objViewDTO.m_ObjCurrentRecord.LastContactID = p_objHistoryDet.m_LastContactId;
                m_objViewDTO.m_ObjCurrentRecord.LastDocumentID = p_objHistoryDet.m_LastDocumentId;
                m_objViewDTO.m_ObjCurrentRecord.LastNotesID = p_objHistoryDet.m_LastNotesId;
                m_objViewDTO.m_ObjCurrentRecord.LastTaskID = p_objHistoryDet.m_LastTasksId;
                m_objViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisEmailSelect = p_objHistoryDet.m_IsMailSelect;
                m_objViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisCalendarSelect = p_objHistoryDet.m_IsCalendarSelect;
                m_objViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisContactSelect = p_objHistoryDet.m_IsContactSelect;
                m_objViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisDocSelect = p_objHistoryDet.m_IsDocSelect;
                m_objViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisNotesSelect = p_objHistoryDet.m_IsNotesSelect;
                m_objViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisTaskSelect = p_objHistoryDet.m_IsTasksSelect;
                // Sets the global incremental flag from the record, so the mode applies to code
                // that reads Constants and not only to the DTO.
                Constants.IsIncremental = p_objHistoryDet.IsIncremental;
                // Runs last, so the export format flags are set only after every field above was
                // copied without an exception.
                SetWriterType(p_objHistoryDet.m_ExportType);
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupHistoryPresenter",
                    "setViewDTObj", ex);
            }
        }
        /// <summary>
        /// Turns the stored integer export type into the five format flags of the backup option
        /// DTO, setting exactly one to true and the other four to false.
        /// </summary>
        private void SetWriterType(int p_ExportType)
        {
            switch (p_ExportType)
            {
                // For example, a stored value equal to ExportType.EML sets m_bisRBEML to true and
                // clears MSG, PST, MBOX and PDF.
                case (int)ExportType.EML:
                    {
                        m_objViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBEML = true;
                        m_objViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBMSG = false;
                        m_objViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBPST = false;
                        m_objViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBMBOX = false;
                        m_objViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBPDF = false;
                        break;
                    }

                case (int)ExportType.MSG:
                    {
                        m_objViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBEML = false;
                        m_objViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBMSG = true;
                        m_objViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBPST = false;
                        m_objViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBMBOX = false;
                        m_objViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBPDF = false;
                        break;
                    }

                case (int)ExportType.PST:
                    {
                        m_objViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBEML = false;
                        m_objViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBMSG = false;
                        m_objViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBPST = true;
                        m_objViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBMBOX = false;
                        m_objViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBPDF = false;
                        break;
                    }

                case (int)ExportType.MBOX:
                    {
                        m_objViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBEML = false;
                        m_objViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBMSG = false;
                        m_objViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBPST = false;
                        m_objViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBMBOX = true;
                        m_objViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBPDF = false;
                        break;
                    }

                case (int)ExportType.PDF:
                    {
                        m_objViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBEML = false;
                        m_objViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBMSG = false;
                        m_objViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBPST = false;
                        m_objViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBMBOX = false;
                        m_objViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBPDF = true;
                        break;
                    }
                // Any value that matches none of the five formats leaves all five flags as they
                // were before the call.
                default:
                    break;
            }
        }
    }
}
