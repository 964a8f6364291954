/*
 * Builds the backup option view's controls in code and attaches its event handlers. Small helpers
 * draw a check-box bitmap and make flat option buttons, tables and bold strip labels.
 * InitializeComponent nests the Options tab (categories, format, destination, options) and the
 * Filters tab (dates, folder tree) in a tab control above a Start button. Images 3 and 4 of
 * ImgList are the ticked and empty boxes.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.DotNetBar.Controls;
using MailBackup.Common;

namespace MailBackup.View
{
    public partial class SysFrmBackupOption : UserControl
    {
        #region Methods
        /// <summary>
        /// A 16 x 16 check box picture, ticked or empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Bitmap DrawCheckBox(bool p_bChecked)
        {
            // The caller owns the returned bitmap; only the Graphics and Pen are disposed here.
            Bitmap lImage = new Bitmap(16, 16);
            using (Graphics lGraphics = Graphics.FromImage(lImage))
            using (Pen lPen = new Pen(Constants.ThemeColor, 2))
            {
                lGraphics.FillRectangle(Brushes.White, 1, 1, 14, 14);
                // A 13 x 13 rectangle at 1,1 drawn with a 2-pixel pen keeps the border inside the
                // 16 x 16 picture.
                lGraphics.DrawRectangle(lPen, 1, 1, 13, 13);
                if (p_bChecked)
                    lGraphics.DrawLines(lPen, new Point[] { new Point(4, 8), new Point(7, 11), new Point(12, 4) });
            }
            return lImage;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Button NewOptionButton(string p_strText, bool p_bChecked)
        {
            Button lButton = new Button { Text = p_strText, Dock = DockStyle.Fill, FlatStyle = FlatStyle.Flat, TextAlign = ContentAlignment.MiddleLeft, ImageAlign = ContentAlignment.MiddleRight, Margin = new Padding(4) };
            // A checked button gets the theme border and ticked image; an unchecked one gets a
            // grey border and the empty image.
            lButton.FlatAppearance.BorderColor = p_bChecked ? Constants.ThemeColor : Color.FromArgb(92, 92, 92);
            lButton.Image = p_bChecked ? Constants.ActiveCheckBoxImage : Constants.ProductBtnUncheckedImage;
            return lButton;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static TableLayoutPanel NewTable(int p_iColumns, params float[] p_RowHeights)
        {
            TableLayoutPanel lTable = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = p_iColumns, RowCount = p_RowHeights.Length, Margin = new Padding(0) };
            // Columns share the width equally: 6 columns get 16.67% each.
            for (int i = 0; i < p_iColumns; i++)
                lTable.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F / p_iColumns));
            foreach (float lHeight in p_RowHeights)
                lTable.RowStyles.Add(lHeight > 0 ? new RowStyle(SizeType.Absolute, lHeight) : new RowStyle(SizeType.Percent, 100F));
            return lTable;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static LabelX NewStrip()
        {
            LabelX lLabel = new LabelX { Dock = DockStyle.Fill, Font = new Font("Segoe UI", 11.25F, FontStyle.Bold) };
            lLabel.BackgroundStyle.CornerType = eCornerType.Square;
            return lLabel;
        }

        /// <summary>
        /// Creates the view's controls, lays them out and wires their handlers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            abortableBackgroundWorker1 = new Presenter.AbortableBackgroundWorker();
            nodeConnector1 = new DevComponents.AdvTree.NodeConnector();
            ImgList = new ImageList(components) { ImageSize = new Size(16, 16), ColorDepth = ColorDepth.Depth32Bit };
            ImgList.Images.AddRange(new Image[] { new Bitmap(16, 16), new Bitmap(16, 16), new Bitmap(16, 16), DrawCheckBox(true), DrawCheckBox(false) });

            #region Options tab: categories
            lblSelectCategory = NewStrip();
            btnMails = NewOptionButton("Mails", true);
            btnCalendar = NewOptionButton("Calendar", true);
            btnContacts = NewOptionButton("Contacts", true);
            btnDocument = NewOptionButton("Documents", true);
            btnTask = NewOptionButton("Tasks", true);
            btnNotes = NewOptionButton("Notes", true);
            tableLayoutPanelSelectCategory = NewTable(6, 40);
            tableLayoutPanelSelectCategory.Controls.AddRange(new Control[] { btnMails, btnCalendar, btnContacts, btnDocument, btnTask, btnNotes });
            pnlTable = new Panel { Dock = DockStyle.Top, Height = 42 };
            pnlTable.Controls.Add(tableLayoutPanelSelectCategory);
            lblNoteSelectCategory = new Label { Location = new Point(4, 44), AutoSize = true };
            lblNoteContactselect = new Label { Location = new Point(4, 66), AutoSize = true, Visible = false, Text = "Only contacts are saved in VCF format." };
            lblNoteCalendarSelect = new Label { Location = new Point(4, 66), AutoSize = true, Visible = false, Text = "Only calendars are saved in ICS format." };
            pnlSelectCategory = new Panel { Dock = DockStyle.Fill };
            pnlSelectCategory.Controls.AddRange(new Control[] { lblNoteSelectCategory, lblNoteContactselect, lblNoteCalendarSelect, pnlTable });
            #endregion

            #region Options tab: format
            lblSelectFormat = NewStrip();
            cmbSelect_EmailFormat = new ComboBox { Location = new Point(4, 6), Width = 160, DropDownStyle = ComboBoxStyle.DropDownList };
            cmbSelect_EmailFormat.Items.AddRange(new object[] { "PST", "PDF", "MBOX", "EML", "MSG", "VCF", "ICS" });
            rbtnPst = new CheckBoxX { Text = "PST", AutoSize = true };
            rbtnPdf = new CheckBoxX { Text = "PDF", AutoSize = true };
            rbtnMbox = new CheckBoxX { Text = "MBOX", AutoSize = true };
            rbtnEML = new CheckBoxX { Text = "EML", AutoSize = true };
            rbtnMsg = new CheckBoxX { Text = "MSG", AutoSize = true };
            // The format combo box picks the format; these boxes only hold the choice.
            pnlExportType = new FlowLayoutPanel { Location = new Point(180, 4), Size = new Size(600, 30), Visible = false };
            pnlExportType.Controls.AddRange(new Control[] { rbtnPst, rbtnPdf, rbtnMbox, rbtnEML, rbtnMsg });
            checkBox_outlookmust = new CheckBox { Location = new Point(4, 4), AutoSize = true };
            lbl_OutlookMust = new Label { Location = new Point(400, 6), AutoSize = true };
            checkBox_PdfSaveAttachmentOnDisk = new CheckBox { Location = new Point(4, 4), AutoSize = true, Visible = false };
            checkBox_SaveAttachmentOnDisk = new CheckBox { Location = new Point(4, 4), AutoSize = true, Visible = false };
            pnlFormatOptions = new Panel { Location = new Point(0, 34), Size = new Size(800, 30) };
            lbl_NamingConvention = new Label { Location = new Point(4, 6), AutoSize = true, Text = "File naming" };
            cmb_NamingConvention = new ComboBox { Location = new Point(100, 2), Width = 280, DropDownStyle = ComboBoxStyle.DropDownList };
            cmb_NamingConvention.Items.AddRange(new object[] { "Subject", "Subject_DD_MM_YYYY", "From_Subject_YYYY_MM_DD", "DD_MM_YYYY_From_Subject", "YYYY_MM_DD_From_Subject",
                "MM_DD_YYYY_Subject_From", "YYYY_MM_DD_Subject", "Subject_DD_MM_YYYY_hh_mm_ss", "From_Subject_YYYY_MM_DD_hh_mm_ss", "DD_MM_YYYY_hh_mm_ss_From_Subject",
                "YYYY_MM_DD_hh_mm_ss_From_Subject", "MM_DD_YYYY_hh_mm_ss_Subject_From", "YYYY_MM_DD_hh_mm_ss_Subject", "MD5 of the message", "From_To_Cc", "Number (1, 2, 3, ...)" });
            lbl_cardversion = new Label { Location = new Point(400, 6), AutoSize = true, Text = "vCard version", Visible = false };
            cmb_Vcardversion = new ComboBox { Location = new Point(500, 2), Width = 70, DropDownStyle = ComboBoxStyle.DropDownList, Visible = false, Enabled = false };
            cmb_Vcardversion.Items.AddRange(new object[] { "2.1", "3.0", "4.0" });
            check_isMergeVcard = new CheckBox { Location = new Point(590, 4), AutoSize = true, Text = "Merge into one vCard", Visible = false, Enabled = false };
            pnlNamingConvention = new Panel { Location = new Point(0, 66), Size = new Size(800, 30) };
            pnlNamingConvention.Controls.AddRange(new Control[] { lbl_NamingConvention, cmb_NamingConvention, lbl_cardversion, cmb_Vcardversion, check_isMergeVcard });
            panelEmailFormat = new Panel { Dock = DockStyle.Fill };
            pnlFormatOptions.Controls.AddRange(new Control[] { checkBox_outlookmust, lbl_OutlookMust, checkBox_PdfSaveAttachmentOnDisk, checkBox_SaveAttachmentOnDisk });
            panelEmailFormat.Controls.AddRange(new Control[] { cmbSelect_EmailFormat, pnlExportType, pnlFormatOptions, pnlNamingConvention });
            #endregion

            #region Options tab: destination and options
            lblSelectDestination = NewStrip();
            txtDestinationPath = new TextBoxX { Dock = DockStyle.Fill };
            btnBrowse = new SysControls.SysButton { Dock = DockStyle.Fill, Text = "Browse" };
            pnlBrowse = new Panel { Dock = DockStyle.Fill };
            pnlBrowse.Controls.Add(btnBrowse);
            tlpDestinationPath = NewTable(2, 36);
            tlpDestinationPath.ColumnStyles[0] = new ColumnStyle(SizeType.Percent, 100F);
            tlpDestinationPath.ColumnStyles[1] = new ColumnStyle(SizeType.Absolute, 130F);
            tlpDestinationPath.Controls.Add(txtDestinationPath, 0, 0);
            tlpDestinationPath.Controls.Add(pnlBrowse, 1, 0);
            pnlDestinationPath = new Panel { Dock = DockStyle.Fill };
            pnlDestinationPath.Controls.Add(tlpDestinationPath);
            btnApplyFilter = NewOptionButton("Apply filter", false);
            btnDeleteAfterDownload = NewOptionButton("Delete after download", false);
            btn_IncreBackup = NewOptionButton("Incremental backup", false);
            btn_IncreBackup.Tag = false;
            btn_IncreBackup.Dock = DockStyle.Left;
            btn_IncreBackup.Width = 190;
            lbl_IncreBackup = new Label { Dock = DockStyle.Fill, Visible = false, TextAlign = ContentAlignment.MiddleLeft };
            panel_Incremental = new Panel { Dock = DockStyle.Fill };
            panel_Incremental.Controls.AddRange(new Control[] { lbl_IncreBackup, btn_IncreBackup });
            tlpFilters = NewTable(3, 42);
            tlpFilters.Controls.AddRange(new Control[] { btnApplyFilter, btnDeleteAfterDownload, panel_Incremental });
            pnlFilter = new Panel { Dock = DockStyle.Fill };
            pnlFilter.Controls.Add(tlpFilters);
            #endregion

            tableMain = NewTable(1, 30, 90, 30, 100, 30, 40, 46, 0);
            tableMain.Controls.AddRange(new Control[] { lblSelectCategory, pnlSelectCategory, lblSelectFormat, panelEmailFormat, lblSelectDestination, pnlDestinationPath, pnlFilter });
            pnlMainOptions = new Panel { Dock = DockStyle.Fill, Padding = new Padding(6) };
            pnlMainOptions.Controls.Add(tableMain);

            #region Filters tab: dates and folders
            lblDateFilters = NewStrip();
            btnTimeInterval = NewOptionButton("Time interval", false);
            pnlTimeIntervals = new Panel { Dock = DockStyle.Fill };
            pnlTimeIntervals.Controls.Add(btnTimeInterval);
            lblFrom = new Label { Location = new Point(4, 10), AutoSize = true, Text = "From", Enabled = false };
            dateTimeFrom = new DateTimePicker { Location = new Point(60, 6), Width = 150, Value = DateTime.Today, Format = DateTimePickerFormat.Short, Enabled = false };
            lblTo = new Label { Location = new Point(230, 10), AutoSize = true, Text = "To", Enabled = false };
            dateTimeTo = new DateTimePicker { Location = new Point(270, 6), Width = 150, Value = DateTime.Today, Format = DateTimePickerFormat.Short, Enabled = false };
            pnlDateControls = new Panel { Dock = DockStyle.Fill };
            pnlDateControls.Controls.AddRange(new Control[] { lblFrom, dateTimeFrom, lblTo, dateTimeTo });
            tlpDateFilter = NewTable(2, 42);
            tlpDateFilter.ColumnStyles[0] = new ColumnStyle(SizeType.Absolute, 200F);
            tlpDateFilter.ColumnStyles[1] = new ColumnStyle(SizeType.Percent, 100F);
            tlpDateFilter.Controls.Add(pnlTimeIntervals, 0, 0);
            tlpDateFilter.Controls.Add(pnlDateControls, 1, 0);
            pnlDateFilter = new Panel { Dock = DockStyle.Fill };
            pnlDateFilter.Controls.Add(tlpDateFilter);
            lblSelectFolders = NewStrip();
            advTreeView = new DevComponents.AdvTree.AdvTree { Dock = DockStyle.Fill, Visible = false };
            Processing = new CircularProgress { Dock = DockStyle.Fill, BackColor = Color.White };
            pnlFolder = new Panel { Dock = DockStyle.Fill };
            pnlFolder.Controls.AddRange(new Control[] { Processing, advTreeView });
            tableMainFilters = NewTable(1, 30, 46, 30, 0);
            tableMainFilters.Controls.AddRange(new Control[] { lblDateFilters, pnlDateFilter, lblSelectFolders, pnlFolder });
            pnlFilters = new Panel { Dock = DockStyle.Fill };
            pnlFilters.Controls.Add(tableMainFilters);
            pnlMainFilters = new Panel { Dock = DockStyle.Fill, Padding = new Padding(6) };
            pnlMainFilters.Controls.Add(pnlFilters);
            #endregion

            #region Tabs and start
            superTabControlPanelOptions = new SuperTabControlPanel { BackColor = Color.White };
            superTabControlPanelOptions.Controls.Add(pnlMainOptions);
            superTabControlPanelFilters = new SuperTabControlPanel { BackColor = Color.White };
            superTabControlPanelFilters.Controls.Add(pnlMainFilters);
            stiOptions = new SuperTabItem { Text = "Options" };
            stiOptions.Controls.Add(superTabControlPanelOptions);
            stiFilters = new SuperTabItem { Text = "Filters", Enabled = false };
            stiFilters.Controls.Add(superTabControlPanelFilters);
            stcOptionFilter = new SuperTabControl { Dock = DockStyle.Fill };
            stcOptionFilter.TabPages.Add(stiOptions);
            stcOptionFilter.TabPages.Add(stiFilters);
            btnStart = new SysControls.SysButton { Dock = DockStyle.Right, Width = 140, Text = "Start" };
            pnlStart = new Panel { Dock = DockStyle.Fill, Padding = new Padding(0, 6, 6, 6) };
            pnlStart.Controls.Add(btnStart);
            pnlTabs = new Panel { Dock = DockStyle.Fill };
            pnlTabs.Controls.Add(stcOptionFilter);
            tlpMain = NewTable(1, 0, 52);
            tlpMain.Controls.Add(pnlTabs, 0, 0);
            tlpMain.Controls.Add(pnlStart, 0, 1);
            pnlMain = new Panel { Dock = DockStyle.Fill };
            pnlMain.Controls.Add(tlpMain);
            #endregion

            #region Handlers
            btnMails.Click += new EventHandler(btnMails_Click);
            btnMails.MouseEnter += new EventHandler(btnMails_MouseEnter);
            btnMails.MouseLeave += new EventHandler(btnMails_MouseLeave);
            btnMails.KeyPress += new KeyPressEventHandler(btnMails_KeyPress);
            btnCalendar.Click += new EventHandler(btnCalendar_Click);
            btnCalendar.MouseEnter += new EventHandler(btnCalendar_MouseEnter);
            btnCalendar.MouseLeave += new EventHandler(btnCalendar_MouseLeave);
            btnCalendar.MouseClick += new MouseEventHandler(btnCalendar_MouseClick);
            btnCalendar.MouseUp += new MouseEventHandler(btnCalendar_MouseUp);
            btnContacts.Click += new EventHandler(btnContacts_Click);
            btnContacts.MouseEnter += new EventHandler(btnContacts_MouseEnter);
            btnContacts.MouseLeave += new EventHandler(btnContacts_MouseLeave);
            btnContacts.KeyPress += new KeyPressEventHandler(btnContacts_KeyPress);
            btnDocument.Click += new EventHandler(btnDocument_Click);
            btnDocument.MouseEnter += new EventHandler(btnDocument_MouseEnter);
            btnDocument.MouseLeave += new EventHandler(btnDocument_MouseLeave);
            btnTask.Click += new EventHandler(btnTask_Click);
            btnNotes.Click += new EventHandler(btnNotes_Click);
            pnlSelectCategory.Paint += new PaintEventHandler(pnlSelectCategory_Paint);
            tableMain.Paint += new PaintEventHandler(tableMain_Paint);
            tableMainFilters.Paint += new PaintEventHandler(tableMainFilters_Paint);
            pnlMain.Paint += new PaintEventHandler(pnlMain_Paint);
            pnlMainOptions.Paint += new PaintEventHandler(pnlMainOptions_Paint);
            pnlMainFilters.Paint += new PaintEventHandler(pnlMainFilters_Paint);
            panelEmailFormat.Paint += new PaintEventHandler(panelEmailFormat_Paint);
            cmbSelect_EmailFormat.SelectedIndexChanged += new EventHandler(cmbSelect_EmailFormat_SelectedIndexChanged);
            cmb_NamingConvention.SelectedIndexChanged += new EventHandler(cmb_NamingConvention_SelectedIndexChanged);
            cmb_Vcardversion.SelectedIndexChanged += new EventHandler(cmb_Vcardversion_SelectedIndexChanged);
            check_isMergeVcard.CheckedChanged += new EventHandler(check_isMergeVcard_CheckedChanged);
            rbtnPst.CheckedChanged += new EventHandler(rbtnPst_CheckedChanged);
            rbtnPst.Paint += new PaintEventHandler(rbtnPst_Paint);
            rbtnPdf.CheckedChanged += new EventHandler(rbtnPdf_CheckedChanged);
            rbtnPdf.Paint += new PaintEventHandler(rbtnPdf_Paint);
            rbtnMbox.CheckedChanged += new EventHandler(rbtnMbox_CheckedChanged);
            rbtnMbox.Paint += new PaintEventHandler(rbtnMbox_Paint);
            rbtnEML.CheckedChanged += new EventHandler(rbtnEML_CheckedChanged);
            rbtnEML.Paint += new PaintEventHandler(rbtnEML_Paint);
            rbtnMsg.CheckedChanged += new EventHandler(rbtnMsg_CheckedChanged);
            rbtnMsg.Paint += new PaintEventHandler(rbtnMsg_Paint);
            // PST, MBOX, EML and MSG act as radio buttons: checking one clears the others.
            CheckBoxX[] lFormats = { rbtnPst, rbtnMbox, rbtnEML, rbtnMsg };
            foreach (CheckBoxX lFormat in lFormats)
                lFormat.CheckedChanged += (s, e) => { if (((CheckBoxX)s).Checked) foreach (CheckBoxX lOther in lFormats) if (lOther != s) lOther.Checked = false; };
            checkBox_outlookmust.CheckedChanged += new EventHandler(checkBox_outlookmust_CheckedChanged);
            lbl_OutlookMust.Click += new EventHandler(lbl_OutlookMust_Click);
            checkBox_SaveAttachmentOnDisk.CheckedChanged += new EventHandler(checkBox_SaveAttachmentOnDisk_CheckedChanged);
            checkBox_PdfSaveAttachmentOnDisk.CheckedChanged += new EventHandler(checkBox_PdfSaveAttachmentOnDisk_CheckedChanged);
            btnBrowse.Click += new EventHandler(btnBrowse_Click);
            btnBrowse.MouseEnter += new EventHandler(btnBrowse_MouseEnter);
            btnBrowse.MouseLeave += new EventHandler(btnBrowse_MouseLeave);
            btnApplyFilter.Click += new EventHandler(btnApplyFilter_Click);
            btnApplyFilter.MouseEnter += new EventHandler(btnApplyFilter_MouseEnter);
            btnApplyFilter.MouseLeave += new EventHandler(btnApplyFilter_MouseLeave);
            btnDeleteAfterDownload.Click += new EventHandler(btnDeleteAfterDownload_Click);
            btnDeleteAfterDownload.MouseEnter += new EventHandler(btnDeleteAfterDownload_MouseEnter);
            btnDeleteAfterDownload.MouseLeave += new EventHandler(btnDeleteAfterDownload_MouseLeave);
            btn_IncreBackup.Click += new EventHandler(btn_IncreBackup_Click);
            btn_IncreBackup.MouseEnter += new EventHandler(btn_IncreBackup_MouseEnter);
            btn_IncreBackup.MouseLeave += new EventHandler(btn_IncreBackup_MouseLeave);
            btnTimeInterval.Click += new EventHandler(btnTimeInterval_Click);
            dateTimeFrom.MouseHover += new EventHandler(dateTimeFrom_MouseHover);
            dateTimeTo.MouseHover += new EventHandler(dateTimeTo_MouseHover);
            advTreeView.AfterCheck += new EventHandler<DevComponents.AdvTree.AdvTreeCellEventArgs>(advTreeView_AfterCheck);
            advTreeView.NodeClick += new EventHandler<DevComponents.AdvTree.TreeNodeMouseEventArgs>(advTreeView_NodeClick);
            Processing.Paint += new PaintEventHandler(Processing_Paint);
            btnStart.Click += new EventHandler(btnStart_Click);
            btnStart.MouseEnter += new EventHandler(btnStart_MouseEnter);
            btnStart.MouseLeave += new EventHandler(btnStart_MouseLeave);
            Load += new EventHandler(SysFrmBackupOption_Load);
            #endregion

            BackColor = Color.White;
            ForeColor = Color.FromArgb(92, 92, 92);
            Font = new Font("Segoe UI", 9.75F);
            Size = new Size(900, 600);
            Controls.Add(pnlMain);
        }
        #endregion
    }
}
