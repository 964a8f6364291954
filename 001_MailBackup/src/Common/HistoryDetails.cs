using System;

namespace MailBackup.Common
{
    /// <summary>
    /// One row of the History table with the path of the saved reader state, used to resume a run.
    /// </summary>
    internal class HistoryDetails
    {
        internal string m_strDeserializePath, m_strDestPath, m_strUserName;
        internal int m_iPer, m_iEmailCount, m_iCalCount, m_iContCount, m_iDocCount, m_iNotesCount, m_iTaskCount, m_ExportType;
        internal float m_fIncrementVal;
        internal DateTime m_DateTime;
        internal bool m_IsMailSelect, m_IsCalendarSelect, m_IsContactSelect, m_IsDocSelect, m_IsNotesSelect, m_IsTasksSelect, IsIncremental;
        internal string m_LastEmailID, m_LastCalendarId, m_LastContactId, m_LastDocumentId, m_LastNotesId, m_LastTasksId;
    }
}
