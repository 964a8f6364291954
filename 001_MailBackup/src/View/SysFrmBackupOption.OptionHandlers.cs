/*
 * Event handlers for the backup options user control turn clicks on option buttons, format check
 * boxes and the folder tree into settings. Most toggle buttons flip a boolean in the shared
 * options DTO reached through m_ObjViewDTO. They then restyle the button with
 * SetButtonCheckedProperties or SetButtonUnCheckedProperties, so the flag and the look change in
 * the same step. The folder choice lives in m_LstSelectedFolders, which the tree, the folder
 * buttons and the select-all toggle each add to or remove from, checking for duplicates first.
 * Some options go to static fields or to an XML file, and handlers that change state log any
 * exception instead of rethrowing it.
 */
using TORTEZA.MailExaminerCommon;
using TORTEZA.SysMessagingItems;
using MailBackup.Presenter;
using DevComponents.AdvTree;
using DevComponents.DotNetBar.Controls;
using Google.GData.Contacts;
using LicenseModule;
using MailBackup.Common;
using MailBackup.Model;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Web;
using System.Windows.Forms;
using System.Xml;
using log4net;
using DevComponents.AdvTree.Utilities;
using MailBackup.Properties;
using CCustomerLib;
using LicenseModuleNew;
using MailExaminer.Application.Utility;

namespace MailBackup.View
{
    public partial class SysFrmBackupOption : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Toggles whether contacts are included, with the DTO flag deciding the direction and the
        /// button style following it. The vCard version combo, its label and the merge box are
        /// shown only when contacts are on and the email format index is neither 0 nor 1; this
        /// includes -1 when nothing is selected. Example: format index 3 and contacts off, one
        /// click sets the flag true, checks the button and makes the vCard controls visible and
        /// enabled.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void btnContacts_Click(object sender, EventArgs e)
        {
            try
            {
                if (m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisContactSelect)
                {
                    m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisContactSelect = false;
                    SetButtonUnCheckedProperties((Button)sender);
                    cmb_Vcardversion.Enabled = false;
                    cmb_Vcardversion.Visible = false;
                    lbl_cardversion.Visible = false;
                    check_isMergeVcard.Visible = false;
                    check_isMergeVcard.Enabled = false;
                    check_isMergeVcard.Checked = false;
                    // The static merge flag is cleared together with the box, so a hidden,
                    // unchecked merge box never leaves the global flag set to true.
                    Common.Common.isVcardMerge = false;
                }
                else
                {
                    m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisContactSelect = true;
                    SetButtonCheckedProperties((Button)sender);
                    if (cmbSelect_EmailFormat.SelectedIndex == 0 || cmbSelect_EmailFormat.SelectedIndex == 1)
                    {
                        cmb_Vcardversion.Enabled = false;
                        cmb_Vcardversion.Visible = false;
                        lbl_cardversion.Visible = false;

                        check_isMergeVcard.Visible = false;
                        check_isMergeVcard.Enabled = false;
                        check_isMergeVcard.Checked = false;
                        // This is the same reset as turning contacts off: formats 0 and 1 offer no
                        // vCard options, so the merge box and the static merge flag are both
                        // cleared.
                        Common.Common.isVcardMerge = false;

                    }
                    else
                    {
                        cmb_Vcardversion.Enabled = true;
                        cmb_Vcardversion.Visible = true;
                        lbl_cardversion.Visible = true;

                        // The merge box becomes usable but keeps whatever checked state it had,
                        // and isVcardMerge is not set in this branch.
                        check_isMergeVcard.Visible = true;
                        check_isMergeVcard.Enabled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "btnContacts_Click", ex);
            }
        }     
      

        /// <summary>
        /// Toggles document inclusion by reading the DTO flag, inverting it and restyling the
        /// button to match.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void btnDocument_Click(object sender, EventArgs e)
        {
            try
            {
                if (m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisDocSelect)
                {
                    m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisDocSelect = false;
                    SetButtonUnCheckedProperties((Button)sender);
                }
                else
                {
                    m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisDocSelect = true;
                    SetButtonCheckedProperties((Button)sender);
                }
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "btnDocument_Click", ex);
            }
        }

