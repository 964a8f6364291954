/*
 * Provides the backup options panel: picking mail folders, data categories, a destination folder
 * and date filters, then starting the export. Folder buttons share the DTO's selected-folder list
 * with the Select All button, and each toggle updates the list, the button's look and the Select
 * All check image. The Load handler sets the category flags and theming for whichever Product
 * value is active and ends by marking mail as selected. The Start handler copies the path and
 * dates into the DTO, then runs the presenter's validation and the license checks. Only then does
 * it raise EStartBtnClick, open the progress view, store the folder ids and report the starting
 * percentage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;
using MailBackup.Common;
using MailBackup.Presenter;
using MailBackup.Properties;
using TORTEZA.SysMessagingItems;
using TORTEZA.SysLocalLibrary;
using LicenseModule.Classes;
using SysTools.Web.CustomerManagement.Client.Models;
namespace MailBackup.View
{
    public partial class SysFrmBackupOption : UserControl
    {
        /// <summary>
        /// Builds the Select All button at f_BtnPoint and moves the point one row down, so the
        /// caller can place folder buttons under it. It can be called from a worker thread: the
        /// call is then marshalled to the panel's UI thread and the new point is copied back. Any
        /// exception is logged and not rethrown, and the point is then left as it was.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddSelectAllButton(ref Point f_BtnPoint)
        {
            try
            {
                // Controls may only be created and added on the thread that owns the panel, so a
                // call from another thread is sent through Invoke and nothing is built on the
                // calling thread.
                if (pnlFolder.InvokeRequired)
                {
                    // The point travels in an argument array because it is a ref parameter. After
                    // the marshalled call returns, the array holds the value the UI-thread call
                    // left in it.
                    object[] lArgs = new object[] { f_BtnPoint };
                    pnlFolder.Invoke(new AddSelectAllFolder(AddSelectAllButton), lArgs);
                    // Reading the point back from the array is what lets the caller see the
                    // 28-pixel advance. Without this line the first folder button would land on
                    // top of Select All.
                    f_BtnPoint = (Point)lArgs[0];
                }
                else
                {
                    Button btnSelectAll = new Button();
                    // Anchoring left and right makes the button stretch when the panel is resized.
                    btnSelectAll.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                    btnSelectAll.BackgroundImageLayout = ImageLayout.None;
                    btnSelectAll.FlatAppearance.BorderColor = Constants.ThemeColor;
                    btnSelectAll.FlatAppearance.MouseDownBackColor = Color.White;
                    btnSelectAll.FlatAppearance.MouseOverBackColor = Color.White;
                    btnSelectAll.FlatStyle = FlatStyle.Flat;
                    btnSelectAll.ForeColor = Constants.ThemeColor;
                    // The button starts with the active check image, so the initial state shows
                    // all folders as selected. btnFolder_Click later switches between this image
                    // and the unchecked one.
                    btnSelectAll.Image = Constants.ActiveCheckBoxImage;
                    btnSelectAll.Font = new Font("Segoe UI", 11.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
                    btnSelectAll.ImageAlign = ContentAlignment.MiddleRight;
                    btnSelectAll.Location = f_BtnPoint;
                    // The advance equals the button height set below. For example, a start point
                    // of (5, 5) places the button at (5, 5) and hands back (5, 33) for the next
                    // control.
                    f_BtnPoint.Y = f_BtnPoint.Y + 28;
                    btnSelectAll.Margin = new Padding(0);
                    btnSelectAll.Name = "Select All";
                    // Ten pixels narrower than the panel, so it fits inside the panel's width.
                    btnSelectAll.Size = new Size(pnlFolder.Width - 10, 28);
                    // The caption comes from the resource manager in the current application
                    // language, not from the Name set above.
                    btnSelectAll.Text = Common.Common.m_ResourcesManager.GetString("BACKUP_BTN_SELECT_ALL_FOLDERS", AppSettings.AppLanguage);
                    btnSelectAll.TextAlign = ContentAlignment.MiddleLeft;
                    btnSelectAll.UseVisualStyleBackColor = true;
                    // Clicks go to SelectFolders_Click, not to the per-folder toggle handler.
                    btnSelectAll.Click += new EventHandler(SelectFolders_Click);
                    pnlFolder.Controls.Add(btnSelectAll);
                }
            }
            catch (Exception f_ex)
            {
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "AddSelectAllButton", f_ex);
            }
        }
      
        /// <summary>
        /// Toggles one folder in or out of the DTO's selected-folder list; each folder button's Tag
        /// must hold its Folder. It then brings the Select All button's image and the
        /// m_AllFolderSelected flag in line with whether every folder is selected. Failures, such
        /// as a Tag that is not a Folder, are logged and the click is ignored.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
  System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void btnFolder_Click(object sender, EventArgs e)
        {
            try
            {
                Button iBtnFolder = sender as Button;
                bool iblnContains = false;
                //Setting folder button
                if(m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders != null && m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders.Count > 0)
                {
                    if (m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders.Contains((TORTEZA.SysMessagingItems.Folder)iBtnFolder.Tag))
                    {
                        iblnContains = true;
                    }
                }

                if (iblnContains)
                {
                    // Deselect: the folder leaves the list and the button takes the unchecked
                    // look.
                    m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders.Remove((TORTEZA.SysMessagingItems.Folder)iBtnFolder.Tag);
                    SetButtonUnCheckedProperties(iBtnFolder);
                }
                else
                {
                    TORTEZA.SysMessagingItems.Folder iSelectedFolder = (TORTEZA.SysMessagingItems.Folder)iBtnFolder.Tag;
                    // Adds the folder only if it is not already present, so repeated clicks never
                    // produce duplicate entries.
                    if(!m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders.Contains(iSelectedFolder))
                        m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders.Add(iSelectedFolder);
                    SetButtonCheckedProperties(iBtnFolder);
                }
                
                // The code treats the panel's first control as the Select All button and every
                // other control as a folder button, so Count - 1 is the number of folders.
                // Example: Select All plus 5 folders gives 6 controls, and all are selected when
                // the list holds 5.
                if (this.pnlFolder.Controls.Count-1 == m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders.Count)
                {
                    // The first control is cast to Button here, so the panel's first child has to
                    // be the Select All button.
                    this.m_AllFolderSelected = true;
                    ((Button)pnlFolder.Controls[0]).Image = Common.Constants.ActiveCheckBoxImage;
                }
                else
                {
                    this.m_AllFolderSelected = false;
                    ((Button)pnlFolder.Controls[0]).Image = Resources.Unactive_Checkbox2;
                }
                // Processes pending window messages so the image changes repaint right away.
                Application.DoEvents();
            }
            catch (Exception f_eException)
            {
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "f_btnFolder_Click", f_eException);
            }
        }
        /// <summary>
        /// This and the other MouseEnter/MouseLeave handlers below pass the sender to the shared
        /// hover-colour helpers. Each handler casts sender to Button, so it may only be wired to
        /// Button controls.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
  System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void f_btnFolder_MouseLeave(object sender, EventArgs e)
        {
            SetButtonColorOnLeaveMouse((Button)sender);           
        }

        [System.Runtime.CompilerServices.MethodImpl(
  System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void f_btnFolder_MouseEnter(object sender, EventArgs e)
        {
            SetButtonColorOnEnterMouse((Button)sender);         
        }
        /// <summary>
        /// Starts a backup when the options pass validation and a license or demo mode allows an
        /// export. Otherwise it shows the validation message and switches the option tabs toward
        /// the filters. Every exception is caught, and its message and stack trace are logged as
        /// two separate entries.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
  System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void btnStart_Click(object sender, EventArgs e)
        {
            bool isValid = false;
            float Percentage=0;
            try
            {
                // When the destination is still the bare Desktop path set at load, exports are
                // sent into a fixed subfolder on the Desktop, which is created if it does not
                // exist. A path picked with Browse skips this step.
                if(txtDestinationPath.Text == Environment.GetFolderPath(Environment.SpecialFolder.Desktop))
                {
                    string filepath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                    filepath += "\\Contoso Hotmail Backup";

                    if (!Directory.Exists(filepath))
                    {
                        Directory.CreateDirectory(filepath);
                    }
                    // The text box is rewritten to the subfolder path so that the DTO, filled on
                    // the next lines, receives the subfolder rather than the Desktop itself.
                    txtDestinationPath.Text = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\Contoso Hotmail Backup";
                }
                
                string mailFolderProp = null;
                bool isMailTabChanged = false;
                m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_strDestPath = this.txtDestinationPath.Text;
                // The From date is copied only when filtering and time intervals are both on, so
                // with filters off the DTO keeps its earlier From value. The To date is always
                // copied.
                if (m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bIsApplyFilter && m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bIsTimeIntervals)
                    m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_DtFromDate = this.dateTimeFrom.Value;
                m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_DtToDate = this.dateTimeTo.Value;
                var ActivateUser = new Activate();
                // The activation code is read again on every Start click. An empty or null result
                // switches the application to demo mode before validation runs.
                ConfigConstant.ActivationCode = ActivateUser.ReadJsonFile();
                if (String.IsNullOrEmpty(ConfigConstant.ActivationCode))
                    Constants.IsDemoVersion = true;
                else
                    Constants.IsDemoVersion = false;

                // ValidateAllFields reports its failure text through mailFolderProp and may set
                // isMailTabChanged. Both values are used only in the failure branch below.
                if (m_ObjBackupOptionPresenter.ValidateAllFields(out mailFolderProp, ref isMailTabChanged))
                {
                    Constants.IsComplete = false;
                    Constants.IsLogOut = false;
                    // Demo mode only shows a warning here and then still goes on to the export
                    // below, because IsDemoVersion satisfies the later check.
                    if (Constants.IsDemoVersion)
                    {
                        Messages.ShowAlert(AppSettings.ProductTitle, Common.Common.DEMO_LIMITAION_EXPORT_MESSAGE, Messages.Choice.OK, Messages.IconType.WARNING);
                    }
                    else
                    {
                        
                        // The incremental flag is read from the button's Tag, which must hold a
                        // bool. Any other value throws, which ends up in the outer log.
                        Constants.IsIncremental = (bool)btn_IncreBackup.Tag;
                        ActivateUser.CheckActivationKey(ConfigConstant.ActivationCode);
                        // isValid holds the quota result, and the user is activated only when the
                        // quota check passes. If the quota check fails on an activated copy,
                        // IsDemoVersion and isValid are both false, so no export starts and no
                        // alert is shown.
                        isValid = ActivateUser.CheckQouta();
                        if (isValid)
                        {
                            LicenseValidity License = ActivateUser.ActivateUser(Constants.UserName);
                            // A failed activation drops back to demo mode and marks the stored
                            // status as not activated. If incremental backup was requested, the
                            // user is told it will not run and it is turned off. Otherwise a
                            // quota-full warning is shown.
                            if (License.ActivationStatus)
                            {
                                Constants.IsDemoVersion = false;
                            }
                            else
                            {
                                Constants.IsDemoVersion = true;
                                ActivateUser.ChangeActivationStatus("Not Activated");
                                if (Constants.IsIncremental)
                                {
                                    Messages.ShowAlert(AppSettings.ProductTitle, Common.Common.DEMO_LIMITAION_EXPORT_MESSAGE + " Incremental backup will not work.", Messages.Choice.OK, Messages.IconType.WARNING);
                                    Constants.IsIncremental = false;
                                }
                                else
                                {
                                    Messages.ShowAlert(AppSettings.ProductTitle, "License Quota Full. " + Common.Common.DEMO_LIMITAION_EXPORT_MESSAGE, Messages.Choice.OK, Messages.IconType.WARNING);
                                }
                            }
                        }
                    }
                    // The export runs in demo mode or after a passed quota check. With a passed
                    // quota check but failed activation, both are true.
                    if (Constants.IsDemoVersion | isValid)
                    {
                        Constants.IsExporting = true;
                        try
                        {
                            // EStartBtnClick is raised before the export starts. Its handlers'
                            // exceptions are ignored so that the export still goes ahead.
                            if (EStartBtnClick != null)
                                EStartBtnClick();
                        }
                        catch (Exception) { };

                        // The order matters. The progress view is loaded first, then the selected
                        // folder ids are stored, and then the percentage is computed from them and
                        // passed to OnUpdatePerc.
                        m_ObjBackupOptionPresenter.LoadBackupProgressView();
                        // The folder ids are stored before CalculatePercentage runs, because the
                        // percentage is computed from them.
                        m_ObjBackupOptionPresenter.InsertFolderIdInDataBase();
                        Percentage = m_ObjBackupOptionPresenter.CalculatePercentage();
                        // OnUpdatePerc is optional. Without subscribers the percentage is
                        // calculated but goes nowhere.
                        if (OnUpdatePerc != null)
                            OnUpdatePerc(Percentage);
                    }
                }
                else
                {
                    // On validation failure, filtering is forced on and its tab is enabled. The
                    // code then steps the tab strip forward once before the corrections below.
                    Messages.ShowAlert(AppSettings.ProductTitle, mailFolderProp, Messages.Choice.OK, Messages.IconType.ERROR);
                    m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bIsApplyFilter = true;
                    stiFilters.Enabled = true;
                    stcOptionFilter.SelectNextTab();
                    // After that step: if validation flagged the mail tab and tab 1 is now
                    // showing, the strip goes back one tab. If it did not, and tab 0 is still
                    // showing, the strip steps forward once more.
                    if(isMailTabChanged  && stcOptionFilter.SelectedTabIndex == 1)
                    {
                        stcOptionFilter.SelectPreviousTab();
                    }
                    else if (!isMailTabChanged && stcOptionFilter.SelectedTabIndex==0)
                    {
                        stcOptionFilter.SelectNextTab();
                    }
                }
            }
            catch (Exception f_exception)
            {
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "btnStart_Click", f_exception.Message);
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "btnStart_Click", f_exception.StackTrace);                
            }
        }
        /// <summary>
        /// Runs when the control loads. It fills string resources, shows the busy indicator, and
        /// then themes the panel and sets default category selections. The branch that runs depends
        /// on the active Product value, and a value matching no branch leaves the flags and theming
        /// untouched.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
  System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SysFrmBackupOption_Load(object sender, EventArgs e)
        {
            // String resources are filled first, before any caption-dependent setup below.
            m_ObjBackupOptionPresenter.InitializeStringResources();
            // The Processing indicator is shown and put on top here. It is not hidden anywhere in
            // this method.
            Processing.IsRunning = true;
            Processing.BringToFront();
            Processing.Visible = true;
            lblDateFilters.ForeColor = Constants.ThemeColor;
            // This branch turns off the contact, calendar and document categories and collapses
            // table rows 1 to 4 to zero height. It does not set a default destination, so the
            // Desktop subfolder step in the Start handler does not apply here unless the user
            // browses to the Desktop itself.
            if (Constants.ProductName == Product.YahooBackup)
            {
                m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisContactSelect = false;
                m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisCalendarSelect = false;
                m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisDocSelect = false;

                // RowStyles indices 1 to 4 must exist in tableMain, or this line throws during
                // Load.
                tableMain.RowStyles[1].Height = 0;
                tableMain.RowStyles[2].Height = 0;
                tableMain.RowStyles[3].Height = 0;
                tableMain.RowStyles[4].Height = 0;
                btnCalendar.Visible = false;
                btnMails.Visible = false;
                btnContacts.Visible = false;
                btnDocument.Visible = false;
                lblSelectDestination.ForeColor = Constants.ThemeColor;
                lblSelectFolders.ForeColor = Constants.ThemeColor;
                lblSelectFormat.ForeColor = Constants.ThemeColor;
                stiFilters.TabColor.Default.Selected.Text = Constants.ThemeColor;
                stiOptions.TabColor.Default.Selected.Text = Constants.ThemeColor;
                rbtnEML.CheckBoxImageChecked = Constants.CheckBoxCheckedImage;
                rbtnMbox.CheckBoxImageChecked = Constants.CheckBoxCheckedImage;
                rbtnMsg.CheckBoxImageChecked = Constants.CheckBoxCheckedImage;
                rbtnPst.CheckBoxImageChecked = Constants.CheckBoxCheckedImage;
                rbtnEML.CheckBoxImageUnChecked = Constants.CheckBoxUncheckedImage;
                rbtnMbox.CheckBoxImageUnChecked = Constants.CheckBoxUncheckedImage;
                rbtnMsg.CheckBoxImageUnChecked = Constants.CheckBoxUncheckedImage;
                rbtnPst.CheckBoxImageUnChecked = Constants.CheckBoxUncheckedImage;
                lblSelectDestination.BackgroundImage = Constants.StripImage;
                lblSelectFolders.BackgroundImage = Constants.StripImage;
                lblSelectFormat.BackgroundImage = Constants.StripImage;
                lblDateFilters.BackgroundImage = Constants.StripImage;
                btnBrowse.BackgroundImage = Constants.BtnBgImage;
                btnStart.BackgroundImage = Constants.BtnBgImage;
                Processing.ProgressColor = Constants.ThemeColor;
            }
            else if (Constants.ProductName == Product.HotMailBackup)
            {
                // This branch preselects every category including notes, tasks and documents, and
                // defaults the destination to the Desktop. The Start handler then redirects that
                // path into its subfolder.
                m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisContactSelect = true;
                m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisCalendarSelect = true;
                m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisNotesSelect = true;
                m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisTaskSelect = true;
                m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisDocSelect = true;

                txtDestinationPath.Text = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                // The ICS and VCF flags are cleared here. These are shared static settings, so
                // this affects every user of Common.Common, not just this panel.
                Common.Common.ICS = false;
                Common.Common.VCF = false;
                lblSelectCategory.ForeColor = Constants.ThemeColor;
                btnCalendar.FlatAppearance.BorderColor = Constants.ThemeColor;
                btnMails.FlatAppearance.BorderColor = Constants.ThemeColor;
                btnDocument.FlatAppearance.BorderColor = Constants.ThemeColor;
                btnContacts.FlatAppearance.BorderColor = Constants.ThemeColor;
                btnTask.FlatAppearance.BorderColor = Constants.ThemeColor;
                btnNotes.FlatAppearance.BorderColor = Constants.ThemeColor;
                // Index 0 must exist in each combo box's items. An empty list makes SelectedIndex
                // = 0 throw here.
                cmbSelect_EmailFormat.SelectedIndex = 0;
                cmb_NamingConvention.SelectedIndex = 0;
                cmb_Vcardversion.SelectedIndex = 0;
                lblSelectDestination.ForeColor = Constants.ThemeColor;
                lblSelectFolders.ForeColor = Constants.ThemeColor;
                lblSelectFormat.ForeColor = Constants.ThemeColor;
                stiFilters.TabColor.Default.Selected.Text = Constants.ThemeColor;
                stiOptions.TabColor.Default.Selected.Text = Constants.ThemeColor;
                rbtnEML.CheckBoxImageChecked = Constants.CheckBoxCheckedImage;
                rbtnMbox.CheckBoxImageChecked = Constants.CheckBoxCheckedImage;
                rbtnMsg.CheckBoxImageChecked = Constants.CheckBoxCheckedImage;
                rbtnPst.CheckBoxImageChecked = Constants.CheckBoxCheckedImage;
                rbtnEML.CheckBoxImageUnChecked = Constants.CheckBoxUncheckedImage;
                rbtnMbox.CheckBoxImageUnChecked = Constants.CheckBoxUncheckedImage;
                rbtnMsg.CheckBoxImageUnChecked = Constants.CheckBoxUncheckedImage;
                rbtnPst.CheckBoxImageUnChecked = Constants.CheckBoxUncheckedImage;
                lblSelectDestination.BackgroundImage = Constants.StripImage;
                lblSelectFolders.BackgroundImage = Constants.StripImage;
                lblSelectFormat.BackgroundImage = Constants.StripImage;
                lblDateFilters.BackgroundImage = Constants.StripImage;
                btnBrowse.BackgroundImage = Constants.BtnBgImage;
                btnStart.BackgroundImage = Constants.BtnBgImage;
                Processing.ProgressColor = Constants.ThemeColor;
            }
            else if (Constants.ProductName == Product.OutlookBackup)
            {
                // This branch preselects contacts, calendar, tasks and notes, but not documents.
                // It defaults the destination to the Desktop, like the branch above, and sets no
                // vCard version.
                m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisContactSelect = true;
                m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisCalendarSelect = true;
                m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisDocSelect = false;
                m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisTaskSelect = true;
                m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisNotesSelect = true;

                txtDestinationPath.Text = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                                
                Common.Common.ICS = false;
                Common.Common.VCF = false;
                cmbSelect_EmailFormat.SelectedIndex = 0;
                cmb_NamingConvention.SelectedIndex = 0;
                rbtnEML.CheckBoxImageChecked = Constants.CheckBoxCheckedImage;
                rbtnMbox.CheckBoxImageChecked = Constants.CheckBoxCheckedImage;
                rbtnMsg.CheckBoxImageChecked = Constants.CheckBoxCheckedImage;
                rbtnPst.CheckBoxImageChecked = Constants.CheckBoxCheckedImage;
                rbtnEML.CheckBoxImageUnChecked = Constants.CheckBoxUncheckedImage;
                rbtnMbox.CheckBoxImageUnChecked = Constants.CheckBoxUncheckedImage;
                rbtnMsg.CheckBoxImageUnChecked = Constants.CheckBoxUncheckedImage;
                rbtnPst.CheckBoxImageUnChecked = Constants.CheckBoxUncheckedImage;
                lblSelectDestination.BackgroundImage = Constants.StripImage;
                lblSelectFolders.BackgroundImage = Constants.StripImage;
                lblSelectFormat.BackgroundImage = Constants.StripImage;
                lblDateFilters.BackgroundImage = Constants.StripImage;
                btnBrowse.BackgroundImage = Constants.BtnBgImage;
                btnStart.BackgroundImage = Constants.BtnBgImage;
                Processing.ProgressColor = Constants.ThemeColor;
            }
            // Mail is selected for every product, in EML format where no format was chosen above.
            m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisEmailSelect = true;
            // Example: with only the PST flag set, the expression gives false and EML stays off.
            // With no format flag set, EML becomes true.
            ViewDTO.SysFrmBackupOptionDTO lOptions = m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO;
            lOptions.m_bisRBEML = !(lOptions.m_bisRBPST || lOptions.m_bisRBMBOX || lOptions.m_bisRBMSG || lOptions.m_bisRBPDF);
        }

        [System.Runtime.CompilerServices.MethodImpl(
System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void btnBrowse_Click(object sender, EventArgs e)
        {
            // The dialog is disposed by the using block. Cancel leaves both the text box and the
            // DTO path unchanged.
            try
            {
                using (FolderBrowserDialog objFolderBrowser = new FolderBrowserDialog())
                if (DialogResult.OK == objFolderBrowser.ShowDialog())
                {
                    txtDestinationPath.Text = objFolderBrowser.SelectedPath;
                    // The DTO path is set at once here, although the Start handler copies it again
                    // from the text box.
                    m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_strDestPath = this.txtDestinationPath.Text;
                }
            }
            catch (Exception f_eException)
            {
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "btnBrowse_Click", f_eException);
            }
        }

          
        /// <summary>
        /// This and the following MouseEnter/MouseLeave handlers give the category, browse, start,
        /// delete and filter buttons the same hover colouring.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
  System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void btnMails_MouseLeave(object sender, EventArgs e)
        {
            SetButtonColorOnLeaveMouse((Button)sender);
        }

        [System.Runtime.CompilerServices.MethodImpl(
  System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void btnMails_MouseEnter(object sender, EventArgs e)
        {
            SetButtonColorOnEnterMouse((Button)sender);
        }
        [System.Runtime.CompilerServices.MethodImpl(
  System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void btnCalendar_MouseEnter(object sender, EventArgs e)
        {
            SetButtonColorOnEnterMouse((Button)sender);
        }

        [System.Runtime.CompilerServices.MethodImpl(
  System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void btnCalendar_MouseLeave(object sender, EventArgs e)
        {
            SetButtonColorOnLeaveMouse((Button)sender);
        }
        [System.Runtime.CompilerServices.MethodImpl(
  System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void btnContacts_MouseLeave(object sender, EventArgs e)
        {
            SetButtonColorOnLeaveMouse((Button)sender);
        }
        [System.Runtime.CompilerServices.MethodImpl(
  System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void btnContacts_MouseEnter(object sender, EventArgs e)
        {
            SetButtonColorOnEnterMouse((Button)sender);
        }
        [System.Runtime.CompilerServices.MethodImpl(
  System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void btnDocument_MouseEnter(object sender, EventArgs e)
        {
            SetButtonColorOnEnterMouse((Button)sender);
        }
        [System.Runtime.CompilerServices.MethodImpl(
  System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void btnDocument_MouseLeave(object sender, EventArgs e)
        {
            SetButtonColorOnLeaveMouse((Button)sender);
        }

        [System.Runtime.CompilerServices.MethodImpl(
  System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void btnBrowse_MouseLeave(object sender, EventArgs e)
        {
            SetButtonColorOnLeaveMouse((Button)sender);
        }

        [System.Runtime.CompilerServices.MethodImpl(
  System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void btnBrowse_MouseEnter(object sender, EventArgs e)
        {
            SetButtonColorOnEnterMouse((Button)sender);
        }
        [System.Runtime.CompilerServices.MethodImpl(
  System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void btnStart_MouseEnter(object sender, EventArgs e)
        {
            SetButtonColorOnEnterMouse((Button)sender);
        }

        [System.Runtime.CompilerServices.MethodImpl(
  System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void btnStart_MouseLeave(object sender, EventArgs e)
        {
            SetButtonColorOnLeaveMouse((Button)sender);
        }

        [System.Runtime.CompilerServices.MethodImpl(
System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void btnDeleteAfterDownload_MouseEnter(object sender, EventArgs e)
        {
            SetButtonColorOnEnterMouse((Button)sender);
        }

        [System.Runtime.CompilerServices.MethodImpl(
System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void btnDeleteAfterDownload_MouseLeave(object sender, EventArgs e)
        {
            SetButtonColorOnLeaveMouse((Button)sender);
        }
        [System.Runtime.CompilerServices.MethodImpl(
 System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void btnApplyFilter_MouseLeave(object sender, EventArgs e)
        {
            SetButtonColorOnLeaveMouse((Button)sender);
        }

        [System.Runtime.CompilerServices.MethodImpl(
System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void btnApplyFilter_MouseEnter(object sender, EventArgs e)
        {
            SetButtonColorOnEnterMouse((Button)sender);
        }

        /// <summary>
        /// Any key pressed while the button has focus resets its border to the theme colour.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void btnContacts_KeyPress(object sender, KeyPressEventArgs e)
        {
            ((Button)sender).FlatAppearance.BorderColor = Constants.ThemeColor;
        }

        /// <summary>
        /// Same border reset as the contacts key handler, for the mail button.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void btnMails_KeyPress(object sender, KeyPressEventArgs e)
        {
            ((Button)sender).FlatAppearance.BorderColor = Constants.ThemeColor;
        }

        /// <summary>
        /// Does nothing when raised; calendar selection is toggled in btnCalendar_Click.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void btnCalendar_MouseClick(object sender, MouseEventArgs e)
        {
            
        }

        /// <summary>
        /// Does nothing when raised.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void btnCalendar_MouseUp(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Flips the calendar category flag in the DTO and switches the button's checked look to
        /// match. The flag's start value comes from Load, so it depends on the active product.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void btnCalendar_Click(object sender, EventArgs e)
        {
            try
            {
                if (m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisCalendarSelect)
                {
                    m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisCalendarSelect = false;
                    SetButtonUnCheckedProperties((Button)sender);
                }
                else
                {
                    m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisCalendarSelect = true;
                    SetButtonCheckedProperties((Button)sender);
                }
            }
            catch (Exception f_eException)
            {
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "btnCalendar_Click", f_eException);
            }
        }

        /// <summary>
        /// Flips the mail category flag and its button's look. Load always sets this flag to true,
        /// so the first click deselects mail.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(
System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void btnMails_Click(object sender, EventArgs e)
        {
            try
            {
                if (m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisEmailSelect)
                {
                    m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisEmailSelect = false;
                    SetButtonUnCheckedProperties((Button)sender);
                }
                else
                {
                    m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisEmailSelect = true;
                    SetButtonCheckedProperties((Button)sender);
                }
            }
            catch (Exception f_eException)
            {
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "btnMails_Click", f_eException);
            }
        }
    }
    
}
