/*
 * Holds one backup run's settings and progress as a plain record: the user and destination, when
 * it ran, how far it got, how many items of each of six kinds were saved, which of those kinds
 * were selected, and the last ID reached for each kind. Every member is a private field behind a
 * pass-through property, with no validation or derived values, so whatever a caller assigns is
 * exactly what is read back. The constructor puts all members into a known starting state, and
 * nothing else in the class changes them.
 */
using MailBackup.Model;
using System;
using System.Resources;
using System.Windows.Forms;

namespace MailBackup.Common
{
    internal class History
    {
        #region -- Variables --

        private String m_UserName;

        private String m_DestinationPath;

        /// <summary>
        /// A record whose time was never assigned keeps DateTime.MinValue from the constructor, so
        /// comparing against that value tells an unset time from a real one.
        /// </summary>
        private DateTime m_DateTime;

        /// <summary>
        /// Nothing clamps this to 0–100; a value such as 150 or -5 is stored and returned
        /// unchanged.
        /// </summary>
        private int m_Percentage;

        private int m_EmailCount;

        private int m_ContactCount;

        private int m_CalendarCount;

        private int m_DocumentCount;

        private int m_TasksCount;

        private int m_NotesCount;

        /// <summary>
        /// Kept as a plain int, not an enum, so nothing ties it to a defined export format; the
        /// constructor starts it at 0.
        /// </summary>
        private int m_ExportType;

        /// <summary>
        /// One last-downloaded ID per item type, paired with the selection flags below.
        /// </summary>
        private string m_LastCalendarID;
        private string m_LastContactID;
        private string m_LastDocumentID;
        private string m_LastEMailID;
        private string m_LastTaskID;
        private string m_LastNotesID;
        /// <summary>
        /// Six selection flags, one per item kind, each matching the count and last-ID members of
        /// the same kind; all start false.
        /// </summary>
        private bool m_IsEmailSelect;
        private bool m_IsCalendarSelect;
        private bool m_IsContactSelect;
        private bool m_IsDocumentSelect;
        private bool m_IsTaskSelect;
        private bool m_IsNotesSelect;
        /// <summary>
        /// A float, unlike the int Percentage, so it can hold fractional progress such as 42.5; it
        /// starts at 0.
        /// </summary>
        private float m_IncrementVal;
        private bool m_IsDeleteAfterDownload;
        private bool m_IsIncremental;
        #endregion

        #region -- Properties --

        /// <summary>
        /// Highest reach upto which email was downloaded when we were paused last. Used for incremental backup
        /// </summary>
        internal float IncrementVal
        {
            get { return m_IncrementVal; }
            set { m_IncrementVal = value; }
        }

        /// <summary>
        /// saves the exporting type
        /// </summary>
        internal int ExportType
        {
            get { return m_ExportType; }
            set { m_ExportType = value; }
        }
        /// <summary>
        /// The six last-ID properties pass values straight through, with no check that an ID
        /// belongs to a selected kind or has the expected format.
        /// </summary>
        internal string LastCalendarID
        {
            get { return m_LastCalendarID; }
            set { m_LastCalendarID = value; }
        }
        internal string LastContactID
        {
            get { return m_LastContactID; }
            set { m_LastContactID = value; }
        }
        internal string LastDocumentID
        {
            get { return m_LastDocumentID; }
            set { m_LastDocumentID = value; }
        }
        internal string LastTaskID
        {
            get { return m_LastTaskID; }
            set { m_LastTaskID = value; }
        }
        internal string LastNotesID
        {
            get { return m_LastNotesID; }
            set { m_LastNotesID = value; }
        }
        internal string LastEmailID
        {
            get { return m_LastEMailID; }
            set { m_LastEMailID = value; }
        }
        internal bool IsEmailSelect
        {
            get { return m_IsEmailSelect; }
            set { m_IsEmailSelect = value; }
        }
        internal bool IsTaskSelect
        {
            get { return m_IsTaskSelect; }
            set { m_IsTaskSelect = value; }
        }
        internal bool IsNotesSelect
        {
            get { return m_IsNotesSelect; }
            set { m_IsNotesSelect = value; }
        }
        internal bool IsCalendarSelect
        {
            get { return m_IsCalendarSelect; }
            set { m_IsCalendarSelect = value; }
        }
        internal bool IsContactSelect
        {
            get { return m_IsContactSelect; }
            set { m_IsContactSelect = value; }
        }
        internal bool IsDocumentSelect
        {
            get { return m_IsDocumentSelect; }
            set { m_IsDocumentSelect = value; }
        }