        #region RadioButtonPaints
        /// <summary>
        /// Draws a 1-pixel white border just inside the check box. Using Width - 1 and Height - 1
        /// keeps the right and bottom edges on the last visible pixel column and row. For example,
        /// a 60x20 box gets a rectangle from (0,0) to (59,19). The other format paint handlers
        /// below repeat this.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void rbtnEML_Paint(object sender, PaintEventArgs e)
        {
            CheckBoxX radiobtn = sender as CheckBoxX;
            e.Graphics.DrawRectangle(Pens.White, 0, 0, radiobtn.Width - 1, radiobtn.Height - 1);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void rbtnMbox_Paint(object sender, PaintEventArgs e)
        {
            CheckBoxX radiobtn = sender as CheckBoxX;
            e.Graphics.DrawRectangle(Pens.White, 0, 0, radiobtn.Width - 1, radiobtn.Height - 1);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void rbtnPst_Paint(object sender, PaintEventArgs e)
        {
            CheckBoxX radiobtn = sender as CheckBoxX;
            e.Graphics.DrawRectangle(Pens.White, 0, 0, radiobtn.Width - 1, radiobtn.Height - 1);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void rbtnICS_Paint(object sender, PaintEventArgs e)
        {
            CheckBoxX radiobtn = sender as CheckBoxX;
            e.Graphics.DrawRectangle(Pens.White, 0, 0, radiobtn.Width - 1, radiobtn.Height - 1);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void rbtnMsg_Paint(object sender, PaintEventArgs e)
        {
            CheckBoxX radiobtn = sender as CheckBoxX;
            e.Graphics.DrawRectangle(Pens.White, 0, 0, radiobtn.Width - 1, radiobtn.Height - 1);
        }
        #endregion



        /// <summary>
        /// Turning delete-after-download on asks for a Yes/No confirmation, while turning it off
        /// needs none. If the user answers anything but Yes, neither the flag nor the button
        /// changes, so the option stays off.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void btnDeleteAfterDownload_Click(object sender, EventArgs e)
        {
            try
            {
                if (m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bIsDeleteAfterDownload)
                {
                    m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bIsDeleteAfterDownload = false;
                    SetButtonUnCheckedProperties((Button)sender);
                }
                else
                {
                    if (DialogResult.Yes == Messages.ShowAlert(AppSettings.ProductTitle, Common.Common.MESSAGE_DELETE_AFTER_DOWNLOAD_CONFIRMATION, Messages.Choice.YESNO, Messages.IconType.QUESTION))
                    {
                        m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bIsDeleteAfterDownload = true;
                        SetButtonCheckedProperties((Button)sender);
                    }
                }


            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "btnDeleteAfterDownload_Click", ex);
            }
        }

        //Added on 21-06-2018
        //Add apply filter functionality
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void btnApplyFilter_Click(object sender, EventArgs e)
        {
            // Toggles filtering. Turning it on enables the filter tab and advances the tab strip
            // by one tab. Turning it off restores the default of backing up every folder. In that
            // case the filter tab is disabled and the select-all state is set. The root tree node
            // is checked, and every folder button is re-checked with its Folder added back to the
            // selection list.
            try
            {
                if (m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bIsApplyFilter)
                {
                    m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bIsApplyFilter = false;

                    SetButtonUnCheckedProperties((Button)sender);
                    //Added on 29-06-2018
                    //Reset values to defalut on uncheck of checkbox
                    stiFilters.Enabled = false;

                    m_AllFolderSelected = true;

                    // Nodes[0] fails while the tree is empty, and that failure is ignored so the
                    // folder buttons below are still reset.
                    try
                    {
                        Node mailBoxNode = advTreeView.Nodes[0];
                        mailBoxNode.Checked = true;
                    }
                    catch (Exception)
                    {  
                    }

                    foreach (Control folderCtrl in pnlFolder.Controls)
                    {
                        // Only buttons whose Tag holds a Folder count as folder buttons. The
                        // Contains check keeps each Folder in the list at most once, even after
                        // repeated toggles.
                        if (folderCtrl is Button && folderCtrl.Tag is TORTEZA.SysMessagingItems.Folder)
                        {
                            if (!m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders.Contains((Folder)folderCtrl.Tag))
                            {
                                m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders.Add((Folder)folderCtrl.Tag);
                            }
                            // The button is re-checked even when its Folder was already listed, so
                            // button style and list agree after the reset.
                            SetButtonCheckedProperties((Button)folderCtrl);
                        }
                    }
                }
                else
                {
                    m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bIsApplyFilter = true;
                    SetButtonCheckedProperties((Button)sender);
                    stiFilters.Enabled = true;
                    stcOptionFilter.SelectNextTab();
                }

            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "btnApplyFilter_Click", ex);
            }
        }

        /// <summary>
        /// Toggles the date range filter: the From and To pickers and their labels are enabled or
        /// disabled in the same step as the DTO flag.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void btnTimeInterval_Click(object sender, EventArgs e)
        {
            try
            {
                if (m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bIsTimeIntervals)
                {
                    EnableOrDisableDateSelectField(false);
                    m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bIsTimeIntervals = false;
                    SetButtonUnCheckedProperties((Button)sender);
                }
                else
                {
                    EnableOrDisableDateSelectField(true);
                    m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bIsTimeIntervals = true;
                    SetButtonCheckedProperties((Button)sender);
                }
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "btnTimeInterval_Click", ex);
            }
        }

        /// <summary>
        /// Enables or disables the four date-range controls as one group. On failure, the message
        /// and the stack trace are logged as two separate string entries.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void EnableOrDisableDateSelectField(Boolean pEnable)
        {
            try
            {
                lblFrom.Enabled = pEnable;
                dateTimeFrom.Enabled = pEnable;
                lblTo.Enabled = pEnable;
                dateTimeTo.Enabled = pEnable;
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "EnableOrDisableDateSelectField", ex.Message);
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "EnableOrDisableDateSelectField", ex.StackTrace);
            }
        }

        /// <summary>
        /// Draws a border on the left, right and bottom edges only, leaving the top open. For a
        /// 300x120 panel, x2 is 299 and y2 is 119. The lines then run (0,0)-(0,119),
        /// (299,0)-(299,119) and (0,119)-(299,119). The pen is created for each paint and disposed
        /// at the end.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void pnlMainFilters_Paint(object sender, PaintEventArgs e)
        {
            int x1 = 0;
            int y1 = 0;
            int x2 = pnlMainFilters.Width - 1;
            int y2 = pnlMainFilters.Height - 1;
            System.Drawing.Color borderColor = System.Drawing.ColorTranslator.FromHtml("#5c5c5c");
            System.Drawing.Pen borderPen = new System.Drawing.Pen(borderColor, 1f);
            e.Graphics.DrawLine(borderPen, x1, y1, x1, y2);
            e.Graphics.DrawLine(borderPen, x2, y1, x2, y2);
            e.Graphics.DrawLine(borderPen, x1, y2, x2, y2);
            borderPen.Dispose();
        }

        /// <summary>
        /// Draws the same open-top border as the filters panel, using this panel's own size.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void pnlMainOptions_Paint(object sender, PaintEventArgs e)
        {
            int x1 = 0;
            int y1 = 0;
            int x2 = pnlMainOptions.Width - 1;
            int y2 = pnlMainOptions.Height - 1;
            System.Drawing.Color borderColor = System.Drawing.ColorTranslator.FromHtml("#5c5c5c");
            System.Drawing.Pen borderPen = new System.Drawing.Pen(borderColor, 1f);
            e.Graphics.DrawLine(borderPen, x1, y1, x1, y2);
            e.Graphics.DrawLine(borderPen, x2, y1, x2, y2);
            e.Graphics.DrawLine(borderPen, x1, y2, x2, y2);
            borderPen.Dispose();
        }



        /// <summary>
        /// Checking EML clears the PDF box and hides the PDF-only attachment option, and the EML
        /// flag in the DTO follows the box in both directions. The other non-PDF formats are not
        /// cleared here, so EML, MBOX, MSG and PST can be checked together.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void rbtnEML_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (rbtnEML.Checked)
                {
                    m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBEML = true;
                    rbtnPdf.Checked = false;
                    checkBox_PdfSaveAttachmentOnDisk.Visible = false;
                }
                else
                    m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBEML = false;
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "rbtnEML_CheckedChanged", ex);
            }
        }

        /// <summary>
        /// Applies the same rule as EML, for the MBOX flag.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void rbtnMbox_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (rbtnMbox.Checked)
                {
                    m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBMBOX = true;
                    rbtnPdf.Checked = false;
                    checkBox_PdfSaveAttachmentOnDisk.Visible = false;
                }
                else
                    m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBMBOX = false;
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "rbtnMbox_CheckedChanged", ex);
            }
        }

        /// <summary>
        /// Applies the same rule as EML, for the MSG flag.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void rbtnMsg_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (rbtnMsg.Checked)
                { 
                    m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBMSG = true;
                    rbtnPdf.Checked = false;
                    checkBox_PdfSaveAttachmentOnDisk.Visible = false;

                }
                else
                    m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBMSG = false;
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "rbtnMsg_CheckedChanged", ex);
            }
        }

        /// <summary>
        /// Applies the same rule as EML, for PST. It also shows the Outlook-required check box and
        /// its label only while PST is checked.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void rbtnPst_CheckedChanged(object sender, EventArgs e)
        {
            try
            {

                if (rbtnPst.Checked)
                {
                    m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBPST = true;
                    checkBox_outlookmust.Visible = true;
                    rbtnPdf.Checked = false;
                    checkBox_PdfSaveAttachmentOnDisk.Visible = false;
                    lbl_OutlookMust.Visible = true;
                    // Calls the check box handler directly when PST becomes checked, so the box's
                    // current state is written to the XML setting file again. That handler reads
                    // only the check box itself, so the null sender and arguments do no harm.
                    checkBox_outlookmust_CheckedChanged(null, null);
                }
                else
                {
                    m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBPST = false;
                    checkBox_outlookmust.Visible = false;
                    lbl_OutlookMust.Visible = false;
                }
            }


            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "rbtnMsg_CheckedChanged", ex);
            }
        }

        /// <summary>
        /// Select-all toggle for the folder buttons, driven by m_AllFolderSelected. Going from all
        /// to none clears the selection list and unchecks every button in the folder panel. Going
        /// back re-checks only buttons tagged with a Folder and adds each missing Folder to the
        /// list. Example: with three folder buttons and the flag true, one click empties the list,
        /// and the next click refills it with those three Folders.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SelectFolders_Click(object sender, EventArgs e)
        {
            try
            {

                Button btnSelect = sender as Button;
                if (m_AllFolderSelected)
                {
                    m_AllFolderSelected = false;
                    btnSelect.Image = Constants.ActiveCheckBoxImage;
                    m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders.Clear();

                    foreach (Control folderCtrl in pnlFolder.Controls)
                    {
                        if (folderCtrl is Button)
                        {
                            SetButtonUnCheckedProperties((Button)folderCtrl);
                        }
                    }
                }
                else
                {
                    m_AllFolderSelected = true;
                    btnSelect.Image = Constants.ActiveCheckBoxImage;

                    foreach (Control folderCtrl in pnlFolder.Controls)
                    {
                        if (folderCtrl is Button && folderCtrl.Tag is TORTEZA.SysMessagingItems.Folder)
                        {
                            SetButtonCheckedProperties((Button)folderCtrl);

                            if (!m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders.Contains((Folder)folderCtrl.Tag))
                            {
                                m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders.Add((Folder)folderCtrl.Tag);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "lblSelectFolders_Click", ex);
            }
        }
         /// <summary>
         /// Draws a theme-colored outline straight onto the picker while the mouse hovers. The
         /// outline is drawn outside the control's Paint, so it lasts only until the picker next
         /// repaints. DoEvents then processes the pending window messages.
         /// </summary>
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void dateTimeFrom_MouseHover(object sender, EventArgs e)
        {
            using (Graphics myGraph = dateTimeFrom.CreateGraphics())
            using (Pen lPen = new Pen(Constants.ThemeColor))
                myGraph.DrawRectangle(lPen, 0, 0, dateTimeFrom.Width - 1, dateTimeFrom.Height - 1);
            Application.DoEvents();
        }
         /// <summary>
         /// Draws the same hover outline on the To picker.
         /// </summary>
         [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void dateTimeTo_MouseHover(object sender, EventArgs e)
        {
            using (Graphics myGraph = dateTimeTo.CreateGraphics())
            using (Pen lPen = new Pen(Constants.ThemeColor))
                myGraph.DrawRectangle(lPen, 0, 0, dateTimeTo.Width - 1, dateTimeTo.Height - 1);
            Application.DoEvents();
        }

        /// <summary>
        /// Draws the white border only when the sender really is a CircularProgress, so attaching
        /// this handler to another kind of control draws nothing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Processing_Paint(object sender, PaintEventArgs e)
        {
            if (sender is CircularProgress)
            {
                CircularProgress CircularBar = sender as CircularProgress;
                e.Graphics.DrawRectangle(Pens.White, 0, 0, CircularBar.Width - 1, CircularBar.Height - 1);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void pnlMain_Paint(object sender, PaintEventArgs e)
        {

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void advTreeView_NodeClick(object sender, TreeNodeMouseEventArgs e)
        {
        }

        /// <summary>
        /// Keeps m_LstSelectedFolders in step with the tree's check boxes. The node that owns the
        /// changed cell is added or removed. Each of its direct children is then set to the same
        /// checked state and added or removed too; deeper levels are not visited in this loop. Tags
        /// are cast to Folder, so a non-null Tag of another type throws, and the exception is
        /// logged. The tree is refreshed in finally, so the new checks are drawn even after an
        /// error.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void advTreeView_AfterCheck(object sender, AdvTreeCellEventArgs e)
        {
            try
            {
                if (!e.Cell.Checked)
                {
                    Node objNode = null;
                    objNode = e.Cell.Parent;

                    if (objNode.Tag != null)
                    {
                        if (m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders.Contains((Folder)objNode.Tag)) m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders.Remove((Folder)objNode.Tag);
                    }

                    if (objNode.Nodes.Count > 0)
                    {
                        foreach (Node childNode in objNode.Nodes)
                        {
                            childNode.Checked = false;

                            if (childNode.Tag != null)
                            {
                                if (m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders.Contains((Folder)childNode.Tag)) m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders.Remove((Folder)childNode.Tag);
                            }
                        }
                    }
                }
                else
                {
                    Node objNode = null;
                    objNode = e.Cell.Parent;

                    if (objNode.Tag != null)
                    {
                        if (!m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders.Contains((Folder)objNode.Tag)) m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders.Add((Folder)objNode.Tag);
                    }

                    if (objNode.Nodes.Count > 0)
                    {
                        foreach (Node childNode in objNode.Nodes)
                        {
                            childNode.Checked = true;

                            if (childNode.Tag != null)
                            {
                                if (!m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders.Contains((Folder)childNode.Tag)) m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders.Add((Folder)childNode.Tag);
                            }
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "advTreeView_AfterCheck()::", ex);
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "advTreeView_AfterCheck()::STACK TRACE :::", ex);
            }

            finally
            {
                advTreeView.Refresh();
            }
        }

        #region For Incremental Backup
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void btn_IncreBackup_MouseEnter(object sender, EventArgs e)
        {
            // Applies the shared hover colors to the incremental backup button.
            SetButtonColorOnEnterMouse((Button)sender);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void btn_IncreBackup_MouseLeave(object sender, EventArgs e)
        {
            SetButtonColorOnLeaveMouse((Button)sender);
        }

        /// <summary>
        /// Incremental backup needs activation, and the activation code is read again on every
        /// click. In demo mode a purchase alert is shown and the click is dropped, whatever the
        /// user answers. Otherwise the on/off state lives in the button's Tag as a bool. The button
        /// style, the hint label and both static incremental flags follow that state.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void btn_IncreBackup_Click(object sender, EventArgs e)
        {
            try
            {
                #region Check for licence code
                LicenseModule.Classes.Activate lclasses = new LicenseModule.Classes.Activate();
                ConfigConstant.ActivationCode = lclasses.ReadJsonFile();
                // A null or empty code is the only test: any non-empty text counts as activated
                // and clears the static demo flag.
                if (string.IsNullOrEmpty(ConfigConstant.ActivationCode)) Constants.IsDemoVersion = true; else Constants.IsDemoVersion = false;
                if (Constants.IsDemoVersion)
                {
                    if (DialogResult.OK == Messages.ShowAlert(AppSettings.ProductTitle, Common.Common.MESSAGE_PURCHASE_TO_USE_FEATURE,
             AppSettings.BuyWebsite, Common.Common.BUY_NOW, Messages.Choice.OK, Messages.IconType.INFORMATION))
                    {
                        return;
                    }
                    return;
                }
                #endregion
                // Unboxing a Tag that is null or not a bool throws here, and the catch below logs
                // it with nothing toggled.
                bool isTagValue = (bool)((Button)sender).Tag;
                if (isTagValue)
                {
                    SetButtonUnCheckedProperties((Button)sender);
                    lbl_IncreBackup.Visible = false;
                    Constants.IsIncremental = false;
                    GetParams.isIncremental = false;
                }
                else
                {
                    SetButtonCheckedProperties((Button)sender);
                    lbl_IncreBackup.Visible = true;
                    Constants.IsIncremental = true;
                    GetParams.isIncremental = true;
                }
                // The Tag is flipped last, after the style and both flags, so it holds the state
                // just applied. For example, with Tag false the button is checked, both flags
                // become true, and then Tag becomes true.
                btn_IncreBackup.Tag = !isTagValue;
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "btn_IncreBackup_Click()::", ex);
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "btn_IncreBackup_Click()::STACK TRACE :::", ex);
            }
        }


       /// <summary>
       /// Forwards the stop request to the presenter's stopBackgroundworker.
       /// </summary>
       [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void StopBackgroundworker()
        {
            m_ObjBackupOptionPresenter.stopBackgroundworker();
        }
        #endregion


        /// <summary>
        /// PDF excludes every other format: checking it clears the MSG, MBOX, EML and PST boxes and
        /// shows the PDF attachment option. When PDF is unchecked and no other format is checked,
        /// PDF is checked again, so at least one format stays selected. Example: with PDF on and
        /// nothing else on, clicking PDF off makes all four tests false, so PDF is re-checked.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void rbtnPdf_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                if (rbtnPdf.Checked)
                {
                    //"Save Attachment on Disk" feature:
                    m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBPDF = true;
                    rbtnMsg.Checked = false;
                    rbtnMbox.Checked = false;
                    rbtnEML.Checked = false;
                    rbtnPst.Checked = false;
                    checkBox_PdfSaveAttachmentOnDisk.Visible = true;
                }
                else
                {
                    m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisRBPDF = false;
                    if (rbtnMbox.Checked==false&&rbtnEML.Checked==false&&rbtnPst.Checked==false&&rbtnMsg.Checked==false)
                    {
                        rbtnPdf.Checked = true;
                    }
                }
             }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "rbtnPdf_CheckedChanged", ex);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void rbtnPdf_Paint(object sender, PaintEventArgs e)
        {
            CheckBoxX radiobtn = sender as CheckBoxX;
            e.Graphics.DrawRectangle(Pens.White, 0, 0, radiobtn.Width - 1, radiobtn.Height - 1);
        }

        /// <summary>
        /// Stores the Outlook-required setting as the string "true" or "false" in the Value
        /// attribute of the OutlookMustValue element. That element is in the XML file at
        /// Constants.OutlookMustXMLFilePath. Checking is accepted only when the Outlook.Application
        /// ProgID is registered. When it is not, Type.GetTypeFromProgID returns null, the user is
        /// warned and the box is cleared. A missing file, element or attribute throws before Save,
        /// so the file is left unchanged and the error is logged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void checkBox_outlookmust_CheckedChanged(object sender, EventArgs e)
        {
            XmlDocument xmlDoc = null;
            XmlNode outlookMustValue = null;
            try
            {
                if (checkBox_outlookmust.Checked)
                {
                    Type officeType = Type.GetTypeFromProgID("Outlook.Application");
                    if (officeType != null)
                    {
                        xmlDoc = new XmlDocument();
                        xmlDoc.Load(Constants.OutlookMustXMLFilePath);
                        // The XPath //OutlookMustValue selects the first matching element anywhere
                        // in the document.
                        outlookMustValue = xmlDoc.SelectSingleNode("//OutlookMustValue");
                        outlookMustValue.Attributes["Value"].Value = "true";
                        xmlDoc.Save(Constants.OutlookMustXMLFilePath);
                    }
                    else
                    {
                        Messages.ShowAlert(AppSettings.ProductTitle, Common.Common.m_ResourcesManager.GetString("OUTLOOK_MUST", AppSettings.AppLanguage),
              Messages.Choice.OK, Messages.IconType.WARNING);
                        checkBox_outlookmust.Checked = false;
                    }
                }
                else
                {
                    // Unchecking writes "false" without looking up the ProgID, so it succeeds even
                    // where the ProgID is not registered.
                    xmlDoc = new XmlDocument();
                    xmlDoc.Load(Constants.OutlookMustXMLFilePath);
                    outlookMustValue = xmlDoc.SelectSingleNode("//OutlookMustValue");
                    outlookMustValue.Attributes["Value"].Value = "false";
                    xmlDoc.Save(Constants.OutlookMustXMLFilePath);
                }
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "checkBox_outlookmust_CheckedChanged", ex);
            }
            finally
            {
                xmlDoc = null;
                outlookMustValue = null;
            }

        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void panelEmailFormat_Paint(object sender, PaintEventArgs e)
        {
            
        }

        /// <summary>
        /// Both attachment-on-disk boxes write the same static flag, so whichever box changed last
        /// decides its value. For example, checking this box and then unchecking the PDF box leaves
        /// SaveAttachmentOnDisk false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void checkBox_SaveAttachmentOnDisk_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBox_SaveAttachmentOnDisk.Checked)
            {
                Common.Common.SaveAttachmentOnDisk = true;

            }
            else
            {
                Common.Common.SaveAttachmentOnDisk = false;
            }
        }

        /// <summary>
        /// The PDF variant follows the same rule, setting the shared SaveAttachmentOnDisk flag
        /// directly from this box's checked state.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void checkBox_PdfSaveAttachmentOnDisk_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBox_PdfSaveAttachmentOnDisk.Checked)
            {
                Common.Common.SaveAttachmentOnDisk = true;
            }
            else
            {
                Common.Common.SaveAttachmentOnDisk = false;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void rbtnICS_CheckedChanged(object sender, EventArgs e)
        {
         
        }

        /// <summary>
        /// Paints a 7x7 gray disc whose bounding box starts at (2,4), so it covers roughly x 2 to 9
        /// and y 4 to 11 of the control.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void rbtnICS_Paint_1(object sender, PaintEventArgs e)
        {
            int x1 = 2;
            int y1 = 4;
            int width = 7;
            int height = 7;
            e.Graphics.FillEllipse(Brushes.Gray, x1, y1, width, height);
        }
    }
}
