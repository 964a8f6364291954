/*
 * Shows the progress of a running backup and stores the run as a History row. The constructor
 * copies the login and options into the shared record, seeds the percentage, increment and counts
 * from it so a resumed run continues, and subscribes to the Manager's events. The handlers only
 * store values in fields, with counts and percentage under a lock. A 500 ms timer then paints
 * those fields on the UI thread. Completion, Pause and closing the form each call SaveHistory, and
 * only an interrupted save also stores the reader's state path.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using MailBackup.Common;
using MailBackup.Model;
using MailBackup.Presenter;
using TORTEZA.Writer;

namespace MailBackup.View
{
    /// <summary>
    /// Progress of the running backup: folder, percentage, counts per item type and status. Pause
    /// (or leaving the program) and the end of the run store the run as a History row.
    /// </summary>
    public class SysFrmBackupProgress : UserControl
    {
        #region members
        private Label lblHeader, lblDestination, lblCurrentFolder, lblStatus, lblPercent, lblComplete;
        private ProgressBar pbProgress;
        private Panel pnlCounts;
        private Button btnPause;
        private Timer m_Timer;
        private Manager m_ObjManager = null;
        private History m_ObjRecord = null;
        /// <summary>
        /// Guards m_Counts with m_bCountsChanged, and the percentage step, between the Manager's
        /// handlers and RefreshView.
        /// </summary>
        private readonly object m_objLock = new object();
        /// <summary>Saved counts per DOWNLOAD_TYPE (index 1 EMAIL ... 6 NOTES).</summary>
        private int[] m_Counts = new int[7];
        /// <summary>
        /// Starts true so the first timer tick builds the count panel from the restored counts.
        /// </summary>
        private bool m_bCountsChanged = true;
        /// <summary>
        /// Running percentage in the range 0 to 100, raised by m_fIncrement per finished folder and
        /// truncated to an int for display and storage.
        /// </summary>
        private float m_fPercentage = 0;
        private float m_fIncrement = 0;
        private string m_strCurrentFolder = string.Empty;
        private string m_strStatus = string.Empty;
        /// <summary>Destination the Manager reported as changed; until then the record's one.</summary>
        private string m_strDestPath = null;
        /// <summary>
        /// Set on completion; it hides the folder line and stops the closing handler from saving
        /// again.
        /// </summary>
        private bool m_bCompleted = false;
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal SysFrmBackupProgress(Manager p_ObjManager, ViewDTO p_ObjViewDTO)
        {
            m_ObjManager = p_ObjManager;
            // The view writes into this record object directly, so the ViewDTO sees the same
            // changes.
            m_ObjRecord = p_ObjViewDTO.m_ObjCurrentRecord;
            InitializeComponent();
            try
            {
                // The run's record takes the login and the options chosen (or restored from history).
                ViewDTO.SysFrmBackupOptionDTO lOptions = p_ObjViewDTO.m_ObjSysFrmBackupOptionDTO;
                m_ObjRecord.UserName = p_ObjViewDTO.m_ObjSysFrmLoginInfoDTO.m_strUserName;
                m_ObjRecord.DestinationPath = lOptions.m_strDestPath;
                m_ObjRecord.IsEmailSelect = lOptions.m_bisEmailSelect;
                m_ObjRecord.IsCalendarSelect = lOptions.m_bisCalendarSelect;
                m_ObjRecord.IsContactSelect = lOptions.m_bisContactSelect;
                m_ObjRecord.IsDocumentSelect = lOptions.m_bisDocSelect;
                m_ObjRecord.IsTaskSelect = lOptions.m_bisTaskSelect;
                m_ObjRecord.IsNotesSelect = lOptions.m_bisNotesSelect;
                m_ObjRecord.IsDeleteAfterDownload = lOptions.m_bIsDeleteAfterDownload;
                m_ObjRecord.IsIncremental = Constants.IsIncremental;
                // A resumed run starts from the stored percentage and step instead of 0.
                m_fPercentage = m_ObjRecord.Percentage;
                m_fIncrement = m_ObjRecord.IncrementVal;
                m_Counts[(int)DOWNLOAD_TYPE.EMAIL] = m_ObjRecord.EmailCount;
                m_Counts[(int)DOWNLOAD_TYPE.CALENDER] = m_ObjRecord.CalendarCount;
                m_Counts[(int)DOWNLOAD_TYPE.CONTACT] = m_ObjRecord.ContactCount;
                m_Counts[(int)DOWNLOAD_TYPE.DOCUMENT] = m_ObjRecord.DocumentCount;
                m_Counts[(int)DOWNLOAD_TYPE.TASK] = m_ObjRecord.TasksCount;
                m_Counts[(int)DOWNLOAD_TYPE.NOTES] = m_ObjRecord.NotesCount;
                lblHeader.Text = "Backup of " + m_ObjRecord.UserName;

                m_ObjManager.OnItemFound += new Manager.ItemFound(Manager_OnItemFound);
                m_ObjManager.OnDownloadFolder += new Manager.DownloadFolder(Manager_OnDownloadFolder);
                m_ObjManager.OnCurrentFolder += new Manager.CurrentDownloadFolder(Manager_OnCurrentFolder);
                m_ObjManager.OnUpdateStatus += new Manager.UpdateStatus(Manager_OnUpdateStatus);
                m_ObjManager.OnDownloadCompleted += new Manager.DownloadCompleted(Manager_OnDownloadCompleted);
                m_ObjManager.eUpdateDestPath += new Manager.UpdateDestPath(Manager_eUpdateDestPath);
                m_ObjManager.eFileNameChanged += new Manager.FileNameChanged(Manager_eFileNameChanged);
            }
            catch (Exception ex)
            {
                // Failures are only logged, and the view is still shown.
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupProgress", "SysFrmBackupProgress", ex);
            }
        }

        /// <summary>
        /// Lays out the view at fixed positions and starts the 500 ms refresh timer. It also hooks
        /// ParentChanged, so the closing handler is attached once the view sits on a form.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            BackColor = Color.White;
            ForeColor = Color.FromArgb(92, 92, 92);
            lblHeader = new Label { Location = new Point(20, 16), Size = new Size(820, 30), Font = new Font("Segoe UI", 14F, FontStyle.Bold) };
            lblDestination = new Label { Location = new Point(20, 52), Size = new Size(820, 22) };
            lblCurrentFolder = new Label { Location = new Point(20, 78), Size = new Size(820, 22) };
            pbProgress = new ProgressBar { Location = new Point(20, 106), Size = new Size(740, 24), Maximum = 100 };
            lblPercent = new Label { Location = new Point(770, 108), Size = new Size(70, 22) };
            pnlCounts = new Panel { Location = new Point(20, 142), Size = new Size(600, 92) };
            lblStatus = new Label { Location = new Point(20, 246), Size = new Size(820, 40) };
            lblComplete = new Label { Location = new Point(20, 290), Size = new Size(820, 44), Font = new Font("Segoe UI", 11.25F, FontStyle.Bold) };
            btnPause = new Button { Text = "Pause", Location = new Point(20, 344), Size = new Size(130, 34) };
            btnPause.Click += new EventHandler(btnPause_Click);
            Controls.AddRange(new Control[] { lblHeader, lblDestination, lblCurrentFolder, pbProgress, lblPercent, pnlCounts, lblStatus, lblComplete, btnPause });
            m_Timer = new Timer { Interval = 500 };
            m_Timer.Tick += (s, e) => RefreshView();
            m_Timer.Start();
            ParentChanged += new EventHandler(SysFrmBackupProgress_ParentChanged);
        }

        #region Methods
        /// <summary>
        /// Share of 100 that one finished step (folder, calendar, contacts, documents) adds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetIncrement(float p_fIncrement)
        {
            // Only the steps finished after this call use the new value.
            m_fIncrement = p_fIncrement;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Manager_OnItemFound(object p_objEntry)
        {
            // Payloads that are not an EntryFound are ignored.
            EntryFound lEntry = p_objEntry as EntryFound;
            if (lEntry == null)
                return;
            lock (m_objLock)
            {
                // The count is replaced, not added to, so each event carries the type's running
                // total.
                m_Counts[(int)lEntry.m_enmDownloadType] = lEntry.m_iCount;
                m_bCountsChanged = true;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Manager_OnDownloadFolder()
        {
            lock (m_objLock)
                m_fPercentage = Math.Min(100, m_fPercentage + m_fIncrement);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Manager_OnCurrentFolder(object p_objEntry)
        {
            // A null folder becomes an empty string.
            m_strCurrentFolder = Convert.ToString(p_objEntry);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Manager_OnUpdateStatus(string p_strStatus)
        {
            m_strStatus = p_strStatus;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Manager_eUpdateDestPath(string p_strChangedDestPath)
        {
            m_strDestPath = p_strChangedDestPath;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Manager_eFileNameChanged(ExportFileInfo p_ObjExportInfo)
        {
            m_strStatus = p_ObjExportInfo.OriginalFileName + " was saved as " + p_ObjExportInfo.ChangedFileName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Manager_OnDownloadCompleted()
        {
            // The finished run is stored at once; the screen follows on the UI thread.
            m_bCompleted = true;
            // Forces 100 whatever the increments added up to.
            m_fPercentage = 100;
            // Saved with an empty state path, so no resume data is stored for a finished run.
            SaveHistory(false);
            // BeginInvoke needs a window handle; without one, or after disposal, the completion
            // message is skipped.
            if (!IsDisposed && IsHandleCreated)
                BeginInvoke(new Action(DownloadCompleted));
        }

        /// <summary>
        /// Shows the current state of the run (on the UI thread, every half second).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RefreshView()
        {
            try
            {
                lblDestination.Text = "Destination: " + (m_strDestPath ?? m_ObjRecord.DestinationPath);
                lblCurrentFolder.Text = m_bCompleted ? string.Empty : "Folder: " + m_strCurrentFolder;
                lblStatus.Text = m_strStatus;
                // The cast truncates, so 99.9 shows as 99.
                pbProgress.Value = (int)m_fPercentage;
                lblPercent.Text = (int)m_fPercentage + " %";
                lock (m_objLock)
                {
                    // Returning inside the try skips the panel rebuild when no count changed since
                    // the last tick.
                    if (!m_bCountsChanged)
                        return;
                    m_bCountsChanged = false;
                }
                // A new count control replaces the old one, which is disposed so its handle does
                // not linger.
                SysFrmItemCounts lCounts = new SysFrmItemCounts(m_Counts[(int)DOWNLOAD_TYPE.EMAIL], m_Counts[(int)DOWNLOAD_TYPE.CALENDER], m_Counts[(int)DOWNLOAD_TYPE.CONTACT],
                    m_Counts[(int)DOWNLOAD_TYPE.DOCUMENT], m_Counts[(int)DOWNLOAD_TYPE.TASK], m_Counts[(int)DOWNLOAD_TYPE.NOTES]) { Dock = DockStyle.Fill };
                foreach (Control lOld in pnlCounts.Controls)
                    lOld.Dispose();
                pnlCounts.Controls.Clear();
                pnlCounts.Controls.Add(lCounts);
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupProgress", "RefreshView", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DownloadCompleted()
        {
            try
            {
                // A view already left (the program closing) shows nothing.
                if (IsDisposed)
                    return;
                // A finished run can no longer be paused.
                btnPause.Enabled = false;
                // One last refresh shows 100% and the final counts before the alert.
                RefreshView();
                lblComplete.Text = "Backup completed. The files are in " + (m_strDestPath ?? m_ObjRecord.DestinationPath);
                Messages.ShowAlert(AppSettings.ProductTitle, lblComplete.Text, Messages.Choice.OK, Messages.IconType.INFORMATION);
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupProgress", "DownloadCompleted", ex);
            }
        }

        /// <summary>
        /// Stores the run in the History table; an interrupted run also stores the reader's state
        /// so that it can be resumed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveHistory(bool p_bInterrupted)
        {
            try
            {
                // The record is changed in place, so the counts also stay on m_ObjRecord.
                History lRecord = m_ObjRecord;
                lRecord.Percentage = (int)m_fPercentage;
                lRecord.IncrementVal = m_fIncrement;
                lRecord.EmailCount = m_Counts[(int)DOWNLOAD_TYPE.EMAIL];
                lRecord.CalendarCount = m_Counts[(int)DOWNLOAD_TYPE.CALENDER];
                lRecord.ContactCount = m_Counts[(int)DOWNLOAD_TYPE.CONTACT];
                lRecord.DocumentCount = m_Counts[(int)DOWNLOAD_TYPE.DOCUMENT];
                lRecord.TasksCount = m_Counts[(int)DOWNLOAD_TYPE.TASK];
                lRecord.NotesCount = m_Counts[(int)DOWNLOAD_TYPE.NOTES];
                // The record goes by ref, so the saved object is whatever lRecord holds after the
                // call.
                string lDeserializePath = p_bInterrupted ? m_ObjManager.getSerializePath(lRecord.UserName, ref lRecord) : string.Empty;
                SqlLiteDataBase.GetInstance().SaveHistory(lRecord, lDeserializePath);
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupProgress", "SaveHistory", ex);
            }
        }

        /// <summary>
        /// Pause stores the run so that it can also be resumed from the history later.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnPause_Click(object sender, EventArgs e)
        {
            try
            {
                // The global pause flag decides the direction; this handler reads it but does not
                // set it.
                if (!Constants.IsPause)
                {
                    m_ObjManager.PauseDownloadProcess(true);
                    // The state is stored right after pausing, so the history row can resume the
                    // run.
                    SaveHistory(true);
                    btnPause.Text = "Resume";
                }
                else
                {
                    // Marks the export as running again before the Manager resumes.
                    Constants.IsExporting = true;
                    m_ObjManager.PauseDownloadProcess(false);
                    btnPause.Text = "Pause";
                }
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupProgress", "btnPause_Click", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SysFrmBackupProgress_ParentChanged(object sender, EventArgs e)
        {
            Form lForm = FindForm();
            if (lForm != null)
            {
                // Removing before adding keeps a single subscription when the parent changes more
                // than once on the same form.
                lForm.FormClosing -= new FormClosingEventHandler(Form_FormClosing);
                lForm.FormClosing += new FormClosingEventHandler(Form_FormClosing);
            }
        }

        /// <summary>
        /// Leaving the program during the run (or while it is paused) stores it for a later resume.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Form_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Nothing is saved if another handler cancelled the close or the run already finished.
            if (e.Cancel || m_bCompleted || Constants.IsComplete)
                return;
            // A paused run is stored again, with the counts written since the pause.
            if (!Constants.IsPause)
                m_ObjManager.PauseDownloadProcess(true);
            SaveHistory(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
                m_Timer.Dispose();
            base.Dispose(disposing);
        }
        #endregion
    }
}