        /// <summary>
        /// Unlike the last-ID members, UserName and DestinationPath start as null, so code that
        /// reads them before they are assigned must handle null.
        /// </summary>
        internal String UserName
        {
            get { return m_UserName; }
            set { m_UserName = value; }
        }

        internal String DestinationPath
        {
            get { return m_DestinationPath; }
            set { m_DestinationPath = value; }
        }

        /// <summary>
        /// The property has the same name as its type. Inside this class, C# still resolves
        /// DateTime.MinValue to the System.DateTime type, because a member may share its type's
        /// name.
        /// </summary>
        internal DateTime DateTime
        {
            get { return m_DateTime; }
            set { m_DateTime = value; }
        }

        internal int Percentage
        {
            get { return m_Percentage; }
            set { m_Percentage = value; }
        }
        /// <summary>
        /// Each count accepts any int, including negatives. Nothing here links a count to its
        /// Is*Select flag, so a kind that was not selected can still carry a non-zero count.
        /// </summary>
        internal int EmailCount
        {
            get { return m_EmailCount; }
            set { m_EmailCount = value; }
        }
        internal int ContactCount
        {
            get { return m_ContactCount; }
            set { m_ContactCount = value; }
        }
        internal int NotesCount
        {
            get { return m_NotesCount; }
            set { m_NotesCount = value; }
        }
        internal int TasksCount
        {
            get { return m_TasksCount; }
            set { m_TasksCount = value; }
        }
        internal int CalendarCount
        {
            get { return m_CalendarCount; }
            set { m_CalendarCount = value; }
        }
        internal int DocumentCount
        {
            get { return m_DocumentCount; }
            set { m_DocumentCount = value; }
        }       
        /// <summary>
        /// Is the backup with "Delete after download"
        /// </summary>
        internal bool IsDeleteAfterDownload
        {
            get { return m_IsDeleteAfterDownload; }
            set { m_IsDeleteAfterDownload = value; }
        }
        /// <summary>
        /// Is the backup incremental in nature
        /// </summary>
        internal bool IsIncremental
        {
            get { return m_IsIncremental; }
            set { m_IsIncremental = value; }
        }
       
        #endregion

        #region -- Constructor --

       
        /// <summary>
        /// Most assignments restate the runtime defaults of null, 0 and false, and
        /// DateTime.MinValue equals default(DateTime). The six empty-string IDs are the only values
        /// that differ from what an uninitialised field would hold.
        /// </summary>
        public History()
        {
            this.m_UserName = null;

            this.m_DestinationPath = null;

            this.m_DateTime = DateTime.MinValue;

            this.m_Percentage = 0;

            this.m_EmailCount = 0;

            this.m_ContactCount = 0;

            this.m_CalendarCount = 0;

            this.m_DocumentCount = 0;

            this.m_TasksCount = 0;

            this.m_NotesCount = 0;

            this.m_ExportType = 0;

            // Empty string rather than null, so a fresh record's IDs can be used as strings
            // without a null check unless a caller later sets one to null.
            this.m_LastCalendarID = string.Empty;

            this.m_LastContactID = string.Empty;

            this.m_LastDocumentID = string.Empty;

            this.m_LastEMailID = string.Empty;

            this.m_LastTaskID = string.Empty;

            this.m_LastNotesID = string.Empty;

            this.m_IsEmailSelect = false;

            this.m_IsCalendarSelect = false;

            this.m_IsContactSelect = false;

            this.m_IsDocumentSelect = false;

            this.m_IsTaskSelect = false;

            this.m_IsNotesSelect = false;

            this.m_IncrementVal = 0;

            this.m_IsDeleteAfterDownload = false;
            
            this.m_IsIncremental = false;
        }

        #endregion
    }
}
