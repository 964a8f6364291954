using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace MailBackup.View
{
    public partial class SysFrmBackupOption : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.Panel pnlMainOptions;
        private System.Windows.Forms.Panel pnlTable;
        private System.Windows.Forms.Panel panelEmailFormat;
        private System.Windows.Forms.Panel pnlDestinationPath;
        private System.Windows.Forms.Panel pnlFilter;
        private System.Windows.Forms.Panel pnlExportType;
        private System.Windows.Forms.Panel pnlDateFilter;
        private System.Windows.Forms.TableLayoutPanel tlpDateFilter;
        private System.Windows.Forms.Panel pnlTimeIntervals;
        private System.Windows.Forms.Panel pnlDateControls;
        private System.Windows.Forms.DateTimePicker dateTimeTo;
        private System.Windows.Forms.DateTimePicker dateTimeFrom;
        private System.Windows.Forms.TableLayoutPanel tableMain;
        private System.Windows.Forms.Panel pnlMain;
        internal System.Windows.Forms.Button btnApplyFilter;
        internal System.Windows.Forms.Button btnDeleteAfterDownload;
        internal System.Windows.Forms.Button btnMails;
        internal System.Windows.Forms.Button btnDocument;
        internal System.Windows.Forms.Button btnContacts;
        internal System.Windows.Forms.Button btnCalendar;
        internal System.Windows.Forms.Button btnTimeInterval;
        internal System.Windows.Forms.Label lblTo;
        internal System.Windows.Forms.Label lblFrom;
        private System.Windows.Forms.Panel pnlStart;
        private System.Windows.Forms.TableLayoutPanel tlpMain;
        private System.Windows.Forms.TableLayoutPanel tlpFilters;
        private System.Windows.Forms.TableLayoutPanel tlpDestinationPath;
        private System.Windows.Forms.Panel pnlFormatOptions;
        private DevComponents.DotNetBar.Controls.CheckBoxX rbtnPst;
        private DevComponents.DotNetBar.Controls.CheckBoxX rbtnMbox;
        private DevComponents.DotNetBar.Controls.CheckBoxX rbtnMsg;
        private DevComponents.DotNetBar.Controls.CheckBoxX rbtnEML;
        private System.Windows.Forms.Panel pnlBrowse;
        private DevComponents.DotNetBar.SuperTabControl stcOptionFilter;
        private DevComponents.DotNetBar.SuperTabControlPanel superTabControlPanelFilters;
        private DevComponents.DotNetBar.SuperTabItem stiFilters;
        private DevComponents.DotNetBar.SuperTabControlPanel superTabControlPanelOptions;
        private DevComponents.DotNetBar.SuperTabItem stiOptions;
        private System.Windows.Forms.Panel pnlMainFilters;
        private System.Windows.Forms.Panel pnlSelectCategory;
        private System.Windows.Forms.Label lblNoteSelectCategory;
        internal SysControls.SysButton btnBrowse;
        internal SysControls.SysButton btnStart;
        private System.Windows.Forms.Panel pnlFilters;
        private System.Windows.Forms.Panel pnlFolder;
        private DevComponents.DotNetBar.Controls.CircularProgress Processing;
        private DevComponents.DotNetBar.LabelX lblSelectCategory;
        private DevComponents.DotNetBar.LabelX lblSelectDestination;
        private DevComponents.DotNetBar.Controls.TextBoxX txtDestinationPath;
        private DevComponents.DotNetBar.LabelX lblDateFilters;
        private DevComponents.DotNetBar.LabelX lblSelectFormat;
        private DevComponents.DotNetBar.LabelX lblSelectFolders;
        private System.Windows.Forms.ImageList ImgList;
        private DevComponents.AdvTree.AdvTree advTreeView;
        private DevComponents.AdvTree.NodeConnector nodeConnector1;
        #region Properties


        /// <summary>
        /// Backup btn apply filter text
        /// </summary>
        internal string BtnApplyFilterText
        {
            set
            {
                this.btnApplyFilter.Text = value;
            }
        }

        /// <summary>
        /// set text of the incremental Botton Text
        /// </summary>
        internal string BtnIncrementalBKPText
        {
            set
            {
                this.btn_IncreBackup.Text = value;
            }
        }

        /// <summary>
        /// Backup btn browse text
        /// </summary>
        internal string BtnBrowseText
        {
            set
            {
                this.btnBrowse.Text = value;
            }
        }

        /// <summary>
        /// Label of incremental backup
        /// </summary>
        internal string LblIncreBackupText
        {
            set
            {
                this.lbl_IncreBackup.Text = value;
            }
        }


        /// <summary>
        /// btn contacts in option form
        /// </summary>
        internal string BtnContactsText
        {
            set
            {
                this.btnContacts.Text = value;
            }
        }

        /// <summary>
        /// sets text btn calendar in option form
        /// </summary>
        internal string BtnCalendarsText
        {
            set
            {
                this.btnCalendar.Text = value;
            }
        }

        /// <summary>
        /// btn to set text in bakup option form
        /// </summary>
        internal string BtnNotesText
        {
            set
            {
                this.btnNotes.Text = value;
            }
        }

        /// <summary>
        /// sets btn task test of bakup option form
        /// </summary>
        internal string BtnTaskText
        {
            set
            {
                this.btnTask.Text = value;
            }
        }

        /// <summary>
        /// Backup label date filters text
        /// </summary>
        internal string LblDateFiltersText
        {
            set
            {
                this.lblDateFilters.Text = "     " + value;
            }
        }

        internal string CheckBoxOutlookMustText
        {
            set
            {
                checkBox_outlookmust.Text = "     " + value;
            }
        }

        /// <summary>
        /// btn delete email download text in options form
        /// </summary>
        internal string BtnDeleteAfterDownloadText
        {
            set
            {
                this.btnDeleteAfterDownload.Text = value;
            }
        }

        /// <summary>
        /// sets text on btn to select documents
        /// </summary>
        internal string BtnDocumentText
        {
            set
            {
                this.btnDocument.Text = value;
            }
        }

        /// <summary>
        /// sets text for select mail in options form
        /// </summary>
        internal string BtnMailsText
        {
            set
            {
                this.btnMails.Text = value;
            }
        }

        /// <summary>
        /// btn option form text to set eml
        /// </summary>
        internal string BtnEMLText
        {
            set
            {
                rbtnEML.Text = "     " + value;
            }
        }

        /// <summary>
        /// sets text for btn Mbox in backup options form
        /// </summary>
        internal string BtnMboxText
        {
            set
            {
                rbtnMbox.Text = "     " + value;
            }
        }

        /// <summary>
        /// sets text for btn MSG in backup options form
        /// </summary>
        internal string BtnMSGText
        {
            set
            {
                rbtnMsg.Text = "     " + value;
            }
        }

        /// <summary>
        /// sets text to btn PST in options backup form
        /// </summary>
        internal string BtnPstText
        {
            set
            {
                rbtnPst.Text = "     " + value;
            }
        }

        /// <summary>
        /// btn text of backup options form to start the backup
        /// </summary>
        internal string BtnStartText
        {
            set
            {
                this.btnStart.Text = value;
            }
        }

        /// <summary>
        /// text of btn in backup options form to set time interval
        /// </summary>
        internal string BtnTimeIntervalText
        {
            set
            {
                this.btnTimeInterval.Text = value;
            }
        }

        /// <summary>
        /// label text of backup options form from
        /// </summary>
        internal string LblFromText
        {
            set
            {
                this.lblFrom.Text = value;
            }
        }

        /// <summary>
        /// label to text of option form to 
        /// </summary>
        internal string LblToText
        {
            set
            {
                this.lblTo.Text = value;
            }
        }

        /// <summary>
        /// Sets Label Destination path text
        /// </summary>
        internal string LblSelectDestinationText
        {
            set
            {
                this.lblSelectDestination.Text = "     " + value;
            }
        }


        /// <summary>
        /// Sets Label select category text
        /// </summary>
        internal string LblSelectCategoryText
        {
            set
            {
                this.lblSelectCategory.Text = "     " + value;
            }
        }

        /// <summary>
        /// sets text of SelectEmail format option
        /// </summary>
        internal string cmbSelectEmail
        {
            set
            {
                cmbSelect_EmailFormat.Text = "     " + value;
            }
        }


        /// <summary>
        /// Backup Label select format text
        /// </summary>
        internal string LblSelectFormatText
        {
            set
            {
                this.lblSelectFormat.Text = "     " + value;
            }
        }

        /// <summary>
        /// Backup Label select folders text
        /// </summary>
        internal string LblSelectFoldersText
        {
            set
            {
                this.lblSelectFolders.Text = "     " + value;
            }
        }

        /// <summary>
        /// Sets the Tab Item of the Filter
        /// </summary>
        internal string TabItemFilterText
        {
            set
            {
                this.stiFilters.Text = value;
            }
        }

        /// <summary>
        /// Sets the Tab item of the options
        /// </summary>
        internal string TabItemOptionsText
        {
            set
            {
                this.stiOptions.Text = value;
            }
        }

        /// <summary>
        /// Backup Label note select text
        /// </summary>
        internal string LblNoteSelectCategoryText
        {
            set
            {
                this.lblNoteSelectCategory.Text = value;
            }
        }

        internal string CheckboxSaveAttachmentonDisk
        {
            set
            {
                checkBox_PdfSaveAttachmentOnDisk.Text = value;
            }
        }








        #endregion

        private System.Windows.Forms.ComboBox cmbSelect_EmailFormat;

        private System.Windows.Forms.Label lblNoteContactselect;

        private System.Windows.Forms.Label lblNoteCalendarSelect;

        internal System.Windows.Forms.Button btnTask;

        private System.Windows.Forms.TableLayoutPanel tableMainFilters;

        private System.Windows.Forms.Panel pnlTabs;

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanelSelectCategory;

        internal System.Windows.Forms.Button btnNotes;

        private System.Windows.Forms.Panel panel_Incremental;

        internal System.Windows.Forms.Button btn_IncreBackup;

        private System.Windows.Forms.Label lbl_IncreBackup;
        private DevComponents.DotNetBar.Controls.CheckBoxX rbtnPdf;
        public System.Windows.Forms.CheckBox checkBox_outlookmust;
        public System.Windows.Forms.CheckBox checkBox_SaveAttachmentOnDisk;
        public System.Windows.Forms.CheckBox checkBox_PdfSaveAttachmentOnDisk;
        private System.Windows.Forms.Panel pnlNamingConvention;
        private System.Windows.Forms.ComboBox cmb_NamingConvention;
        private System.Windows.Forms.Label lbl_NamingConvention;
        private System.Windows.Forms.ComboBox cmb_Vcardversion;
        private System.Windows.Forms.Label lbl_cardversion;
        public System.Windows.Forms.CheckBox check_isMergeVcard;
        private System.Windows.Forms.Label lbl_OutlookMust;
        #region Class Member Declarations

        /// <summary>
        /// Atomic reference containing the navigator.
        /// </summary>
        private Presenter.Navigator m_ObjNavigator;

        /// <summary>
        /// Atomic reference containing the ViewDTO.
        /// </summary>
        private Common.ViewDTO m_ObjViewDTO;

        /// <summary>
        /// Atomic reference containing the manager.
        /// </summary>
        private Presenter.Manager m_ObjManager;

        /// <summary>
        /// Atomic reference containing the main options presenter.
        /// </summary>
        private Presenter.SysFrmBackupOptionPresenter m_ObjBackupOptionPresenter;

        /// <summary>
        /// Atomic reference containing Boolean flag value. 
        /// </summary>
        /// <remarks>True : If all folders are selected.</remarks>
        /// <remarks>False : If all folders are not selected.</remarks>
        private bool m_AllFolderSelected = true;

        internal event FolderList OnFolderListFound;

        internal event UpdatePerc OnUpdatePerc;

        public static event StartBtnClick EStartBtnClick;

        private Presenter.AbortableBackgroundWorker abortableBackgroundWorker1;
        #endregion Class Member Declarations



        /// <summary>
        /// Perform necessary actions.
        /// </summary>
        /// <returns> None </returns>
        internal SysFrmBackupOption(Presenter.Navigator p_ObjNavigator,
                                    Common.ViewDTO p_ObjViewDTO,
                                    Presenter.Manager p_ObjManager)
        {
            m_ObjNavigator = p_ObjNavigator;
            m_ObjViewDTO = p_ObjViewDTO;
            m_ObjManager = p_ObjManager;
            m_ObjBackupOptionPresenter = new Presenter.SysFrmBackupOptionPresenter(this,
                                                                                   p_ObjNavigator,
                                                                                   p_ObjViewDTO,
                                                                                   p_ObjManager);
            InitializeComponent();

            RegisterNavigatorEvents();
        }


        /// <summary>
        /// Registers the all events of Navigator.
        /// </summary>
        /// <returns> None </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RegisterNavigatorEvents()
        {
            try
            {
                m_ObjNavigator.OnFolderListFound += new Presenter.Navigator.FolderList(Navigator_OnFolderListFound);
            }
            catch (Exception p_Exception)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "RegisterNavigatorEvents", p_Exception);
            }
        }


        /// <summary>
        /// This method sets button color on Mouse enter.
        /// </summary>
        /// <param name="p_btnControl"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetButtonColorOnEnterMouse(System.Windows.Forms.Button p_btnControl)
        {
            try
            {
                p_btnControl.ForeColor = Common.Constants.ThemeColor;
            }
            catch (Exception p_Exception)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "SetButtonColorOnEnterMouse", p_Exception.Message);
            }
        }


        /// <summary>
        /// This method sets Button color on leave mouse.
        /// </summary>
        /// <param name="p_btnControl"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetButtonColorOnLeaveMouse(System.Windows.Forms.Button p_btnControl)
        {
            try
            {
                p_btnControl.ForeColor = Color.FromArgb(92, 92, 92);
            }
            catch (Exception p_Exception)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "SetButtonColorOnLeaveMouse", p_Exception.Message);
            }
        }

        /// <summary>
        /// This method sets properties of Buttons if Checked.
        /// </summary>
        /// <param name="p_BtnControl"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetButtonCheckedProperties(System.Windows.Forms.Button p_BtnControl)
        {
            try
            {
                p_BtnControl.FlatAppearance.BorderColor = Common.Constants.ThemeColor;
                p_BtnControl.Image = Common.Constants.ActiveCheckBoxImage;
            }
            catch (Exception p_Exception)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "SetButtonCheckedProperties", p_Exception);
            }
        }

        /// <summary>
        /// This method sets Properties of Button if unChecked.
        /// </summary>
        /// <param name="p_BtnControl"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SetButtonUnCheckedProperties(System.Windows.Forms.Button p_BtnControl)
        {
            try
            {
                p_BtnControl.FlatAppearance.BorderColor = Color.FromArgb(92, 92, 92);
                p_BtnControl.Image = Common.Constants.ProductBtnUncheckedImage;

            }
            catch (Exception p_Exception)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "SetButtonCheckedProperties", p_Exception);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Navigator_OnFolderListFound(System.Collections.Hashtable p_ObjFolderList)
        {
            if (!Common.Constants.IsExporting)
            {
                AddFoldersInListView(p_ObjFolderList);
            }


        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddFoldersInListView(System.Collections.Hashtable p_ObjFolderList)
        {
            try
            {


                if (pnlFolder.InvokeRequired)
                {
                    pnlFolder.Invoke(new AddFoldersListView(AddFoldersInListView), p_ObjFolderList);
                }
                else
                {
                    pnlFolder.SuspendLayout();
                    advTreeView.Dock = DockStyle.Fill;
                    advTreeView.Visible = true;
                    advTreeView.CheckBoxImageChecked = ImgList.Images[3];
                    advTreeView.CheckBoxImageUnChecked = this.ImgList.Images[4];
                    advTreeView.NodeStyle = new DevComponents.DotNetBar.ElementStyle();
                    advTreeView.NodeStyle.BackColor = Color.White;
                    advTreeView.NodeStyle.BorderColor = Common.Constants.ThemeColor;
                    advTreeView.NodeStyle.TextColor = Common.Constants.ThemeColor;
                    advTreeView.NodeStyle.Border = DevComponents.DotNetBar.eStyleBorderType.Solid;
                    advTreeView.NodeStyle.CornerType = DevComponents.DotNetBar.eCornerType.Rounded;
                    advTreeView.NodeStyle.Font = new Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
                    advTreeView.NodeStyleSelected = new DevComponents.DotNetBar.ElementStyle();
                    advTreeView.NodeStyleSelected.BackColor = System.Drawing.Color.Transparent;
                    advTreeView.NodeStyleSelected.Border = DevComponents.DotNetBar.eStyleBorderType.Solid;
                    advTreeView.NodeStyleSelected.BorderColor = Color.Transparent;
                    advTreeView.NodeStyleSelected.TextColor = Common.Constants.ThemeColor;
                    if (m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders == null) m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders = new System.Collections.Generic.List<TORTEZA.SysMessagingItems.Folder>();
                    FillupTreeView(p_ObjFolderList);
                    pnlFolder.ResumeLayout();
                }



                System.Windows.Forms.Application.DoEvents();

            }

            catch (Exception p_Exception)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "AddFoldersInListView", p_Exception.Message);
                Common.MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "AddFoldersInListView", p_Exception.StackTrace);
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FillupTreeView(System.Collections.Hashtable p_ObjFolderList)
        {
            try
            {
                DevComponents.AdvTree.Node rtLevelChildNode = null;
                DevComponents.AdvTree.Node temp = null;
                string tmp = null;

                foreach (TORTEZA.SysMessagingItems.Folder foldItem in p_ObjFolderList.Values)
                {
                    try
                    {
                        int k = 0;

                        string folderStruct = foldItem.m_folderPath;



                        folderStruct = folderStruct.Trim(new char[] { '\\' });
                        if (folderStruct.StartsWith("\\"))
                        { while (folderStruct.StartsWith("\\")) { folderStruct = folderStruct.Trim(); } }
                        char[] separators = { '\\' };
                        char separator = '\\';
                        string[] Temporary_Array_For_Hierarchy_List = folderStruct.Split(separators);
                        tmp = "";
                        temp = null;

                        foreach (string array in Temporary_Array_For_Hierarchy_List)
                        {
                            advTreeView.Refresh();

                            if (string.IsNullOrEmpty(array))
                                continue;

                            tmp = tmp + array + separator;
                            //If this is the first node, check to see if it already exists in the tree,
                            //if yes, then that's the node we're looking for else if it does not exist 
                            //then add the top-level node to the tree.
                            if (k == 0)
                            {
                                temp = advTreeView.FindNodeByText(array.Trim(new char[] { '\\' }));
                                if (temp != null)
                                {
                                    // If this node already exist(s) in the tree then use it

                                    if (folderStruct == temp.FullPath.Replace(';', '\\').Trim(new char[] { '\\' }))
                                    {
                                        temp.Tag = foldItem;
                                        temp.Checked = true;
                                        temp.CheckBoxStyle = DevComponents.DotNetBar.eCheckBoxStyle.CheckBox;
                                        temp.Tooltip = foldItem.m_folderPath;
                                        if (!m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders.Contains((TORTEZA.SysMessagingItems.Folder)temp.Tag))
                                            m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders.Add((TORTEZA.SysMessagingItems.Folder)temp.Tag);
                                    }
                                    k = k + 1;
                                    continue;

                                }
                            }
                            else //If this is NOT the first node, check to see if this node already exists among the child nodes,
                            //if yes, then add to the child-collection else add the child node to the parent's node collection
                            {
                                rtLevelChildNode = GetNodeIfExist(temp, array.Trim(new char[] { '\\' }));
                                if (rtLevelChildNode != null)
                                {
                                    temp = rtLevelChildNode;

                                    if (folderStruct == temp.FullPath.Replace(';', '\\').Trim(new char[] { '\\' }))
                                    {
                                        temp.Tag = foldItem;
                                        temp.Checked = true;
                                        temp.Tooltip = foldItem.m_folderPath;
                                        if (!m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders.Contains((TORTEZA.SysMessagingItems.Folder)temp.Tag))
                                            m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders.Add((TORTEZA.SysMessagingItems.Folder)temp.Tag);
                                    }
                                    k = k + 1;
                                    continue;

                                }
                            }



                            if (temp == null)
                            {
                                // This is the top level node
                                temp = new DevComponents.AdvTree.Node();
                                temp.AccessibleName = array;
                                temp.Text = array.Substring(array.LastIndexOf('\\') + 1);
                                temp.CheckBoxVisible = true;
                                temp.CheckState = CheckState.Checked;
                                temp.Checked = true;
                                advTreeView.Nodes.Add(temp);
                                advTreeView.Refresh();
                                if (folderStruct == temp.FullPath.Replace(';', '\\').Trim(new char[] { '\\' }))
                                {
                                    temp.Tag = foldItem;
                                    temp.Checked = true;
                                    temp.CheckBoxStyle = DevComponents.DotNetBar.eCheckBoxStyle.CheckBox;
                                    temp.Tooltip = foldItem.m_folderPath;
                                    if (!m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders.Contains((TORTEZA.SysMessagingItems.Folder)temp.Tag))
                                        m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders.Add((TORTEZA.SysMessagingItems.Folder)temp.Tag);

                                }
                            }
                            else
                            {
                                // This is a child node
                                rtLevelChildNode = new DevComponents.AdvTree.Node();
                                rtLevelChildNode.CheckBoxVisible = true;
                                rtLevelChildNode.CheckState = CheckState.Checked;
                                rtLevelChildNode.Text = array;
                                rtLevelChildNode.AccessibleName = array;
                                int ind = temp.Nodes.Add(rtLevelChildNode);
                                temp = temp.Nodes[ind];
                                if (folderStruct == temp.FullPath.Replace(';', '\\').Trim(new char[] { '\\' }))
                                {
                                    temp.Tag = foldItem;
                                    temp.Checked = true;
                                    temp.Tooltip = foldItem.m_folderPath;
                                    if (!m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders.Contains((TORTEZA.SysMessagingItems.Folder)temp.Tag))
                                        m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders.Add((TORTEZA.SysMessagingItems.Folder)temp.Tag);
                                }


                            }

                            k = k + 1;
                        }
                    }

                    catch (Exception p_Exception)
                    {
                        Common.MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "[FILLUP_TREEVIEW]::Foreach::", p_Exception);
                        Common.MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "[FILLUP_TREEVIEW]::Foreach:: ", p_Exception.StackTrace);
                    }

                }
                advTreeView.ExpandAll();
                advTreeView.DeepSort = true;
                advTreeView.Nodes.Sort();
                Processing.Visible = false;

            }
            catch (Exception p_Exception)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "[FILLUP_TREEVIEW]::", p_Exception);
                Common.MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "[FILLUP_TREEVIEW]::", p_Exception.StackTrace);
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private DevComponents.AdvTree.Node GetNodeIfExist(DevComponents.AdvTree.Node lastNode, string p_strPath)
        {
            try
            {
                foreach (DevComponents.AdvTree.Node childNode in lastNode.Nodes)
                {
                    if (childNode.Text == p_strPath)
                    {
                        return childNode;
                    }
                }
            }
            catch (Exception p_Exception)
            {
                Common.MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "[GetNodeIfExist]::", p_Exception);
                Common.MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "[GetNodeIfExist]::", p_Exception.StackTrace);
            }
            return null;
        }

    }
}
