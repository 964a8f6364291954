using System;
using System.Data;

namespace MailBackup.Common
{
    /// <summary>
    /// Options of one backup run as the reader and the incremental database use them.
    /// </summary>
    internal class Filter
    {
        internal bool f_bisEmailSelect, f_bisCalendarSelect, f_bisContactSelect, f_bisDocSelect, f_bisTaskSelect, f_bisNotesSelect;
        internal bool f_bisRBEML, f_bisRBMBOX, f_bisRBMSG, f_bisRBPST, f_bisRBPDF;
        internal bool f_bIsDeleteAfterDownload;
        internal DataTable f_DTThrottleVal = null;
        internal string f_strDestPath = string.Empty;
        /// <summary>
        /// Left at DateTime.MinValue when no time interval is chosen.
        /// </summary>
        internal DateTime f_DtFromDate, f_DtToDate;
    }
}
