using System;
using System.Collections.Generic;
using System.Data;
using TORTEZA.SysMessagingItems;

namespace MailBackup.Common
{
    /// <summary>
    /// Data the views collect and the presenters and Manager read: login, backup options,
    /// throttling, the record of the current run and the user's past runs.
    /// </summary>
    internal class ViewDTO
    {
        internal SysFrmLoginInfoDTO m_ObjSysFrmLoginInfoDTO = new SysFrmLoginInfoDTO();
        internal SysFrmBackupOptionDTO m_ObjSysFrmBackupOptionDTO = new SysFrmBackupOptionDTO();
        internal SysFrmThrottlingDTO m_ObjSysFrmThrottlingDTO = new SysFrmThrottlingDTO();
        internal History m_ObjCurrentRecord = new History();
        internal List<History> m_HistoryDto = new List<History>();

        internal class SysFrmLoginInfoDTO
        {
            internal string m_strUserName = string.Empty;
            internal string m_strPassword = string.Empty;
        }

        internal class SysFrmBackupOptionDTO
        {
            internal string m_strDestPath = string.Empty;
            internal bool m_bisEmailSelect, m_bisCalendarSelect, m_bisContactSelect, m_bisDocSelect, m_bisTaskSelect, m_bisNotesSelect;
            internal bool m_bisRBEML, m_bisRBMBOX, m_bisRBMSG, m_bisRBPST, m_bisRBPDF;
            internal bool m_bIsDeleteAfterDownload, m_bIsTimeIntervals, m_bIsApplyFilter;
            internal DateTime m_DtFromDate, m_DtToDate, m_DtStartDownloadTime;
            /// <summary>
            /// Null until the folder list has been read.
            /// </summary>
            internal List<Folder> m_LstSelectedFolders = null;
        }

        internal class SysFrmThrottlingDTO
        {
            /// <summary>
            /// Throttling time slots (none by default).
            /// </summary>
            internal DataTable m_DTObjTimeSlot = null;
        }
    }
}
