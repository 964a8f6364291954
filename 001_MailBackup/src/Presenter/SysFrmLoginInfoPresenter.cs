/*
 * Runs the login screen of the mail backup tool. It localizes the view, checks the entered
 * account, authenticates it, and on success starts a background read of the mailbox; the folders
 * found there are collected and handed to OnFolderList subscribers. Authentication first opens a
 * TLS connection to the configured IMAP server, then either sets up an EWS service through
 * autodiscover or sends an IMAP LOGIN through Execute. After that, the Hotmail product also builds
 * a Microsoft Graph client, and the Gmail product runs a Google OAuth flow that pauses on
 * m_ManResetEve until the UI answers a progress report. Saved logins and backup history live in a
 * SQLite database reached through SqlLiteDataBase, and the display language comes from one-shot
 * marker files and is persisted by ChangeResourceFile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SQLite;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Net.Http;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Reflection;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using Microsoft.Exchange.WebServices.Data;
using TORTEZA.SysMessagingItems;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Util.Store;
using MailBackup.Common;
using MailBackup.View;
using Microsoft.Exchange.WebServices.Autodiscover;
using MsgFolder = TORTEZA.SysMessagingItems.Folder;
using MailBackup.Model;
using System.Net;
using System.Threading.Tasks;
using Microsoft.Identity.Client;

namespace MailBackup.Presenter
{
    /// <summary>
    /// The IMAP connection, the OAuth credentials and the folder table are held as instance fields,
    /// so each call to ValidateUser overwrites what the previous attempt left; Manager and
    /// Navigator are passed in and shared with the other views.
    /// </summary>
    internal class SysFrmLoginInfoPresenter
    {
        private Navigator m_ObjNavigator = null;
        private Manager m_ObjManager = null;
        private ViewDTO m_ObjViewDTO = null;
        private SysFrmLoginInfo m_ObjLoginInfoView = null;
        /// <summary>
        /// Subscribers receive m_HTFolderID itself, not a copy, once the background mailbox read
        /// has finished.
        /// </summary>
        internal delegate void FolderList(Hashtable p_Obj);
        internal event FolderList OnFolderList;
        /// <summary>
        /// Maps folder ID to folder object; it is filled by m_ObjManager_OnFolderFound while
        /// ReadMailBox runs on the worker thread and handed out by
        /// f_objBackWorker_RunWorkerCompleted.
        /// </summary>
        private Hashtable m_HTFolderID = null;
        /// <summary>
        /// Written by DomainMapper during the Regex.Replace in IsValidEmail and read right after
        /// it; IsValidEmail clears it before each check.
        /// </summary>
        private bool invalid = false;
        /// <summary>
        /// Credential returned by the Google OAuth flow; the Drive service created in the Gmail
        /// path authorizes its requests with it.
        /// </summary>
        private UserCredential _userCredentials = null;
        /// <summary>
        /// Folder for this user's Google token, built from the startup path and the part of the
        /// address before the last '@'.
        /// </summary>
        private string m_TokenResponsePath = null;
        /// <summary>
        /// Set by ValidateUser (remember me), GetUserNames or GetUserNamePass; CheckRecentHistory
        /// uses it without setting it, so one of those must have run first.
        /// </summary>
        private SqlLiteDataBase m_SqlLiteDataBase = null;
        /// <summary>
        /// Answer from the UI to a ReportProgress(1) request: false makes the Gmail OAuth step
        /// return false without authorizing.
        /// </summary>
        internal bool m_Proceed = false;
        /// <summary>
        /// IMAP connection opened by the password-based AuthenticateSingleUserForBackUp and used by
        /// Execute together with SslStreamObj.
        /// </summary>
        public TcpClient TcpClientObj = null;
        public SslStream SslStreamObj = null;
        /// <summary>
        /// Handshake with the UI: the Gmail OAuth step resets it, reports progress, and blocks in
        /// WaitOne until someone calls Set after setting m_Proceed.
        /// </summary>
        internal ManualResetEvent m_ManResetEve = null;

        /// <summary>
        /// SysFrmLoginInfoPresenter
        /// </summary>
        /// <param name="p_ObjNavigator"></param>
        /// <param name="p_ObjManager"></param>
        /// <param name="p_ObjLoginInfoView"></param>
        /// <param name="p_ObjViewDTO"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal SysFrmLoginInfoPresenter(Navigator p_ObjNavigator, Manager p_ObjManager, SysFrmLoginInfo p_ObjLoginInfoView
            , ViewDTO p_ObjViewDTO)
        {
            this.m_ObjNavigator = p_ObjNavigator;
            this.m_ObjManager = p_ObjManager;
            this.m_ObjLoginInfoView = p_ObjLoginInfoView;
            this.m_ObjViewDTO = p_ObjViewDTO;
            m_HTFolderID = new Hashtable();

            // Replaces any record left in the shared DTO by an earlier session, so a new login
            // starts from an empty History.
            m_ObjViewDTO.m_ObjCurrentRecord = new History();
            // Subscribing in the constructor means the handler is in place before any mailbox read
            // can report folders.
            RegisterManagerEvents();
        }

        /// <summary>
        /// m_ObjManager_OnFolderFound
        /// </summary>
        /// <param name="p_ItemObj"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void m_ObjManager_OnFolderFound(object p_ItemObj)
        {
            MsgFolder lFolderObj = null;
            try
            {
                // A non-folder item makes the cast throw, and a folder ID that is already a key
                // makes Hashtable.Add throw; both are logged and skipped, so the first folder
                // stored for an ID is kept.
                lFolderObj = (MsgFolder)p_ItemObj;
                this.m_HTFolderID.Add(lFolderObj.m_objFolderID, lFolderObj);
            }
            catch (Exception ex)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("SysFrmLoginInfoPresenter", "m_ObjManager_OnFolderFound", ex.Message);
                Common.MessageConst.m_ExceptionLogger.LogError("SysFrmLoginInfoPresenter", "m_ObjManager_OnFolderFound", ex.StackTrace);
            }
        }

        /// <summary>
        /// f_objBackWorker_RunWorkerComleted
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void f_objBackWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                // This runs only after DoWork has returned, so ReadMailBox has finished adding
                // folders; with no subscriber the table is simply not delivered.
                if (OnFolderList != null)
                    OnFolderList(this.m_HTFolderID);

            }
            catch (Exception ex)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("SysFrmLoginInfoPresenter", "f_objBackWorker_RunWorkerCompleted", ex.Message);
                Common.MessageConst.m_ExceptionLogger.LogError("SysFrmLoginInfoPresenter", "f_objBackWorker_RunWorkerCompleted", ex.StackTrace);
            }
        }

        /// <summary>
        /// f_objBackWorker_DoWork
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void f_objBackWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Runs on a thread-pool thread started by RunWorkerAsync, so folder events raised
                // during the read arrive on that thread.
                ReadMailBox();
            }
            catch (Exception ex)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("SysFrmLoginInfoPresenter", "f_objBackWorker_DoWork", ex.Message);
                Common.MessageConst.m_ExceptionLogger.LogError("SysFrmLoginInfoPresenter", "f_objBackWorker_DoWork", ex.StackTrace);
            }
        }

        /// <summary>
        /// RegisterManagerEvents
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RegisterManagerEvents()
        {
            try
            {
                m_ObjManager.OnFolderFound += new Manager.FolderFound(m_ObjManager_OnFolderFound);
            }
            catch (Exception ex)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("SysFrmLoginInfoPresenter", "RegisterManagerEvents", ex.Message);
                Common.MessageConst.m_ExceptionLogger.LogError("SysFrmLoginInfoPresenter", "RegisterManagerEvents", ex.StackTrace);
            }
        }

        /// <summary>
        /// ReadMailBox
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReadMailBox()
        {
            try
            {
                // The manager reads the mailbox described by m_ObjViewDTO, whose user name
                // ValidateUser sets before starting the worker. Exceptions are logged here, so
                // DoWork ends normally and OnFolderList still receives whatever folders were
                // collected.
                this.m_ObjManager.ReadUserMailBox(this.m_ObjViewDTO);
            }
            catch (Exception ex)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("SysFrmLoginInfoPresenter", "ReadMailBox", ex.Message);
                Common.MessageConst.m_ExceptionLogger.LogError("SysFrmLoginInfoPresenter", "ReadMailBox", ex.StackTrace);
            }
        }

        /// <summary>
        /// Initialize resources
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void InitializeResource()
        {
            try
            {
                SYSLocalLibrary.ClassResourceManager lResourceManager = null;
                lResourceManager = Common.Common.GetResourceManager();

                // The header text depends on the product; for a product not listed here, the
                // header keeps its current text.
                if (Common.Constants.ProductName == Product.GmailBackup)
                {
                    this.m_ObjLoginInfoView.Lbl_LoginHeaderText = lResourceManager.GetString("LOGIN_GMAIL_TITLE", AppSettings.AppLanguage);
                }
                else if (Common.Constants.ProductName == Product.SingleUserGoogleApps)
                {
                    this.m_ObjLoginInfoView.Lbl_LoginHeaderText = lResourceManager.GetString("LOGIN_SINGLE_USER_GOOGLE_APPS_BACKUP_TITLE", AppSettings.AppLanguage);
                }
                else if (Common.Constants.ProductName == Product.YahooBackup)
                {
                    this.m_ObjLoginInfoView.Lbl_LoginHeaderText = lResourceManager.GetString("LOGIN_YAHOO_TITLE", AppSettings.AppLanguage);
                }
                else if (Common.Constants.ProductName == Product.HotMailBackup)
                {
                    this.m_ObjLoginInfoView.Lbl_LoginHeaderText = lResourceManager.GetString("LOGIN_HOTMAIL_TITLE", AppSettings.AppLanguage);
                }
                else if (Common.Constants.ProductName == Product.OutlookBackup)
                {
                    this.m_ObjLoginInfoView.Lbl_LoginHeaderText = lResourceManager.GetString("LOGIN_OUTLOOK_TITLE", AppSettings.AppLanguage);
                }

                // The remaining captions come from the resource manager in the current
                // AppSettings.AppLanguage, so calling this again after a language change relabels
                // the view.
                this.m_ObjLoginInfoView.Lbl_UserNameText = lResourceManager.GetString("LOGININFO_LBL_USERNAME", AppSettings.AppLanguage);
                this.m_ObjLoginInfoView.Lbl_PasswordText = lResourceManager.GetString("LOGININFO_LBL_PASSWORD", AppSettings.AppLanguage);
                this.m_ObjLoginInfoView.Ckb_RememberCredentialText = lResourceManager.GetString("LOGININFO_CKB_REMEMBERCREDENDIAL", AppSettings.AppLanguage);
                this.m_ObjLoginInfoView.BtnLoginText = lResourceManager.GetString("LOGIN_LOGIN_BTN_TEXT", AppSettings.AppLanguage);
                this.m_ObjLoginInfoView.LblSelectLanguage = lResourceManager.GetString("SELECT_LANGUAGE", AppSettings.AppLanguage);
                this.m_ObjLoginInfoView.LblSingleUser = lResourceManager.GetString("MESSAGE_SINGLE_USER_GOOGLE_APPS", AppSettings.AppLanguage);

                // Case labels are compared exactly and case-sensitively, so the stored code must
                // match, for example "de-De". A language with no case keeps the view's current
                // notice labels and link positions. Each case shows its own notice label, hides
                // the others it names, and sets the two link labels' text and fixed pixel position
                // for that language.
                switch (AppSettings.AppLanguage)
                {
                    case "en-US":
                        {
                            m_ObjLoginInfoView.labelX_EN.Visible = true;
                            m_ObjLoginInfoView.labelX_PT.Visible = false;
                            m_ObjLoginInfoView.labelX_Ger.Visible = false;
                            m_ObjLoginInfoView.labelX_Jp.Visible = false;
                            m_ObjLoginInfoView.labelX_Fr.Visible = false;
                            m_ObjLoginInfoView.labelX_Spanish.Visible = false;
                            m_ObjLoginInfoView.lnkLbl_auth.Text = "Click here";
                            m_ObjLoginInfoView.lnkLbl_Apps.Text = "Click here";
                            m_ObjLoginInfoView.lnkLbl_auth.Location = new Point(110, 63);
                            m_ObjLoginInfoView.lnkLbl_Apps.Location = new Point(160, 98);
                        }
                        break;

                    case "fr":
                        {
                            m_ObjLoginInfoView.labelX_EN.Visible = false;
                            m_ObjLoginInfoView.labelX_PT.Visible = false;
                            m_ObjLoginInfoView.labelX_Ger.Visible = false;
                            m_ObjLoginInfoView.labelX_Jp.Visible = false;
                            m_ObjLoginInfoView.labelX_Fr.Visible = true;
                            m_ObjLoginInfoView.labelX_Spanish.Visible = false;
                            m_ObjLoginInfoView.lnkLbl_auth.Text = "cliquez ici";
                            m_ObjLoginInfoView.lnkLbl_Apps.Text = "cliquez ici";
                            m_ObjLoginInfoView.lnkLbl_auth.Location = new Point(405, 64);
                            m_ObjLoginInfoView.lnkLbl_Apps.Location = new Point(160, 98);
                        }
                        break;

                    case "ja":
                        {
                            m_ObjLoginInfoView.labelX_EN.Visible = false;
                            m_ObjLoginInfoView.labelX_PT.Visible = false;
                            m_ObjLoginInfoView.labelX_Ger.Visible = false;
                            m_ObjLoginInfoView.labelX_Jp.Visible = true;
                            m_ObjLoginInfoView.labelX_Fr.Visible = false;
                            m_ObjLoginInfoView.labelX_Spanish.Visible = false;
                            m_ObjLoginInfoView.lnkLbl_auth.Text = "ここをクリック";
                            m_ObjLoginInfoView.lnkLbl_Apps.Text = "ここをクリック";
                            m_ObjLoginInfoView.lnkLbl_auth.Location = new Point(150, 62);
                            m_ObjLoginInfoView.lnkLbl_Apps.Location = new Point(160, 98);
                        }
                        break;

                    case "pt-PT":
                        {
                            m_ObjLoginInfoView.labelX_EN.Visible = false;
                            m_ObjLoginInfoView.labelX_PT.Visible = true;
                            m_ObjLoginInfoView.labelX_Ger.Visible = false;
                            m_ObjLoginInfoView.labelX_Jp.Visible = false;
                            m_ObjLoginInfoView.labelX_Fr.Visible = false;
                            m_ObjLoginInfoView.labelX_Spanish.Visible = false;
                            m_ObjLoginInfoView.lnkLbl_auth.Text = "Clique aqui";
                            m_ObjLoginInfoView.lnkLbl_Apps.Text = "Clique aqui";
                            m_ObjLoginInfoView.lnkLbl_auth.Location = new Point(415, 47);
                            m_ObjLoginInfoView.lnkLbl_Apps.Location = new Point(160, 98);
                        }
                        break;

                    case "es-ES":
                        {
                            m_ObjLoginInfoView.labelX_EN.Visible = false;
                            m_ObjLoginInfoView.labelX_PT.Visible = false;
                            m_ObjLoginInfoView.labelX_Ger.Visible = false;
                            m_ObjLoginInfoView.labelX_Jp.Visible = false;
                            m_ObjLoginInfoView.labelX_Fr.Visible = false;
                            m_ObjLoginInfoView.labelX_Spanish.Visible = true;
                            m_ObjLoginInfoView.lnkLbl_auth.Text = "haga clic aquí";
                            m_ObjLoginInfoView.lnkLbl_Apps.Text = "haga clic aquí";
                            m_ObjLoginInfoView.lnkLbl_auth.Location = new Point(50, 80);
                            m_ObjLoginInfoView.lnkLbl_Apps.Location = new Point(160, 115);
                        }
                        break;

                    case "zh-CN":
                        {
                            m_ObjLoginInfoView.labelX_EN.Visible = false;
                            m_ObjLoginInfoView.labelX_CN.Visible = true;
                            m_ObjLoginInfoView.labelX_PT.Visible = false;
                            m_ObjLoginInfoView.labelX_Ger.Visible = false;
                            m_ObjLoginInfoView.labelX_Jp.Visible = false;
                            m_ObjLoginInfoView.labelX_Id.Visible = false;
                            m_ObjLoginInfoView.labelX_Fr.Visible = false;
                            m_ObjLoginInfoView.labelX_Tn.Visible = false;
                            m_ObjLoginInfoView.labelX_It.Visible = false;
                            m_ObjLoginInfoView.labelX_Spanish.Visible = false;

                            // This notice is built line by line rather than taken from the
                            // resource manager.
                            StringBuilder strPri = new StringBuilder();

                            strPri.AppendLine("注意：如果您在连接到Hotmail帐户时遇到问题，请确保您");
                            strPri.AppendLine("");
                            strPri.AppendLine("如果启用了两步验证或关闭两步验证，请使用“应用密码”登录工具。");
                            strPri.AppendLine("");
                            strPri.AppendLine("");
                            strPri.AppendLine("Examplesoft Privacy Policy.");

                            // Environment.NewLine is swapped for "<br />" so the label renders the
                            // line breaks as markup.
                            m_ObjLoginInfoView.labelX_CN.Text = strPri.ToString().Replace(Environment.NewLine, "<br />");
                            m_ObjLoginInfoView.lnkLbl_auth.Text = "点击这里";
                            m_ObjLoginInfoView.lnkLbl_Apps.Text = "点击这里";
                            m_ObjLoginInfoView.lnkLbl_auth.Location = new Point(455, 30);
                            m_ObjLoginInfoView.lnkLbl_Apps.Location = new Point(160, 80);
                        }
                        break;

                    case "it":
                        {
                            m_ObjLoginInfoView.labelX_EN.Visible = false;
                            m_ObjLoginInfoView.labelX_CN.Visible = false;
                            m_ObjLoginInfoView.labelX_PT.Visible = false;
                            m_ObjLoginInfoView.labelX_It.Visible = true;
                            m_ObjLoginInfoView.labelX_Ru.Visible = false;
                            m_ObjLoginInfoView.labelX_Ger.Visible = false;
                            m_ObjLoginInfoView.labelX_Jp.Visible = false;
                            m_ObjLoginInfoView.labelX_Fr.Visible = false;
                            m_ObjLoginInfoView.labelX_Tn.Visible = false;
                            m_ObjLoginInfoView.labelX_Id.Visible = false;
                            m_ObjLoginInfoView.labelX_Spanish.Visible = false;
                            m_ObjLoginInfoView.lnkLbl_auth.Text = "Clicca qui";
                            m_ObjLoginInfoView.lnkLbl_Apps.Text = "Clicca qui";
                            m_ObjLoginInfoView.lnkLbl_auth.Location = new Point(410, 49);
                            m_ObjLoginInfoView.lnkLbl_Apps.Location = new Point(160, 98);
                        }
                        break;

                    case "ru":
                        {
                            m_ObjLoginInfoView.labelX_EN.Visible = false;
                            m_ObjLoginInfoView.labelX_CN.Visible = false;
                            m_ObjLoginInfoView.labelX_PT.Visible = false;
                            m_ObjLoginInfoView.labelX_It.Visible = false;
                            m_ObjLoginInfoView.labelX_Ru.Visible = true;
                            m_ObjLoginInfoView.labelX_Ger.Visible = false;
                            m_ObjLoginInfoView.labelX_Jp.Visible = false;
                            m_ObjLoginInfoView.labelX_Fr.Visible = false;
                            m_ObjLoginInfoView.labelX_Tn.Visible = false;
                            m_ObjLoginInfoView.labelX_Id.Visible = false;
                            m_ObjLoginInfoView.labelX_Spanish.Visible = false;
                            m_ObjLoginInfoView.lnkLbl_auth.Text = "Кликните сюда";
                            m_ObjLoginInfoView.lnkLbl_Apps.Text = "Кликните сюда";
                            m_ObjLoginInfoView.lnkLbl_auth.Location = new Point(210, 65);
                            m_ObjLoginInfoView.lnkLbl_Apps.Location = new Point(160, 113);
                        }
                        break;

                    case "nl":
                        {
                            m_ObjLoginInfoView.labelX_EN.Visible = false;
                            m_ObjLoginInfoView.labelX_CN.Visible = false;
                            m_ObjLoginInfoView.labelX_PT.Visible = false;
                            m_ObjLoginInfoView.labelX_It.Visible = false;
                            m_ObjLoginInfoView.labelX_Ru.Visible = false;
                            m_ObjLoginInfoView.labelX_Ger.Visible = false;
                            m_ObjLoginInfoView.labelX_Jp.Visible = false;
                            m_ObjLoginInfoView.labelX_Fr.Visible = false;
                            m_ObjLoginInfoView.labelX_Tn.Visible = true;
                            m_ObjLoginInfoView.labelX_Id.Visible = false;
                            m_ObjLoginInfoView.labelX_Spanish.Visible = false;
                            m_ObjLoginInfoView.lnkLbl_auth.Text = "Klik hier";
                            m_ObjLoginInfoView.lnkLbl_Apps.Text = "Klik hier";
                            m_ObjLoginInfoView.lnkLbl_auth.Location = new Point(445, 64);
                            m_ObjLoginInfoView.lnkLbl_Apps.Location = new Point(160, 113);
                        }
                        break;

                    case "de-De":
                        {
                            m_ObjLoginInfoView.labelX_EN.Visible = false;
                            m_ObjLoginInfoView.labelX_PT.Visible = false;
                            m_ObjLoginInfoView.labelX_Ger.Visible = true;
                            m_ObjLoginInfoView.labelX_Jp.Visible = false;
                            m_ObjLoginInfoView.labelX_Fr.Visible = false;
                            m_ObjLoginInfoView.labelX_Spanish.Visible = false;
                            m_ObjLoginInfoView.lnkLbl_auth.Text = "Klick hier";
                            m_ObjLoginInfoView.lnkLbl_Apps.Text = "Klick hier";
                            m_ObjLoginInfoView.lnkLbl_auth.Location = new Point(473, 64);
                            m_ObjLoginInfoView.lnkLbl_Apps.Location = new Point(160, 98);
                        }
                        break;

                    case "id":
                        {
                            m_ObjLoginInfoView.labelX_EN.Visible = false;
                            m_ObjLoginInfoView.labelX_CN.Visible = false;
                            m_ObjLoginInfoView.labelX_PT.Visible = false;
                            m_ObjLoginInfoView.labelX_It.Visible = false;
                            m_ObjLoginInfoView.labelX_Ru.Visible = false;
                            m_ObjLoginInfoView.labelX_Ger.Visible = false;
                            m_ObjLoginInfoView.labelX_Jp.Visible = false;
                            m_ObjLoginInfoView.labelX_Fr.Visible = false;
                            m_ObjLoginInfoView.labelX_Tn.Visible = false;
                            m_ObjLoginInfoView.labelX_Id.Visible = true;
                            m_ObjLoginInfoView.labelX_Spanish.Visible = false;
                            m_ObjLoginInfoView.lnkLbl_auth.Text = "Klik disini";
                            m_ObjLoginInfoView.lnkLbl_Apps.Text = "Klik disini";
                            m_ObjLoginInfoView.lnkLbl_auth.Location = new Point(300, 65);
                            m_ObjLoginInfoView.lnkLbl_Apps.Location = new Point(160, 112);
                        }
                        break;
                }
            }
            catch (Exception ee)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("SysFrmLoginInfoPresenter", "InitializeResource", ee);
            }
        }

        /// <summary>
        /// LoadBackupOptionView
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void LoadBackupOptionView()
        {
            try
            {
                // The same Manager instance is passed on, so the next view shares the state this
                // login set up.
                this.m_ObjNavigator.NavigateToView(ViewNames.SysFrmBackupOption, this.m_ObjManager);
            }
            catch (Exception ee)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("SysFrmLoginInfoPresenter", "LoadBackupOptionView", ee);
            }
        }

        /// <summary>
        /// ValidateUser
        /// </summary>
        /// <param name="p_strUserName"></param>
        /// <param name="p_strPassword"></param>
        /// <param name="p_RememberMe"></param>
        /// <param name="p_BGWorker"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool ValidateUser(string p_strUserName, string p_strPassword, bool p_RememberMe, ref object p_BGWorker)
        {
            // isSuccess becomes true as soon as authentication passes, before the worker starts
            // and credentials are saved; an exception after that point is logged and the method
            // still returns true.
            bool isSuccess = false;
            bool isAuthenticated = false;
            try
            {
                // A null user name throws on ToString inside this check; the catch logs the
                // exception and the method returns false.
                if (string.IsNullOrEmpty(p_strUserName.ToString()) || string.IsNullOrEmpty(p_strPassword))
                {
                    this.m_ObjLoginInfoView.ShowLoginError(Common.Common.MESSAGE_ENTER_CREDENTIALS);
                    return false;
                }
                // A user name containing a space is rejected here, before any network call.
                if (p_strUserName.Contains(" "))
                {
                    this.m_ObjLoginInfoView.ShowLoginError("Invalid user name.");
                    return false;
                }

                // Without DNS resolution, no connection is attempted and the view shows the
                // no-connection message.
                if (!InternetConnectionCheck())
                {
                    this.m_ObjLoginInfoView.ShowLoginError(Common.Common.MESSAGE_NO_INTERNET_CONNECTION);
                    return false;
                }
                // A bare name gets Constants.Domain appended, and the completed address is stored
                // in the DTO that ReadMailBox later reads.
                p_strUserName = DomainCheck(p_strUserName);
                m_ObjViewDTO.m_ObjSysFrmLoginInfoDTO.m_strUserName = p_strUserName;

                // Only the Gmail product restricts the domain, and only by a substring test: any
                // name containing "@gmail.com" passes.
                if (Product.YahooBackup == Constants.ProductName)
                {
                }
                else if (Constants.ProductName == Product.GmailBackup)
                {
                    if (!p_strUserName.Contains("@gmail.com"))
                    {
                        this.m_ObjLoginInfoView.ShowLoginError(Common.Common.MESSAGE_NOT_SUPPORTED_DOMAIN);
                        return false;
                    }
                }

                // Every product goes through this step first; it also opens TcpClientObj and
                // SslStreamObj and may configure the EWS service.
                isAuthenticated = AuthenticateSingleUserForBackUp(p_strUserName, p_strPassword);

                // The Graph client is built only for Hotmail and only after the first step
                // succeeded; the value this call returns is not assigned to isAuthenticated.
                if (Constants.ProductName == Product.HotMailBackup && isAuthenticated)
                {
                    AuthenticateGraphApiForBackup(p_strUserName, p_strPassword);
                }

                if (Constants.ProductName == Product.GmailBackup && isAuthenticated)
                {
                    // For Gmail, the OAuth step decides the result. It can block this thread on
                    // m_ManResetEve until the UI answers, so p_BGWorker must be a BackgroundWorker
                    // with WorkerReportsProgress set, and this call must not run on the thread
                    // that handles its progress reports.
                    isAuthenticated = this.AuthenticateSingleUserForBackUp(p_strUserName, ref p_BGWorker);
                }

                if (isAuthenticated)
                {
                    isSuccess = true;
                    // A fresh worker is created for each successful login, so IsBusy is always
                    // false here. ValidateUser returns without waiting for it, and the folder
                    // table reaches OnFolderList later.
                    BackgroundWorker f_objBackWorker = new BackgroundWorker();
                    f_objBackWorker.WorkerReportsProgress = true;
                    f_objBackWorker.WorkerSupportsCancellation = true;
                    f_objBackWorker.DoWork += new DoWorkEventHandler(f_objBackWorker_DoWork);
                    f_objBackWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(f_objBackWorker_RunWorkerCompleted);
                    if (!f_objBackWorker.IsBusy)
                    {
                        f_objBackWorker.RunWorkerAsync();
                    }


                    if (p_RememberMe)
                    {
                        m_SqlLiteDataBase = SqlLiteDataBase.GetInstance();
                        
                        // The table is created first, so the delete and insert also work on a new
                        // database file.
                        m_SqlLiteDataBase.ExecuteQuery(m_SqlLiteDataBase.m_CreateLoginTable, m_SqlLiteDataBase.m_oSQLiteConnection);
                        // Every existing row is removed before inserting, so the Login table holds
                        // at most one saved login.
                        m_SqlLiteDataBase.ExecuteQuery(m_SqlLiteDataBase.m_DeleteFromLogin, m_SqlLiteDataBase.m_oSQLiteConnection);
                        // Both values are stored only in their StringCipher-encrypted form.
                        var encryptedUsername = StringCipher.Encrypt(p_strUserName, "Password");
                        var encryptedPassword = StringCipher.Encrypt(p_strPassword, "Password");
                        // Single quotes in the ciphertext are doubled so each value stays inside
                        // its SQL string literal.
                        m_SqlLiteDataBase.ExecuteQuery("insert into Login(Username,Password) values('" + encryptedUsername.Replace("'", "''") + "','" + encryptedPassword.Replace("'", "''") + "')", m_SqlLiteDataBase.m_oSQLiteConnection);
                    }
                }
                else
                {
                    isSuccess = false;
                }
            }
            catch (Exception ee)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("SysFrmLoginInfoPresenter", "ValidateUser", ee);
            }
            return isSuccess;
        }


        /// <summary>
        /// CheckRecentHistory
        /// </summary>
        /// <param name="p_Username"></param>
        /// <param name="p_ViewDto"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool CheckRecentHistory(string p_Username, ViewDTO p_ViewDto)
        {
            try
            {
                // The history table is created if needed so the select does not fail on a fresh
                // database.
                m_SqlLiteDataBase.ExecuteQuery(m_SqlLiteDataBase.m_CreateHistoryTable, m_SqlLiteDataBase.m_oSQLiteConnection);
                // The name is lower-cased and its quotes doubled before it is placed in the query,
                // so rows match on the lower-cased user name.
                List<History> lHistory = m_SqlLiteDataBase.GetRecentHistory("select * from History where Username ='" + p_Username.ToLower().Replace("'", "''") + "'");
                // When history exists, it is handed to the DTO and the history view is opened;
                // true tells the caller that navigation already happened.
                if (lHistory.Count > 0)
                {
                    p_ViewDto.m_HistoryDto = lHistory;
                    m_ObjNavigator.NavigateToView(ViewNames.SysFrmBackupHistory, m_ObjManager);
                    return true;
                }
            }
            catch(Exception ex)
            { Common.MessageConst.m_ExceptionLogger.LogError("SysFrmLoginInfoPresenter", "CheckRecentHistory", ex); }
            return false;
        }

        /// <summary>
        /// DomainCheck
        /// </summary>
        /// <param name="p_strUserName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string DomainCheck(string p_strUserName)
        {
            try
            {
                // Example: "alice" becomes "alice" followed by Constants.Domain, while
                // "alice@host" is returned unchanged; a null name throws inside the try and null
                // is returned.
                if (!p_strUserName.Contains("@"))
                {
                    p_strUserName += Constants.Domain;
                }
            }
            catch (Exception ex)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("SysFrmLoginInfoPresenter", "DomainCheck", ex);
            }
            return p_strUserName;
        }

        /// <summary>
        /// InternetConnectionCheck
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool InternetConnectionCheck()
        {
            try
            {
                // Any successful DNS resolution of the configured host counts as being online, and
                // any exception counts as offline; the resolved addresses are not used.
                IPHostEntry hostEntry = Dns.GetHostEntry(AppSettings.InternetCheckHost);
                return true;
            }
            catch (Exception ee)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("SysFrmLoginInfoPresenter", "InternetConnectionCheck()", ee);
                return false;
            }
        }

        /// <summary>
        /// DomainMapper
        /// </summary>
        /// <param name="match"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string DomainMapper(Match match)
        {
            // IdnMapping class with default property values.
            IdnMapping idn = new IdnMapping();

            // Group 1 is the '@' and group 2 is everything after the first '@', so only the domain
            // part is converted.
            string domainName = match.Groups[2].Value;
            try
            {
                // Unicode labels become their ASCII form, for example "bücher.de" becomes
                // "xn--bcher-kva.de"; names that are already ASCII come back unchanged.
                domainName = idn.GetAscii(domainName);
            }
            catch (ArgumentException)
            {
                // The replacement cannot signal failure through its return value, so it records
                // the failure in the shared field for IsValidEmail to test.
                invalid = true;
            }
            return match.Groups[1].Value + domainName;
        }

        /// <summary>
        /// IsValidEmail
        /// </summary>
        /// <param name="strIn"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsValidEmail(string strIn)
        {
            // DomainMapper only ever sets the flag, so it must be cleared before each check or one
            // bad address would fail every later check.
            invalid = false;
            if (String.IsNullOrEmpty(strIn))
                return false;

            // Use IdnMapping class to convert Unicode domain names.
            try
            {
                // Addresses without '@' do not match the pattern and pass through unchanged; the
                // format test below then rejects them.
                strIn = Regex.Replace(strIn, @"(@)(.+)$", this.DomainMapper, RegexOptions.None);
            }
            catch
            {
                return false;
            }

            if (invalid)
                return false;

            // Return true if strIn is in valid e-mail format.
            try
            {
                return Regex.IsMatch(strIn, @"^(?(\"")(\""[^\""]+?\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9]{2,24}))$",
                    RegexOptions.IgnoreCase);
            }
            catch { return false; }
        }

        /// <summary>
        /// AuthenticateGraphApiForBackup
        /// </summary>
        /// <param name="Username"></param>
        /// <param name="Password"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AuthenticateGraphApiForBackup(string Username, string Password)
        {
            bool result = false;
            try
            {
                // Running the async call on the thread pool and blocking on Result keeps its
                // continuations off the caller's synchronization context. Exceptions arrive
                // wrapped in an AggregateException, are logged, and the method returns false.
                result = System.Threading.Tasks.Task.Run(async () =>
                {
                    return await this.GetAuthenticatedClient(Username, Password);
                }).Result;
            }
            catch (Exception ex)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("SysFrmLoginInfoPresenter", "AuthenticateGraphApiForBackup", ex.Message);
                return false;
            }
            return result;
        }

        private async Task<bool> GetAuthenticatedClient(string p_strUserName, string p_strUserPwd)
        {
            var expand = "thumbnails,children";

            Microsoft.Graph.DriveItem res = null;
            bool result = false;
            try
            {
                // The client is stored both in AuthenticationHelper and in Common.Common, where
                // other code reaches it.
                AuthenticationHelper.m_graphClient = AuthenticationHelper.GetAuthenticatedClient(p_strUserName);
                if (AuthenticationHelper.m_graphClient != null)
                {
                    Common.Common.graphClient = AuthenticationHelper.m_graphClient;
                    // Fetching the drive root, with thumbnails and children expanded, acts as a
                    // live request that proves the client can reach the account.
                    var request = AuthenticationHelper.m_graphClient.Me.Drive.Root.Request().Expand(expand);
                    res = await request.GetAsync();
                    if (res != null)
                    {
                        result = true;
                    }
                    result = true;
                }
                else
                {
                    Common.MessageConst.m_ExceptionLogger.LogError("SysFrmLoginInfoPresenter", "GetAuthenticatedClient", "AuthenticationHelper graphclient is null");
                }

            }
            catch (Exception ex)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("SysFrmLoginInfoPresenter", "GetAuthenticatedClient", ex);
            }
            return result;
        }


        /// <summary>
        /// AuthenticateSingleUserForBackUp
        /// </summary>
        /// <param name="Username"></param>
        /// <param name="p_BGworkerObj"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AuthenticateSingleUserForBackUp(string Username, ref object p_BGworkerObj)
        {
            bool isSucceeded = false;
            string strMethodName = "AuthenticateSingleUserForBackUp (String)";
            Google.Apis.Drive.v2.DriveService service = null;

            try
            {
                // Every requested scope is read-only: calendar, calendar events, Drive files and
                // metadata, and contacts.
                string[] scopes = new[]
                {
                    Google.Apis.Calendar.v3.CalendarService.Scope.CalendarReadonly,
                    Google.Apis.Calendar.v3.CalendarService.Scope.CalendarEventsReadonly,
                    Google.Apis.Drive.v2.DriveService.Scope.DriveReadonly,
                    Google.Apis.Drive.v2.DriveService.Scope.DriveMetadataReadonly,
                    "https://www.googleapis.com/auth/contacts.readonly"
                };

                ClientSecrets clientSecrets = new ClientSecrets
                {
                    ClientId = GoogleAccountCredentials.ClientID,
                    ClientSecret = GoogleAccountCredentials.ClientSecret
                };

                this.m_TokenResponsePath = System.Windows
                    .Forms.Application.StartupPath + "\\GoogleApiAuth\\" + Username.Substring(0, Username.LastIndexOf('@'));
                // FileDataStore saves a token under the token response type's full name, a hyphen
                // and the user key, so a missing file means this user has no stored token and will
                // need browser consent.
                if (!File.Exists(m_TokenResponsePath + "\\Google.Apis.Auth.OAuth2.Responses.TokenResponse-" + Username))
                {
                    if (m_ManResetEve == null)
                    {
                        m_ManResetEve = new ManualResetEvent(false);
                    }
                    // Progress value 1 asks the UI whether to continue to consent; this thread
                    // then waits until the UI calls Set on the event.
                    m_ManResetEve.Reset();
                    ((BackgroundWorker)p_BGworkerObj).ReportProgress(1);
                    this.m_ManResetEve.WaitOne();
                    // Resetting again leaves the event unsignaled, so the next wait blocks until
                    // the UI answers again.
                    m_ManResetEve.Reset();
                    if (!this.m_Proceed)
                        return false;
                }

                // The true argument makes the folder path used as given instead of relative to the
                // application data folder.
                FileDataStore lFileStore = new FileDataStore(m_TokenResponsePath, true);

                // Blocks until a token is available, either loaded from the store or obtained
                // through browser consent; the token is saved in lFileStore.
                _userCredentials = GoogleWebAuthorizationBroker.AuthorizeAsync(clientSecrets, scopes, Username, System.Threading.CancellationToken.None, lFileStore).Result;

                service = new Google.Apis.Drive.v2.DriveService(new Google.Apis.Services.BaseClientService.Initializer()
                {
                    HttpClientInitializer = this._userCredentials,
                    ApplicationName = Constants.AppName
                });

                if (this._userCredentials == null)
                {
                    GoogleWebAuthorizationBroker.ReauthorizeAsync(this._userCredentials, System.Threading.CancellationToken.None);
                }
                var flow = this._userCredentials.Flow;
                var tokenObj = flow.DataStore;

                if (this._userCredentials != null)
                {
                    // Asking Drive for the account's own address shows which account actually
                    // granted consent.
                    var request = service.About.Get();
                    request.Fields = "*";
                    var about = request.Execute();
                    var userEmaild = about.User.EmailAddress;

                    // On a mismatch, the user is warned and the whole token folder is deleted, so
                    // the next attempt asks for consent again instead of reusing the other
                    // account's token.
                    if (Username != userEmaild)
                    {
                        Messages.ShowAlert(AppSettings.ProductTitle, "User credentials not matched", Messages.Choice.OK, Messages.IconType.WARNING);

                        try
                        {
                            Directory.Delete(m_TokenResponsePath, true);
                        }
                        catch (Exception ex)
                        {
                            Common.MessageConst.m_ExceptionLogger.LogError("SysFrmLoginInfoPresenter",
                                strMethodName, "Delete Token from path ==" + m_TokenResponsePath);
                        }
                        return false;
                    }
                    // Success requires that the refresh token can still be exchanged for a new
                    // access token.
                    if (_userCredentials.RefreshTokenAsync(System.Threading.CancellationToken.None).Result)
                    {
                        isSucceeded = true;
                    }
                }

                return isSucceeded;
            }
            catch (Exception ex)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("SysFrmLoginInfoPresenter", strMethodName, ex);

                // This inner message is produced when the user refuses consent in the browser.
                // Progress value 2 lets the UI react, and this thread waits for Set before
                // returning false like every other failure.
                if (ex.InnerException?.Message == "Error:\"access_denied\", Description:\"\", Uri:\"\"")
                {
                    if (m_ManResetEve == null)
                    {
                        m_ManResetEve = new ManualResetEvent(false);
                    }
                    m_ManResetEve.Reset();
                    ((BackgroundWorker)p_BGworkerObj).ReportProgress(2);
                    this.m_ManResetEve.WaitOne();
                }
                Common.MessageConst.m_ExceptionLogger.LogError("SysFrmLoginInfoPresenter", strMethodName, ex);
                return isSucceeded = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public StringBuilder Execute(string Command, string User, string Password)
        {
            StringBuilder lServerResponse = null;
            string strLine = null;
            StreamReader strReader = null;
            Stream stream = null;
            try
            {
                // A closed connection triggers a full reconnect through the password-based
                // AuthenticateSingleUserForBackUp before the command is sent.
                if (!this.TcpClientObj.Connected)
                {
                    AuthenticateSingleUserForBackUp(User, Password);
                }
                stream = SslStreamObj;
                lServerResponse = new StringBuilder();
                this.SslStreamObj.Flush();
                stream.Flush();
                stream = SslStreamObj;
                // Every command gets the tag "$ " and a CRLF ending, for example "LOGIN a b" is
                // sent as "$ LOGIN a b\r\n"; the tag is why the response checks look for "$ OK"
                // and "$ NO".
                string modifiedCommand = "$ " + Command + "\r\n";

                if (this.TcpClientObj.Connected && SslStreamObj.CanWrite)
                {
                    Byte[] sendBytes = Encoding.UTF8.GetBytes(modifiedCommand.ToCharArray());
                    stream.Write(sendBytes, 0, sendBytes.Length);
                }
                strReader = new StreamReader(stream);
                // For a LOGIN command, reading stops at the first line ChkForSuccessfulResponse
                // accepts. For other commands, it stops only when the stream ends or the 120
                // second read timeout throws, which is logged, and the partial response is
                // returned.
                while ((strLine = strReader.ReadLine()) != null)
                {
                    lServerResponse.Append(strLine);
                    // ReadLine strips line endings, and AppendLine adds Environment.NewLine back,
                    // which is why callers match server lines followed by "\r\n".
                    lServerResponse.AppendLine();
                    if (Command.Contains("LOGIN"))
                    {
                        if (ChkForSuccessfulResponse(strLine))
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("SysFrmLoginInfoPresenter", "Execute", ex);
            }
            finally
            {
                // Closing the reader also closes the stream beneath it, so SslStreamObj cannot be
                // used after Execute returns.
                if (strReader != null)
                    strReader.Close();
                if (stream != null)
                    stream.Close();
            }
            return lServerResponse;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ChkForSuccessfulResponse(string response)
        {
            if (!string.IsNullOrEmpty(response))
                try
                {
                    if (response.Contains("$ OK") || response.Contains("Success") || response.Contains("$ OK AUTHENTICATE") || response.ToLower().EndsWith("logged in\r\n")
                        || response.EndsWith("$ NO [AUTHENTICATIONFAILED] Invalid credentials(Failure)") || response.EndsWith("$ NO [AUTHENTICATIONFAILED] LOGIN Invalid credentials") || response.EndsWith("$ NO [AUTHENTICATIONFAILED] Invalid credentials (Failure)") || response.EndsWith("$ NO LOGIN failed.")
                        || response.EndsWith("BYE IMAP4rev1 Server logging out"))
                    {
                        return true;
                    }
                    else
                        return false;
                }
                catch (Exception ex)
                {
                    Common.MessageConst.m_ExceptionLogger.LogError("SysFrmLoginInfoPresenter", "ChkForSuccessfulResponse", ex);
                }
            return false;
        }

        /// <summary>
        /// RedirectionUrlValidationCallback
        /// </summary>
        /// <param name="redirectionUrl"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool RedirectionUrlValidationCallback(string redirectionUrl)
        {
            // Return true if the AutoDiscover is OK to proceed.
            bool result = false;
            // A relative or malformed URL makes this constructor throw inside the autodiscover
            // call.
            Uri redirectionValidationUri = new Uri(redirectionUrl);

            if (redirectionValidationUri.Scheme == "https")
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// AuthenticateSingleUserForBackUp
        /// </summary>
        /// <param name="Username"></param>
        /// <param name="Password"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AuthenticateSingleUserForBackUp(string Username, string Password)
        {
            try
            {

                // The name is stored globally before connecting, even when the login later fails.
                MailBackup.Common.Constants.UserName = Username;
                string strResponse = null;
                // 120000 ms is two minutes for both the socket and the TLS stream reads; a failed
                // connection throws and ends in the outer catch with false.
                this.TcpClientObj = new TcpClient(AppSettings.ImapServerName, Convert.ToInt32(AppSettings.PortNumber)) { ReceiveTimeout = 120000 };
                if (this.TcpClientObj.Connected)
                {
                    this.SslStreamObj = new SslStream(this.TcpClientObj.GetStream()) { ReadTimeout = 120000 };
                    // The TLS handshake checks the server certificate against the IMAP server name
                    // using the default validation.
                    this.SslStreamObj.AuthenticateAsClient(AppSettings.ImapServerName);
                    // A well-formed address takes the EWS path and returns there, so the IMAP
                    // LOGIN below is sent only for names that fail IsValidEmail.
                    if (IsValidEmail(Username))
                    {
                        try
                        {
                            Common.Common.ObjEWSService = new ExchangeService(ExchangeVersion.Exchange2013_SP1);
                            // 300000 ms gives each EWS request five minutes; tracing is turned on
                            // for every category.
                            Common.Common.ObjEWSService.Timeout = 300000;
                            Common.Common.ObjEWSService.Credentials = new WebCredentials(Username, Password);
                            Common.Common.ObjEWSService.TraceEnabled = true;
                            Common.Common.ObjEWSService.TraceFlags = TraceFlags.All;

                            // AutodiscoverUrl replaces this Url with the endpoint it discovers for
                            // the address.
                            Common.Common.ObjEWSService.Url = new Uri("HTTPS://ServerName/EWS/Exchange.asmx");
                            Common.Common.ObjEWSService.AutodiscoverUrl(Username, RedirectionUrlValidationCallback);
                            // The same service object is shared with the messaging library, so
                            // both use one set of credentials.
                            TORTEZA.MailExaminerCommon.EWSCommon.ObjEWSService = Common.Common.ObjEWSService;

                            return true;
                        }
                        catch (Exception ex)
                        {
                            // Any failure in the EWS setup, including autodiscover errors, is
                            // shown to the user as invalid credentials.
                            this.m_ObjLoginInfoView.ShowLoginError(Common.Common.MESSAGE_INVALID_CREDENTIALS);
                            return false;
                        }
                    }
                    // Example: for user "a" and password "b", Execute sends "$ LOGIN a b\r\n" and
                    // returns every line read up to the first terminal line.
                    strResponse = Execute("LOGIN " + Username + " " + Password, Username, Password).ToString();
                    // A final "$ NO LOGIN failed." line comes back as "$ NO LOGIN failed.\r\n" and
                    // is reported as invalid credentials.
                    if (strResponse.EndsWith("$ NO [AUTHENTICATIONFAILED] LOGIN Invalid credentials\r\n") || strResponse.Contains("$ NO [AUTHENTICATIONFAILED] Invalid credentials (Failure)\r\n") || strResponse.EndsWith("$ NO LOGIN failed.\r\n"))
                    {
                        this.m_ObjLoginInfoView.ShowLoginError(Common.Common.MESSAGE_INVALID_CREDENTIALS);
                        return false;
                    }
                    // A logout greeting or an empty response means the server dropped the session,
                    // so both connection objects are closed before the error is shown.
                    if (strResponse.EndsWith("BYE IMAP4rev1 Server logging out\r\n") || string.IsNullOrEmpty(strResponse))
                    {
                        TcpClientObj.Close();
                        SslStreamObj.Close();
                        this.m_ObjLoginInfoView.ShowLoginError(Common.Common.MESSAGE_UNABLE_TO_CONNECT);
                        return false;
                    }
                    return true;
                }
            }
            catch (Exception ex)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("SysFrmLoginInfoPresenter", "AuthenticateSingleUserForBackUp", ex);
                return false;
            }
            // Reached when the TcpClient is not connected after construction.
            return false;
        }

        /// <summary>
        /// GetUserNames
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal List<string> GetUserNames()
        {
            List<string> lUserNames = null;
            try
            {
                m_SqlLiteDataBase = SqlLiteDataBase.GetInstance();
                string path = Constants.DatabasePath;
                bool isdbexists = false;
                // File existence is checked before the connection is opened because opening a
                // SQLite connection can create the file; without an existing database the method
                // returns null, not an empty list.
                if (File.Exists(path))
                {
                    isdbexists = true;
                }
                SQLiteConnection lConnection = m_SqlLiteDataBase.GetConnection(path);
                m_SqlLiteDataBase.OpenConnection(lConnection);
                if (isdbexists)
                {
                    lUserNames = m_SqlLiteDataBase.GetUserNames("select * from Login", lConnection);
                }
            }
            catch (Exception ex)
            { Common.MessageConst.m_ExceptionLogger.LogError("SysFrmLoginInfoPresenter", "GetDataTable", ex); }
            return lUserNames;
        }

        /// <summary>
        /// GetUserNamePass
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal List<string> GetUserNamePass()
        {
            List<string> lUserNames = null;
            try
            {
                m_SqlLiteDataBase = SqlLiteDataBase.GetInstance();

                SQLiteConnection lConnection = m_SqlLiteDataBase.GetConnection(Constants.DatabasePath);
                m_SqlLiteDataBase.OpenConnection(lConnection);
                // Creating the Login table first means the select returns nothing on a new
                // database instead of failing.
                m_SqlLiteDataBase.ExecuteQuery(m_SqlLiteDataBase.m_CreateLoginTable, lConnection);
                lUserNames = m_SqlLiteDataBase.GetUserNamePass("select * from Login");
            }
            catch (Exception ex)
            { Common.MessageConst.m_ExceptionLogger.LogError("SysFrmLoginInfoPresenter", "GetUserNamePass", ex); }
            return lUserNames;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ChangeResourceFile()
        {
            try
            {
                // The view and the main form are relabeled before the language is persisted, so a
                // relabeling exception skips saving the setting.
                this.InitializeResource();
                this.m_ObjNavigator.ChangeMainFormResources();
                Settings.SetSettingValue("AppLanguage", AppSettings.AppLanguage);
            }
            catch (Exception ex)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("SysFrmLoginInfoPresenter", "ChangeResourceFile", ex);
            }
        }

        /// <summary>
        /// GetComboBoxText
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetComboBoxText()
        {
            try
            {
                string curAssembly = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // A marker file in the program folder sets the language once and is then deleted;
                // they are checked in this fixed order, and only the first one found is used on
                // this call.
                if (File.Exists(curAssembly + "\\en.txt"))
                {
                    AppSettings.AppLanguage = "en-US";
                    File.Delete(curAssembly + "\\en.txt");
                }
                else if (File.Exists(curAssembly + "\\gr.txt"))
                {
                    AppSettings.AppLanguage = "de-De";
                    File.Delete(curAssembly + "\\gr.txt");
                }
                else if (File.Exists(curAssembly + "\\ja.txt"))
                {
                    AppSettings.AppLanguage = "ja";
                    File.Delete(curAssembly + "\\ja.txt");
                }
                else if (File.Exists(curAssembly + "\\pt.txt"))
                {
                    AppSettings.AppLanguage = "pt-PT";
                    File.Delete(curAssembly + "\\pt.txt");
                }
                else if (File.Exists(curAssembly + "\\sp.txt"))
                {
                    AppSettings.AppLanguage = "es-ES";
                    File.Delete(curAssembly + "\\sp.txt");
                }
                else if (File.Exists(curAssembly + "\\fr.txt"))
                {
                    AppSettings.AppLanguage = "fr";
                    File.Delete(curAssembly + "\\fr.txt");
                }
                else if (File.Exists(curAssembly + "\\cn.txt"))
                {
                    AppSettings.AppLanguage = "zh-CN";
                    File.Delete(curAssembly + "\\cn.txt");
                }
                else if (File.Exists(curAssembly + "\\it.txt"))
                {
                    AppSettings.AppLanguage = "it";
                    File.Delete(curAssembly + "\\it.txt");
                }
                else if (File.Exists(curAssembly + "\\ru.txt"))
                {
                    AppSettings.AppLanguage = "ru";
                    File.Delete(curAssembly + "\\ru.txt");
                }
                else if (File.Exists(curAssembly + "\\nl.txt"))
                {
                    AppSettings.AppLanguage = "nl";
                    File.Delete(curAssembly + "\\nl.txt");
                }
                else if (File.Exists(curAssembly + "\\id.txt"))
                {
                    AppSettings.AppLanguage = "id";
                    File.Delete(curAssembly + "\\id.txt");
                }

                // Lower-casing makes "de-De" match "de-de"; a null language throws and is logged,
                // and a code not listed falls through, in both cases to "English".
                switch (AppSettings.AppLanguage.ToLower())
                {
                    case "en-us":
                        return "English";

                    case "fr":
                        return "français";

                    case "de-de":
                        return "Deutsch";

                    case "ja":
                        return "日本の";

                    case "pt-pt":
                        return "português";

                    case "es-es":
                        return "español";

                    case "zh-cn":
                        return "中文";

                    case "it":
                        return "italiano";

                    case "ru":
                        return "русский";

                    case "nl":
                        return "Nederlands";

                    case "id":
                        return "Indonesia";
                }
            }
            catch (Exception ex)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("SysFrmLoginInfoPresenter", "GetComboBoxText", ex);
            }
            return "English";
        }
    }
}
