/*
 * Login screen of the mail backup program, built in code. On Load it fills in remembered
 * credentials from the presenter, picks the language from the presenter's combo text and has the
 * presenter load that language's resources. The login button passes the entered values to the
 * presenter's ValidateUser on a BackgroundWorker. The worker's progress events ask the user a
 * question on the UI thread and then release the presenter's m_ManResetEve. On a true result the
 * presenter either finds recent history or loads the backup option view. SetPresenter must run
 * before Load, because Load and every handler use m_ObjPresenter and m_ObjViewDTO.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using MailBackup.Common;
using MailBackup.Presenter;
using MailBackup.View.SysControls;

namespace MailBackup.View
{
    /// <summary>
    /// Login view: user name, password, remember me, language and the login button.
    /// </summary>
    public class SysFrmLoginInfo : UserControl
    {
        #region members
        private Label lblHeader, lblUserName, lblPassword, lblLanguage, lblSingleUser, lblError;
        private TextBox txtUserName, txtPassword;
        private CheckBox ckbRemember;
        private SysButton btnLogin;
        private ComboBox cmbLanguage;
        private Panel pnlNote;
        /// <summary>
        /// NewNote creates these eleven labels hidden and docked to fill pnlNote, so they all
        /// occupy the same place on top of one another.
        /// </summary>
        internal LabelX labelX_EN, labelX_PT, labelX_Ger, labelX_Jp, labelX_Fr, labelX_Spanish, labelX_CN, labelX_Id, labelX_Tn, labelX_It, labelX_Ru;
        /// <summary>
        /// Both links share one handler that opens AppSettings.ProductWebsite. They are brought to
        /// the front after each resource load so they stay above the filling note labels.
        /// </summary>
        internal LinkLabel lnkLbl_auth, lnkLbl_Apps;
        private SysFrmLoginInfoPresenter m_ObjPresenter = null;
        private ViewDTO m_ObjViewDTO = null;
        /// <summary>
        /// True only while Load sets the combo's index, so cmbLanguage_SelectedIndexChanged returns
        /// early and ChangeResourceFile is not called before Load calls InitializeResource itself.
        /// </summary>
        private bool m_bLoading = false;

        /// <summary>Languages of the combo box, as GetComboBoxText names them, and their codes.</summary>
        private static readonly string[] m_LanguageNames = { "English", "français", "Deutsch", "日本の", "português", "español", "中文", "italiano", "русский", "Nederlands", "Indonesia" };
        /// <summary>
        /// Matched to m_LanguageNames by index, with eleven entries each, so combo index i selects
        /// code i; "Deutsch" at index 2 gives "de-De". A new language needs an entry in both arrays
        /// at the same position.
        /// </summary>
        private static readonly string[] m_LanguageCodes = { "en-US", "fr", "de-De", "ja", "pt-PT", "es-ES", "zh-CN", "it", "ru", "nl", "id" };
        #endregion

        #region Properties
        internal string Lbl_LoginHeaderText { set { lblHeader.Text = value; } }
        internal string Lbl_UserNameText { set { lblUserName.Text = value; } }
        internal string Lbl_PasswordText { set { lblPassword.Text = value; } }
        internal string Ckb_RememberCredentialText { set { ckbRemember.Text = value; } }
        internal string BtnLoginText { set { btnLogin.Text = value; } }
        internal string LblSelectLanguage { set { lblLanguage.Text = value; } }
        internal string LblSingleUser { set { lblSingleUser.Text = value; } }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SysFrmLoginInfo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The combo is a drop-down list, so its text is always one of m_LanguageNames. Enter in
        /// the password box clicks the login button.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            BackColor = Color.White;
            ForeColor = Color.FromArgb(92, 92, 92);
            lblHeader = new Label { Location = new Point(150, 20), Size = new Size(600, 34), Font = new Font("Segoe UI", 15.75F, FontStyle.Bold) };
            lblUserName = new Label { Location = new Point(150, 70), AutoSize = true };
            txtUserName = new TextBox { Location = new Point(150, 92), Width = 400 };
            lblPassword = new Label { Location = new Point(150, 128), AutoSize = true };
            txtPassword = new TextBox { Location = new Point(150, 150), Width = 400, UseSystemPasswordChar = true };
            ckbRemember = new CheckBox { Location = new Point(150, 184), AutoSize = true };
            btnLogin = new SysButton { Location = new Point(150, 216), Size = new Size(130, 34) };
            lblError = new Label { Location = new Point(150, 258), Size = new Size(600, 40), ForeColor = Color.Firebrick };
            lblLanguage = new Label { Location = new Point(150, 302), AutoSize = true };
            cmbLanguage = new ComboBox { Location = new Point(150, 324), Width = 200, DropDownStyle = ComboBoxStyle.DropDownList };
            cmbLanguage.Items.AddRange(m_LanguageNames);
            lblSingleUser = new Label { Location = new Point(150, 356), Size = new Size(600, 20), Visible = Constants.ProductName == Product.SingleUserGoogleApps };
            pnlNote = new Panel { Location = new Point(150, 380), Size = new Size(640, 140) };
            labelX_EN = NewNote("Note: If two-step verification is on for your account, sign in with an app password.");
            labelX_PT = NewNote("Nota: Se a verificação em duas etapas estiver ativa, entre com uma senha de aplicativo.");
            labelX_Ger = NewNote("Hinweis: Ist die Bestätigung in zwei Schritten aktiv, melden Sie sich mit einem App-Kennwort an.");
            labelX_Jp = NewNote("注意: 2 段階認証が有効な場合は、アプリ パスワードでサインインしてください。");
            labelX_Fr = NewNote("Remarque : si la vérification en deux étapes est active, connectez-vous avec un mot de passe d'application.");
            labelX_Spanish = NewNote("Nota: si la verificación en dos pasos está activa, inicie sesión con una contraseña de aplicación.");
            labelX_CN = NewNote("注意：如果启用了两步验证，请使用应用密码登录。");
            labelX_Id = NewNote("Catatan: Jika verifikasi dua langkah aktif, masuk dengan kata sandi aplikasi.");
            labelX_Tn = NewNote("Opmerking: als verificatie in twee stappen aan staat, meld u dan aan met een app-wachtwoord.");
            labelX_It = NewNote("Nota: se la verifica in due passaggi è attiva, accedi con una password per le app.");
            labelX_Ru = NewNote("Примечание: если включена двухэтапная проверка, входите с паролем приложения.");
            lnkLbl_auth = new LinkLabel { AutoSize = true, Location = new Point(110, 63) };
            lnkLbl_Apps = new LinkLabel { AutoSize = true, Location = new Point(160, 98) };
            lnkLbl_auth.LinkClicked += new LinkLabelLinkClickedEventHandler(lnkLbl_LinkClicked);
            lnkLbl_Apps.LinkClicked += new LinkLabelLinkClickedEventHandler(lnkLbl_LinkClicked);
            pnlNote.Controls.Add(lnkLbl_auth);
            pnlNote.Controls.Add(lnkLbl_Apps);
            pnlNote.Controls.AddRange(new Control[] { labelX_EN, labelX_PT, labelX_Ger, labelX_Jp, labelX_Fr, labelX_Spanish, labelX_CN, labelX_Id, labelX_Tn, labelX_It, labelX_Ru });
            Controls.AddRange(new Control[] { lblHeader, lblUserName, txtUserName, lblPassword, txtPassword, ckbRemember, btnLogin, lblError, lblLanguage, cmbLanguage, lblSingleUser, pnlNote });
            txtPassword.KeyDown += (s, e) => { if (e.KeyCode == Keys.Enter) btnLogin.PerformClick(); };
            btnLogin.Click += new EventHandler(btnLogin_Click);
            cmbLanguage.SelectedIndexChanged += new EventHandler(cmbLanguage_SelectedIndexChanged);
            Load += new EventHandler(SysFrmLoginInfo_Load);
        }

        #region Methods
        /// <summary>
        /// Gives the view its presenter and the shared view data.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void SetPresenter(SysFrmLoginInfoPresenter p_ObjPresenter, ViewDTO p_ObjViewDTO)
        {
            m_ObjPresenter = p_ObjPresenter;
            m_ObjViewDTO = p_ObjViewDTO;
        }

        /// <summary>
        /// Shows a login failure on the view; callable from any thread.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ShowLoginError(string p_strMessage)
        {
            // Off the UI thread, Invoke calls this same method on the control's thread, where
            // InvokeRequired is false and the else branch sets the text.
            if (lblError.InvokeRequired)
                lblError.Invoke(new Action<string>(ShowLoginError), p_strMessage);
            else
                lblError.Text = p_strMessage;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static LabelX NewNote(string p_strText)
        {
            return new LabelX { Text = p_strText, Dock = DockStyle.Fill, Visible = false };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SysFrmLoginInfo_Load(object sender, EventArgs e)
        {
            try
            {
                // Remembered credentials (one row at most).
                List<string> lUserNamePass = m_ObjPresenter.GetUserNamePass();
                // Index 0 is the user name and index 1 the password. A null list, or one with
                // fewer than two items, leaves both boxes empty and the check box clear.
                if (lUserNamePass != null && lUserNamePass.Count >= 2)
                {
                    txtUserName.Text = lUserNamePass[0];
                    txtPassword.Text = lUserNamePass[1];
                    ckbRemember.Checked = true;
                }
                m_bLoading = true;
                // A name not in m_LanguageNames gives -1, which falls back to index 0, English;
                // "Deutsch" from the presenter gives 2.
                int lIndex = Array.IndexOf(m_LanguageNames, m_ObjPresenter.GetComboBoxText());
                cmbLanguage.SelectedIndex = lIndex < 0 ? 0 : lIndex;
                // The language is set here directly because the change handler returns early while
                // m_bLoading is true.
                AppSettings.AppLanguage = m_LanguageCodes[cmbLanguage.SelectedIndex];
                m_ObjPresenter.InitializeResource();
                lnkLbl_auth.BringToFront();
                lnkLbl_Apps.BringToFront();
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("SysFrmLoginInfo", "SysFrmLoginInfo_Load", ex);
            }
            finally
            {
                // Reset in finally so that a failure during load does not leave the language
                // handler switched off.
                m_bLoading = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void cmbLanguage_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, and that would fail as an array index.
            if (m_bLoading || cmbLanguage.SelectedIndex < 0)
                return;
            AppSettings.AppLanguage = m_LanguageCodes[cmbLanguage.SelectedIndex];
            m_ObjPresenter.ChangeResourceFile();
            lnkLbl_auth.BringToFront();
            lnkLbl_Apps.BringToFront();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void lnkLbl_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                Process.Start(AppSettings.ProductWebsite);
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("SysFrmLoginInfo", "lnkLbl_LinkClicked", ex);
            }
        }

        /// <summary>
        /// Checks the credentials on a worker; on success shows the history, or the backup options.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void btnLogin_Click(object sender, EventArgs e)
        {
            try
            {
                // Only the user name is trimmed; the password is used exactly as typed.
                string lUserName = txtUserName.Text.Trim();
                string lPassword = txtPassword.Text;
                bool lRememberMe = ckbRemember.Checked;
                lblError.Text = string.Empty;
                // The button stays disabled and the wait cursor shown until
                // Worker_RunWorkerCompleted, so a second click cannot start another worker in the
                // meantime.
                btnLogin.Enabled = false;
                UseWaitCursor = true;
                m_ObjViewDTO.m_ObjSysFrmLoginInfoDTO.m_strPassword = lPassword;

                // WorkerReportsProgress must be true, or ReportProgress on this worker throws
                // InvalidOperationException.
                BackgroundWorker lWorker = new BackgroundWorker { WorkerReportsProgress = true };
                lWorker.DoWork += (s, args) =>
                {
                    // A ref argument needs a variable, so the sender, which is this worker, is
                    // copied into a local first.
                    object lWorkerObj = s;
                    // The completed handler casts Result to bool.
                    args.Result = m_ObjPresenter.ValidateUser(lUserName, lPassword, lRememberMe, ref lWorkerObj);
                };
                lWorker.ProgressChanged += new ProgressChangedEventHandler(Worker_ProgressChanged);
                lWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(Worker_RunWorkerCompleted);
                lWorker.RunWorkerAsync();
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("SysFrmLoginInfo", "btnLogin_Click", ex);
            }
        }

        /// <summary>
        /// Google sign-in asks the user: 1 = no stored token, sign in through the browser; 2 = access denied.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // Value 1 asks a yes/no question and stores a Yes answer in m_Proceed. Any other
            // value, 2 included, shows the access-denied alert.
            if (e.ProgressPercentage == 1)
                m_ObjPresenter.m_Proceed = DialogResult.Yes == Messages.ShowAlert(AppSettings.ProductTitle,
                    "Sign in to your account in the browser to allow the backup. Continue?", Messages.Choice.YESNO, Messages.IconType.QUESTION);
            else
                Messages.ShowAlert(AppSettings.ProductTitle, "Access denied.", Messages.Choice.OK, Messages.IconType.ERROR);
            // Set after either message box closes, which releases any thread waiting on the
            // presenter's m_ManResetEve.
            m_ObjPresenter.m_ManResetEve.Set();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                btnLogin.Enabled = true;
                UseWaitCursor = false;
                // Error is checked first because reading Result after the worker threw raises an
                // exception. A false result ends here with nothing more done.
                if (e.Error == null && (bool)e.Result)
                {
                    // The user name is taken from the shared DTO, not from txtUserName; a false
                    // return leads to the backup option view.
                    if (!m_ObjPresenter.CheckRecentHistory(m_ObjViewDTO.m_ObjSysFrmLoginInfoDTO.m_strUserName, m_ObjViewDTO))
                        m_ObjPresenter.LoadBackupOptionView();
                }
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("SysFrmLoginInfo", "Worker_RunWorkerCompleted", ex);
            }
        }
        #endregion
    }
}
