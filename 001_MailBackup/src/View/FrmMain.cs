using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using MailBackup.Common;
using MailBackup.Presenter;
using MailBackup.View.SysControls;

namespace MailBackup.View
{
    /// <summary>
    /// Main window: a header with the About and Activate buttons over the panel that holds the current view.
    /// </summary>
    internal class FrmMain : Form
    {
        #region members
        private Panel pnlHeader;
        private Label lblTitle;
        private SysButton btnAbout;
        private SysButton btnActivate;
        private Panel pnlView;
        internal Navigator m_ObjNavigator = null;
        internal Manager m_ObjManager = null;
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal FrmMain()
        {
            pnlHeader = new Panel { Dock = DockStyle.Top, Height = 44, BackColor = Color.White };
            lblTitle = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, Font = new Font("Segoe UI", 14F, FontStyle.Bold), ForeColor = Color.FromArgb(92, 92, 92) };
            btnAbout = new SysButton { Dock = DockStyle.Right, Width = 110 };
            btnAbout.Click += new EventHandler(btnAbout_Click);
            pnlHeader.Controls.Add(lblTitle);
            pnlHeader.Controls.Add(btnAbout);
            btnActivate = new SysButton { Dock = DockStyle.Right, Width = 110, Text = "Activate" };
            btnActivate.Click += new EventHandler(btnActivate_Click);
            pnlHeader.Controls.Add(btnActivate);
            pnlView = new Panel { Dock = DockStyle.Fill, BackColor = Color.White };
            Controls.Add(pnlView);
            Controls.Add(pnlHeader);
            ClientSize = new Size(900, 640);
            StartPosition = FormStartPosition.CenterScreen;
            Font = new Font("Segoe UI", 9.75F);
            FormClosing += new FormClosingEventHandler(FrmMain_FormClosing);
            ReadResources();
        }

        #region Methods
        /// <summary>
        /// Replaces the shown view with p_ObjView.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ShowView(Control p_ObjView)
        {
            Control lOldView = pnlView.Controls.Count > 0 ? pnlView.Controls[0] : null;
            p_ObjView.Dock = DockStyle.Fill;
            pnlView.Controls.Add(p_ObjView);
            if (lOldView != null)
            {
                pnlView.Controls.Remove(lOldView);
                lOldView.Dispose();
            }
        }

        /// <summary>
        /// Title and About button in the current language.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ReadResources()
        {
            try
            {
                Text = lblTitle.Text = AppSettings.ProductTitle + " " + AppSettings.Version;
                btnAbout.Text = Common.Common.GetResourceManager().GetString("ABOUTUS_LABLEL_ABOUTUS", AppSettings.AppLanguage);
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("FrmMain", "ReadResources", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnAbout_Click(object sender, EventArgs e)
        {
            m_ObjNavigator.NavigateToView(ViewNames.SysFrmAboutUs, m_ObjManager);
        }

        /// <summary>
        /// Opens the licence module's activation window (LicenseModule.MainClass shows it modally).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnActivate_Click(object sender, EventArgs e)
        {
            try
            {
                new LicenseModule.MainClass();
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("FrmMain", "btnActivate_Click", ex);
            }
        }

        /// <summary>
        /// Leaving while a backup runs asks first; the running threads end with the program.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FrmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (Constants.IsExporting && !Constants.IsComplete && e.CloseReason == CloseReason.UserClosing
                && DialogResult.Yes != Messages.ShowAlert(AppSettings.ProductTitle, "A backup is running. Exit anyway?", Messages.Choice.YESNO, Messages.IconType.QUESTION))
            {
                e.Cancel = true;
                return;
            }
            Constants.IsLogOut = true;
        }
        #endregion
    }
}
