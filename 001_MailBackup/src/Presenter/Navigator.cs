using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using MailBackup.Common;
using MailBackup.View;

namespace MailBackup.Presenter
{
    /// <summary>
    /// Creates each view with its presenter and shows it in the main form.
    /// </summary>
    internal class Navigator
    {
        #region members
        internal delegate void FolderList(Hashtable p_ObjHTFolderList);

        /// <summary>
        /// Relays the folder list the login presenter read to the backup options view.
        /// </summary>
        internal event FolderList OnFolderListFound;

        private FrmMain m_ObjMainForm = null;
        private ViewDTO m_ObjViewDTO = null;
        /// <summary>
        /// The last folder list read: a backup options view created after it came still gets it.
        /// </summary>
        private Hashtable m_HTFolderList = null;
        private SysFrmBackupOption m_ObjBackupOption = null;
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Navigator(FrmMain p_ObjMainForm)
        {
            m_ObjMainForm = p_ObjMainForm;
            m_ObjViewDTO = new ViewDTO();
        }

        #region Methods
        /// <summary>
        /// Shows the view p_enmView; the About view opens as a dialog over the current one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void NavigateToView(ViewNames p_enmView, Manager p_ObjManager)
        {
            try
            {
                if (m_ObjMainForm.InvokeRequired)
                {
                    m_ObjMainForm.Invoke(new Action<ViewNames, Manager>(NavigateToView), p_enmView, p_ObjManager);
                    return;
                }
                switch (p_enmView)
                {
                    case ViewNames.SysFrmLoginInfo:
                        {
                            SysFrmLoginInfo lLoginView = new SysFrmLoginInfo();
                            SysFrmLoginInfoPresenter lLoginPresenter = new SysFrmLoginInfoPresenter(this, p_ObjManager, lLoginView, m_ObjViewDTO);
                            lLoginPresenter.OnFolderList += new SysFrmLoginInfoPresenter.FolderList(LoginPresenter_OnFolderList);
                            lLoginView.SetPresenter(lLoginPresenter, m_ObjViewDTO);
                            m_ObjMainForm.ShowView(lLoginView);
                        }
                        break;

                    case ViewNames.SysFrmBackupOption:
                        {
                            // Only the shown options view takes the folder list.
                            OnFolderListFound = null;
                            m_ObjBackupOption = new SysFrmBackupOption(this, m_ObjViewDTO, p_ObjManager);
                            m_ObjMainForm.ShowView(m_ObjBackupOption);
                            if (m_HTFolderList != null)
                                OnFolderListFound(m_HTFolderList);
                        }
                        break;

                    case ViewNames.SysFrmBackupHistory:
                        {
                            SysFrmBackupHistory lHistoryView = new SysFrmBackupHistory();
                            SysFrmBackupHistoryPresenter lHistoryPresenter = new SysFrmBackupHistoryPresenter(this, p_ObjManager, m_ObjViewDTO, lHistoryView);
                            lHistoryView.SetPresenter(lHistoryPresenter, this, p_ObjManager, m_ObjViewDTO);
                            lHistoryPresenter.InitializeResource();
                            m_ObjMainForm.ShowView(lHistoryView);
                        }
                        break;

                    case ViewNames.SysFrmBackupProgress:
                        {
                            SysFrmBackupProgress lProgressView = new SysFrmBackupProgress(p_ObjManager, m_ObjViewDTO);
                            if (m_ObjBackupOption != null)
                                m_ObjBackupOption.OnUpdatePerc += new SysFrmBackupOption.UpdatePerc(lProgressView.SetIncrement);
                            m_ObjMainForm.ShowView(lProgressView);
                        }
                        break;

                    case ViewNames.SysFrmAboutUs:
                        {
                            using (AboutUs lAboutUs = new AboutUs())
                            {
                                new AboutUsPresenter(lAboutUs).ReadResources();
                                lAboutUs.ShowDialog(m_ObjMainForm);
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Navigator", "NavigateToView", ex);
            }
        }

        /// <summary>
        /// Re-reads the main form's texts in the current language.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void ChangeMainFormResources()
        {
            try
            {
                m_ObjMainForm.ReadResources();
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Navigator", "ChangeMainFormResources", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LoginPresenter_OnFolderList(Hashtable p_HTFolderList)
        {
            m_HTFolderList = p_HTFolderList;
            if (OnFolderListFound != null)
                OnFolderListFound(p_HTFolderList);
        }
        #endregion
    }
}
