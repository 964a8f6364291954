using System;
using System.Windows.Forms;

namespace MailBackup.View
{
    partial class SysFrmBackupOption : UserControl
    {
        #region Windows Form Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit Dispose, when disposing is true;
            // components stays null until InitializeComponent has run. base.Dispose runs in both
            // cases.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        private void pnlSelectCategory_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {

        }

        private void tableMainFilters_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {

        }

        /// <summary>
        /// Applies the chosen output format. The index follows the item order PST, PDF, MBOX, EML,
        /// MSG, VCF, ICS, so reordering those items changes which branch runs. Every branch sets
        /// both Common.ICS and Common.VCF, so at most one of them is true. An index of -1 changes
        /// nothing, and controls and flags keep their last state.
        /// </summary>
        private void cmbSelect_EmailFormat_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // PST: file naming does not apply, so its controls are disabled and
            // Common.Naming_Convention is set to -1. The vCard controls are hidden and merging is
            // switched off.
            if (this.cmbSelect_EmailFormat.SelectedIndex == 0)
            {
                this.rbtnPst.Checked = true;
                this.checkBox_outlookmust.Visible = true;
                this.btnContacts.Enabled = true;
                this.btnMails.Enabled = true;
                this.btnCalendar.Enabled = true;
                this.btnTask.Enabled = true;
                this.btnNotes.Enabled = true;
                this.btnNotes.Visible = true;
                this.btnTask.Visible = true;
                this.btnDocument.Visible = true;
                this.btnDocument.Enabled = true;
                this.lblNoteContactselect.Visible = false;
                this.lblNoteCalendarSelect.Visible = false;
                this.btnCalendar.Visible = true;
                this.btnMails.Visible = true;
                this.btnTask.Visible = true;
                this.btnNotes.Visible = true;
                this.btnDocument.Visible = true;
                this.btnContacts.Visible = true;
                this.lbl_NamingConvention.Enabled = false;
                this.cmb_NamingConvention.Enabled = false;
                Common.Common.ICS = false;
                Common.Common.VCF = false;
                Common.Common.Naming_Convention = -1;
                this.cmb_Vcardversion.Enabled = false;
                this.cmb_Vcardversion.Visible = false;
                this.lbl_cardversion.Visible = false;
                this.check_isMergeVcard.Visible = false;
                this.check_isMergeVcard.Enabled = false;
                // When the box was checked, unchecking it raises
                // check_isMergeVcard_CheckedChanged, which clears the same flag that the next line
                // sets.
                this.check_isMergeVcard.Checked = false;
                Common.Common.isVcardMerge = false;
            }
            else if (this.cmbSelect_EmailFormat.SelectedIndex == 1)
            {
                // PDF: file naming applies, and all six categories stay available.
                this.rbtnPdf.Checked = true;
                this.checkBox_PdfSaveAttachmentOnDisk.Visible = true;
                this.btnContacts.Enabled = true;
                this.btnMails.Enabled = true;
                this.btnCalendar.Enabled = true;
                this.btnTask.Enabled = true;
                this.btnNotes.Enabled = true;
                this.btnNotes.Visible = true;
                this.btnTask.Visible = true;
                this.btnDocument.Visible = true;
                this.btnDocument.Enabled = true;
                this.lblNoteContactselect.Visible = false;
                this.lblNoteCalendarSelect.Visible = false;
                this.lbl_NamingConvention.Enabled = true;
                this.cmb_NamingConvention.Enabled = true;
                // Calling the handler directly re-applies the naming choice still shown in the
                // combo, because PST, MBOX, VCF and ICS set Naming_Convention to -1. If no naming
                // entry is selected, the value stays as it was, possibly -1. If the shown entry is
                // the numbered one, AutoIncrement is also reset to 0.
                cmb_NamingConvention_SelectedIndexChanged(this, System.EventArgs.Empty);
                this.btnCalendar.Visible = true;
                this.btnMails.Visible = true;
                this.btnTask.Visible = true;
                this.btnNotes.Visible = true;
                this.btnDocument.Visible = true;
                this.btnContacts.Visible = true;
                Common.Common.ICS = false;
                Common.Common.VCF = false;
                this.cmb_Vcardversion.Enabled = false;
                this.cmb_Vcardversion.Visible = false;
                this.lbl_cardversion.Visible = false;
                this.check_isMergeVcard.Visible = false;
                this.check_isMergeVcard.Enabled = false;
                this.check_isMergeVcard.Checked = false;
                Common.Common.isVcardMerge = false;
            }
            else if (this.cmbSelect_EmailFormat.SelectedIndex == 2)
            {
                // MBOX: tasks and notes are not offered. Their buttons are hidden, and their
                // selection flags are cleared below, so a hidden button cannot leave them
                // selected.
                this.rbtnMbox.Checked = true;
                this.btnContacts.Enabled = true;
                this.btnMails.Enabled = true;
                this.btnCalendar.Enabled = true;
                this.btnDocument.Visible = true;
                this.btnDocument.Enabled = true;
                this.btnTask.Enabled = false;
                this.btnNotes.Enabled = false;
                this.btnNotes.Visible = false;
                this.btnTask.Visible = false;
                this.lbl_NamingConvention.Enabled = false;
                this.cmb_NamingConvention.Enabled = false;
                this.lblNoteContactselect.Visible = false;
                this.lblNoteCalendarSelect.Visible = false;
                this.btnCalendar.Visible = true;
                this.btnMails.Visible = true;
                this.btnDocument.Visible = true;
                this.btnContacts.Visible = true;
                Common.Common.ICS = false;
                Common.Common.VCF = false;
                Common.Common.Naming_Convention = -1;
                this.m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisTaskSelect = false;
                this.m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisNotesSelect = false;
                // The vCard controls are shown only when contacts are already selected. With
                // contacts unselected, they keep whatever state they had.
                if (this.m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisContactSelect)
                {
                    this.cmb_Vcardversion.Enabled = true;
                    this.cmb_Vcardversion.Visible = true;
                    this.lbl_cardversion.Visible = true;
                    this.check_isMergeVcard.Visible = true;
                    this.check_isMergeVcard.Enabled = true;
                }
            }
            else if (this.cmbSelect_EmailFormat.SelectedIndex == 3)
            {
                // EML: same category rules as MBOX, but with file naming enabled.
                this.rbtnEML.Checked = true;
                this.btnContacts.Enabled = true;
                this.btnMails.Enabled = true;
                this.btnCalendar.Enabled = true;
                this.btnDocument.Visible = true;
                this.btnDocument.Enabled = true;
                this.btnTask.Enabled = false;
                this.btnNotes.Enabled = false;
                this.btnNotes.Visible = false;
                this.btnTask.Visible = false;
                this.lbl_NamingConvention.Enabled = true;
                this.cmb_NamingConvention.Enabled = true;
                cmb_NamingConvention_SelectedIndexChanged(this, System.EventArgs.Empty);
                this.btnCalendar.Visible = true;
                this.btnMails.Visible = true;
                this.btnDocument.Visible = true;
                this.btnContacts.Visible = true;
                Common.Common.ICS = false;
                Common.Common.VCF = false;
                this.lblNoteContactselect.Visible = false;
                this.lblNoteCalendarSelect.Visible = false;
                this.m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisTaskSelect = false;
                this.m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisNotesSelect = false;
                if (this.m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisContactSelect)
                {
                    this.cmb_Vcardversion.Enabled = true;
                    this.cmb_Vcardversion.Visible = true;
                    this.lbl_cardversion.Visible = true;
                    this.check_isMergeVcard.Visible = true;
                    this.check_isMergeVcard.Enabled = true;
                }
            }
            else if (this.cmbSelect_EmailFormat.SelectedIndex == 4)
            {
                // MSG keeps tasks and notes available. Unlike MBOX and EML, it leaves their
                // selection flags as they are.
                this.rbtnMsg.Checked = true;
                this.btnContacts.Enabled = true;
                this.btnMails.Enabled = true;
                this.btnCalendar.Enabled = true;
                this.btnDocument.Visible = true;
                this.btnDocument.Enabled = true;
                this.btnTask.Enabled = true;
                this.btnNotes.Enabled = true;
                this.btnNotes.Visible = true;
                this.btnTask.Visible = true;
                this.lblNoteContactselect.Visible = false;
                this.lblNoteCalendarSelect.Visible = false;
                this.lbl_NamingConvention.Enabled = true;
                this.cmb_NamingConvention.Enabled = true;
                cmb_NamingConvention_SelectedIndexChanged(this, System.EventArgs.Empty);
                this.btnCalendar.Visible = true;
                this.btnMails.Visible = true;
                this.btnTask.Visible = true;
                this.btnNotes.Visible = true;
                this.btnDocument.Visible = true;
                this.btnContacts.Visible = true;
                Common.Common.ICS = false;
                Common.Common.VCF = false;
                if (this.m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisContactSelect)
                {
                    this.cmb_Vcardversion.Enabled = true;
                    this.cmb_Vcardversion.Visible = true;
                    this.lbl_cardversion.Visible = true;
                    this.check_isMergeVcard.Visible = true;
                    this.check_isMergeVcard.Enabled = true;
                }
            }
            else if (this.cmbSelect_EmailFormat.SelectedIndex == 5)
            {
               // VCF exports contacts only. When contacts are selected without mails or calendar,
               // the category flags are kept and only the format boxes are cleared. In every other
               // case all six category flags are reset before contacts is forced on below.
               if (!this.m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisEmailSelect && 
                    !this.m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisCalendarSelect && 
                    this.m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisContactSelect)
                {
                    this.rbtnPdf.Checked = false;
                    this.rbtnPst.Checked = false;
                    this.rbtnMsg.Checked = false;
                    this.rbtnMbox.Checked = false;
                    this.rbtnEML.Checked = false;
                }
                else
                {
                    this.m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisEmailSelect = false;
                    this.m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisCalendarSelect = false;
                    this.m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisContactSelect = false;
                    this.m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisDocSelect = false;
                    this.m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisTaskSelect = false;
                    this.m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisNotesSelect = false;
                }
                this.checkBox_PdfSaveAttachmentOnDisk.Visible = false;
                this.checkBox_outlookmust.Visible = false;
                this.btnCalendar.Enabled = false;
                this.btnMails.Enabled = false;
                this.btnTask.Enabled = false;
                this.btnNotes.Enabled = false;
                this.btnDocument.Enabled = false;
                this.btnNotes.Visible = false;
                this.btnTask.Visible = false;
                this.btnCalendar.Visible = false;
                this.btnMails.Visible = false;
                this.btnTask.Visible = false;
                this.btnNotes.Visible = false;
                this.btnDocument.Visible = false;
                // The contacts button stays visible but disabled, so the forced contact selection
                // cannot be toggled off while VCF is chosen.
                this.btnContacts.Visible = true;
                if (this.btnContacts.Enabled == true)
                {
                    this.btnContacts.Enabled = false;
                }
                // Set after the reset above, so contacts is always selected when VCF is chosen.
                this.m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisContactSelect = true;
                this.cmb_Vcardversion.Enabled = true;
                this.cmb_Vcardversion.Visible = true;
                this.lbl_cardversion.Visible = true;
                this.check_isMergeVcard.Visible = true;
                this.check_isMergeVcard.Enabled = true;
                
                this.lblNoteContactselect.Visible = true;                
                this.lblNoteCalendarSelect.Visible = false;
                this.lbl_NamingConvention.Enabled = false;
                this.cmb_NamingConvention.Enabled = false;
                Common.Common.ICS = false;
                Common.Common.VCF = true;
                this.lbl_OutlookMust.Visible = false;
                Common.Common.Naming_Convention = -1;
            }
            else if(this.cmbSelect_EmailFormat.SelectedIndex == 6)
            {
                // ICS exports calendars only. When calendar is selected without mails, the flags
                // are kept and only the format boxes are cleared; otherwise all six flags are
                // reset. This check does not look at the contacts flag.
                if (!this.m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisEmailSelect && this.m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisCalendarSelect)
                {
                    this.rbtnPdf.Checked = false;
                    this.rbtnPst.Checked = false;
                    this.rbtnMsg.Checked = false;
                    this.rbtnMbox.Checked = false;
                    this.rbtnEML.Checked = false;
                }
                else
                {
                    this.m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisEmailSelect = false;
                    this.m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisContactSelect = false;
                    this.m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisCalendarSelect = false;
                    this.m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisDocSelect = false;
                    this.m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisTaskSelect = false;
                    this.m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisNotesSelect = false;
                }
                // Calendar stays visible but disabled, so the forced selection cannot be undone
                // while ICS is chosen.
                if (this.btnCalendar.Enabled == true)
                {
                    this.btnCalendar.Enabled = false;
                }
                // Set after the reset above, so calendar is always selected when ICS is chosen.
                this.m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisCalendarSelect = true;
                this.checkBox_PdfSaveAttachmentOnDisk.Visible = false;
                this.checkBox_outlookmust.Visible = false;
                this.btnContacts.Enabled = false;
                this.btnDocument.Enabled = false;
                this.btnMails.Enabled = false;
                this.btnTask.Enabled = false;
                this.btnNotes.Enabled = false;
                this.btnNotes.Visible = false;
                this.btnTask.Visible = false;
                this.btnCalendar.Visible = true;
                this.btnMails.Visible = false;
                this.btnTask.Visible = false;
                this.btnNotes.Visible = false;
                this.btnDocument.Visible = false;
                this.btnContacts.Visible = false;
                // ICS is the only format in this method that writes Constants.IsAspose, and it
                // only ever clears it.
                Common.Constants.IsAspose = false;
                this.lbl_NamingConvention.Enabled = false;
                this.cmb_NamingConvention.Enabled = false;
                Common.Common.ICS = true;
                Common.Common.VCF = false;
                this.lbl_OutlookMust.Visible = false;         
                this.lblNoteContactselect.Visible = false;
                this.lblNoteCalendarSelect.Visible = true;
                Common.Common.Naming_Convention = -1;
                // Vcard version and Merge Vcard
                this.cmb_Vcardversion.Enabled = false;
                this.cmb_Vcardversion.Visible = false;
                this.lbl_cardversion.Visible = false;
                this.check_isMergeVcard.Visible = false;
                this.check_isMergeVcard.Enabled = false;
            }
            else if (this.cmbSelect_EmailFormat.SelectedIndex == -1)
            {

            }      
        }

        private void lbl_OutlookMust_Click(object sender, System.EventArgs e)
        {

        }



        /// <summary>
        /// Copies the naming index one to one into Common.Naming_Convention. For example, index 7
        /// gives 7, the "Subject_DD_MM_YYYY_hh_mm_ss" entry. An index of -1 or above 15 leaves the
        /// value unchanged.
        /// </summary>
        private void cmb_NamingConvention_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (this.cmb_NamingConvention.SelectedIndex == 0)
                Common.Common.Naming_Convention = 0;
            else if (this.cmb_NamingConvention.SelectedIndex == 1)
                Common.Common.Naming_Convention = 1;
            else if (this.cmb_NamingConvention.SelectedIndex == 2)
                Common.Common.Naming_Convention = 2;
            else if (this.cmb_NamingConvention.SelectedIndex == 3)
                Common.Common.Naming_Convention = 3;
            else if (this.cmb_NamingConvention.SelectedIndex == 4)
                Common.Common.Naming_Convention = 4;
            else if (this.cmb_NamingConvention.SelectedIndex == 5)
                Common.Common.Naming_Convention = 5;
            else if (this.cmb_NamingConvention.SelectedIndex == 6)
                Common.Common.Naming_Convention = 6;
            else if (this.cmb_NamingConvention.SelectedIndex == 7)
                Common.Common.Naming_Convention = 7;
            else if (this.cmb_NamingConvention.SelectedIndex == 8)
                Common.Common.Naming_Convention = 8;
            else if (this.cmb_NamingConvention.SelectedIndex == 9)
                Common.Common.Naming_Convention = 9;
            else if (this.cmb_NamingConvention.SelectedIndex == 10)
                Common.Common.Naming_Convention = 10;
            else if (this.cmb_NamingConvention.SelectedIndex == 11)
                Common.Common.Naming_Convention = 11;
            else if (this.cmb_NamingConvention.SelectedIndex == 12)
                Common.Common.Naming_Convention = 12;
            else if (this.cmb_NamingConvention.SelectedIndex == 13)
                Common.Common.Naming_Convention = 13;
            else if (this.cmb_NamingConvention.SelectedIndex == 14)
                Common.Common.Naming_Convention = 14;
            else if (this.cmb_NamingConvention.SelectedIndex == 15)
            {
                // The numbered naming, index 15, restarts its counter at 0 every time it is
                // applied. This includes each time a PDF, EML or MSG format change re-runs this
                // handler.
                Common.Common.Naming_Convention = 15;
                Common.Common.AutoIncrement = 0;
            }
        }

        /// <summary>
        /// Toggles the tasks flag and the button's checked look together, keeping the two in step.
        /// The cast assumes the sender is a Button. Exceptions are logged and not rethrown, so the
        /// flag may already be flipped if updating the look fails.
        /// </summary>
        private void btnTask_Click(object sender, System.EventArgs e)
        {
            try
            {

                if (this.m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisTaskSelect == true)
                {
                    this.m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisTaskSelect = false;
                    this.SetButtonUnCheckedProperties((Button)sender);
                }
                else
                {
                    this.m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisTaskSelect = true;
                    this.SetButtonCheckedProperties((Button)sender);
                }
            }
            catch (Exception ex)
            {
                MailBackup.Common.MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "btnTask_Click", ex);
            }
        }

        /// <summary>
        /// Same toggle as btnTask_Click, applied to the notes flag.
        /// </summary>
        private void btnNotes_Click(object sender, System.EventArgs e)
        {
            try
            {
                if (this.m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisNotesSelect == true)
                {
                    this.m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisNotesSelect = false;
                    this.SetButtonUnCheckedProperties((Button)sender);
                }
                else
                {
                    this.m_ObjViewDTO.m_ObjSysFrmBackupOptionDTO.m_bisNotesSelect = true;
                    this.SetButtonCheckedProperties((Button)sender);
                }
            }
            catch (Exception ex)
            {
                MailBackup.Common.MessageConst.m_ExceptionLogger.LogError("SysFrmBackupOption", "btnNotes_Click", ex);
            }
        }


        private void tableMain_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {

        }

        private void tableLayoutPanel2_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {

        }

        /// <summary>
        /// Indexes 0, 1 and 2 map to vCard 2.1, 3.0 and 4.0, in the order of the combo items. Any
        /// other index keeps the previous version.
        /// </summary>
        private void cmb_Vcardversion_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if(cmb_Vcardversion.SelectedIndex == 0)
            {
                Common.Common.VCardVersion = 2.1;
            }
            else if(cmb_Vcardversion.SelectedIndex == 1)
            {
                Common.Common.VCardVersion = 3.0;
            }
            else if(cmb_Vcardversion.SelectedIndex == 2)
            {
                Common.Common.VCardVersion = 4.0;
            }
        }

        /// <summary>
        /// Mirrors the check box into Common.isVcardMerge. This also happens when the format
        /// handler unchecks the box in code.
        /// </summary>
        private void check_isMergeVcard_CheckedChanged(object sender, System.EventArgs e)
        {
            if(this.check_isMergeVcard.Checked == true)
            {
                Common.Common.isVcardMerge = true;
            }
            else
            {
                Common.Common.isVcardMerge = false;
            }
        }
    }
}
