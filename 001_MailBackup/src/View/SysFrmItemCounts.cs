/*
 * A WinForms user control that shows six item counts (mail, calendar, contact, document, tasks,
 * notes) in a two-row table, with titles on top and numbers below. The six-argument constructor
 * writes each count into its label and then replaces the fixed title text with strings looked up
 * for the app language. The parameterless constructor keeps "0" and the fixed titles.
 */
using MailBackup.Common;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace MailBackup.View
{
	public class SysFrmItemCounts : UserControl
	{
		private IContainer components = null;

		private TableLayoutPanel tblmain;

		private DevComponents.DotNetBar.LabelX lblDocumentCount;

		private DevComponents.DotNetBar.LabelX lblContactCount;

		private DevComponents.DotNetBar.LabelX lblCalendarCount;

		private DevComponents.DotNetBar.LabelX lblMailCount;

		private DevComponents.DotNetBar.LabelX lblTaskCount;

		private DevComponents.DotNetBar.LabelX lblNotesCount;

		private DevComponents.DotNetBar.LabelX lblContact;

		private DevComponents.DotNetBar.LabelX lblCalendar;

		private DevComponents.DotNetBar.LabelX lblMail;

		private DevComponents.DotNetBar.LabelX lblDocument;

		private DevComponents.DotNetBar.LabelX lblTasks;

		private DevComponents.DotNetBar.LabelX lblNotes;
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SysFrmItemCounts()
		{
			InitializeComponent();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SysFrmItemCounts(int p_MailCount, int p_CalendarCount, int p_ContactCount, int p_DocumentCount, int p_TasksCount, int p_NotesCount)
		{
			InitializeComponent();
			// Counts are shown as plain int.ToString() output, so a negative value appears with
			// its sign.
			lblMailCount.Text = p_MailCount.ToString();
			lblCalendarCount.Text = p_CalendarCount.ToString();
			lblContactCount.Text = p_ContactCount.ToString();
			lblTaskCount.Text = p_TasksCount.ToString();
			lblNotesCount.Text = p_NotesCount.ToString();
			lblDocumentCount.Text = p_DocumentCount.ToString();
			lblDocumentCount.Visible = true;
			lblDocument.Visible = true;
			// This runs after InitializeComponent because the title labels must exist first.
			ReadResources();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReadResources()
		{
			// One try covers all six lookups, so a failure keeps the remaining titles at their
			// fixed text and is only logged.
			try
			{
				lblMail.Text = Common.Common.m_ResourcesManager.GetString("COUNT_TITLE_MAIL", AppSettings.AppLanguage);
				lblContact.Text = Common.Common.m_ResourcesManager.GetString("COUNT_TITLE_CONTACT", AppSettings.AppLanguage);
				lblCalendar.Text = Common.Common.m_ResourcesManager.GetString("COUNT_TITLE_CALENDAR", AppSettings.AppLanguage);
				lblDocument.Text = Common.Common.m_ResourcesManager.GetString("COUNT_TITLE_DOCUMENT", AppSettings.AppLanguage);
				lblTasks.Text = Common.Common.m_ResourcesManager.GetString("COUNT_TITLE_TASKS", AppSettings.AppLanguage);
				lblNotes.Text = Common.Common.m_ResourcesManager.GetString("COUNT_TITLE_NOTES", AppSettings.AppLanguage);
			}
			catch (Exception ex)
			{
				MessageConst.m_ExceptionLogger.LogError("SysFrmItemCounts", "ReadResources", ex);
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			// components is never assigned here, so it stays null and only the base disposal runs.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Each category keeps one column index in both rows (mail 0 to notes 5). The six equal
		/// percent styles give each column one sixth of the width, and Dock Fill makes each cell's
		/// size override its Location and Size.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			tblmain = new System.Windows.Forms.TableLayoutPanel();
			lblDocumentCount = new DevComponents.DotNetBar.LabelX();
			lblContactCount = new DevComponents.DotNetBar.LabelX();
			lblCalendarCount = new DevComponents.DotNetBar.LabelX();
			lblMailCount = new DevComponents.DotNetBar.LabelX();
			lblTaskCount = new DevComponents.DotNetBar.LabelX();
			lblNotesCount = new DevComponents.DotNetBar.LabelX();
			lblContact = new DevComponents.DotNetBar.LabelX();
			lblCalendar = new DevComponents.DotNetBar.LabelX();
			lblMail = new DevComponents.DotNetBar.LabelX();
			lblTasks = new DevComponents.DotNetBar.LabelX();
			lblNotes = new DevComponents.DotNetBar.LabelX();
			lblDocument = new DevComponents.DotNetBar.LabelX();
			tblmain.SuspendLayout();
			SuspendLayout();
			// 
			// tblmain
			// 
			tblmain.ColumnCount = 6;
			tblmain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
			tblmain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
			tblmain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
			tblmain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
			tblmain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
			tblmain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
			tblmain.Controls.Add(lblNotesCount, 5, 1);
			tblmain.Controls.Add(lblTaskCount, 4, 1);
			tblmain.Controls.Add(lblDocumentCount, 3, 1);
			tblmain.Controls.Add(lblContactCount, 2, 1);
			tblmain.Controls.Add(lblCalendarCount, 1, 1);
			tblmain.Controls.Add(lblMailCount, 0, 1);
			tblmain.Controls.Add(lblContact, 2, 0);
			tblmain.Controls.Add(lblCalendar, 1, 0);
			tblmain.Controls.Add(lblMail, 0, 0);
			tblmain.Controls.Add(lblDocument, 3, 0);
			tblmain.Controls.Add(lblTasks, 4, 0);
			tblmain.Controls.Add(lblNotes, 5, 0);
			tblmain.Dock = System.Windows.Forms.DockStyle.Fill;
			tblmain.Location = new System.Drawing.Point(0, 0);
			tblmain.Margin = new System.Windows.Forms.Padding(0);
			tblmain.Name = "tblmain";
			tblmain.RowCount = 2;
			tblmain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			tblmain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
			tblmain.Size = new System.Drawing.Size(306, 92);
			tblmain.TabIndex = 5;
			// 
			// lblDocumentCount
			// 
			lblDocumentCount.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			lblDocumentCount.Dock = System.Windows.Forms.DockStyle.Fill;
			lblDocumentCount.Location = new System.Drawing.Point(231, 49);
			lblDocumentCount.Name = "lblDocumentCount";
			lblDocumentCount.Size = new System.Drawing.Size(72, 40);
			lblDocumentCount.TabIndex = 7;
			lblDocumentCount.Text = "0";
			lblDocumentCount.TextAlignment = System.Drawing.StringAlignment.Center;
			// 
			// lblContactCount
			// 
			lblContactCount.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			lblContactCount.Dock = System.Windows.Forms.DockStyle.Fill;
			lblContactCount.Location = new System.Drawing.Point(155, 49);
			lblContactCount.Name = "lblContactCount";
			lblContactCount.Size = new System.Drawing.Size(70, 40);
			lblContactCount.TabIndex = 6;
			lblContactCount.Text = "0";
			lblContactCount.TextAlignment = System.Drawing.StringAlignment.Center;
			// 
			// lblCalendarCount
			// 
			lblCalendarCount.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			lblCalendarCount.Dock = System.Windows.Forms.DockStyle.Fill;
			lblCalendarCount.Location = new System.Drawing.Point(79, 49);
			lblCalendarCount.Name = "lblCalendarCount";
			lblCalendarCount.Size = new System.Drawing.Size(70, 40);
			lblCalendarCount.TabIndex = 5;
			lblCalendarCount.Text = "0";
			lblCalendarCount.TextAlignment = System.Drawing.StringAlignment.Center;
			// 
			// lblMailCount
			// 
			lblMailCount.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			lblMailCount.Dock = System.Windows.Forms.DockStyle.Fill;
			lblMailCount.Location = new System.Drawing.Point(3, 49);
			lblMailCount.Name = "lblMailCount";
			lblMailCount.Size = new System.Drawing.Size(70, 40);
			lblMailCount.TabIndex = 4;
			lblMailCount.Text = "0";
			lblMailCount.TextAlignment = System.Drawing.StringAlignment.Center;
			// 
			// lblTaskCount
			// 
			lblTaskCount.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			lblTaskCount.Dock = System.Windows.Forms.DockStyle.Fill;
			lblTaskCount.Location = new System.Drawing.Point(317, 49);
			lblTaskCount.Name = "lblTaskCount";
			lblTaskCount.Size = new System.Drawing.Size(72, 40);
			lblTaskCount.TabIndex = 10;
			lblTaskCount.Text = "0";
			lblTaskCount.TextAlignment = System.Drawing.StringAlignment.Center;
			// 
			// lblNotesCount
			// 
			lblNotesCount.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			lblNotesCount.Dock = System.Windows.Forms.DockStyle.Fill;
			lblNotesCount.Location = new System.Drawing.Point(387, 49);
			lblNotesCount.Name = "lblNotesCount";
			lblNotesCount.Size = new System.Drawing.Size(72, 40);
			lblNotesCount.TabIndex = 11;
			lblNotesCount.Text = "0";
			lblNotesCount.TextAlignment = System.Drawing.StringAlignment.Center;
			// 
			// lblContact
			// 
			lblContact.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			lblContact.Dock = System.Windows.Forms.DockStyle.Fill;
			lblContact.Location = new System.Drawing.Point(155, 3);
			lblContact.Name = "lblContact";
			lblContact.Size = new System.Drawing.Size(70, 40);
			lblContact.TabIndex = 3;
			lblContact.Text = "Contact";
			lblContact.TextAlignment = System.Drawing.StringAlignment.Center;
			// 
			// lblCalendar
			// 
			lblCalendar.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			lblCalendar.Dock = System.Windows.Forms.DockStyle.Fill;
			lblCalendar.Location = new System.Drawing.Point(79, 3);
			lblCalendar.Name = "lblCalendar";
			lblCalendar.Size = new System.Drawing.Size(70, 40);
			lblCalendar.TabIndex = 2;
			lblCalendar.Text = "Calendar";
			lblCalendar.TextAlignment = System.Drawing.StringAlignment.Center;
			// 
			// lblMail
			// 
			lblMail.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			lblMail.Dock = System.Windows.Forms.DockStyle.Fill;
			lblMail.Location = new System.Drawing.Point(3, 3);
			lblMail.Name = "lblMail";
			lblMail.Size = new System.Drawing.Size(70, 40);
			lblMail.TabIndex = 1;
			lblMail.Text = "Mail";
			lblMail.TextAlignment = System.Drawing.StringAlignment.Center;
			// 
			// lblDocument
			// 
			lblDocument.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			lblDocument.Dock = System.Windows.Forms.DockStyle.Fill;
			lblDocument.Location = new System.Drawing.Point(231, 3);
			lblDocument.Name = "lblDocument";
			lblDocument.Size = new System.Drawing.Size(72, 40);
			lblDocument.TabIndex = 0;
			lblDocument.Text = "Documnet";
			lblDocument.TextAlignment = System.Drawing.StringAlignment.Center;
			// 
			// lblTasks
			// 
			lblTasks.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			lblTasks.Dock = System.Windows.Forms.DockStyle.Fill;
			lblTasks.Location = new System.Drawing.Point(250, 3);
			lblTasks.Name = "lblTasks";
			lblTasks.Size = new System.Drawing.Size(72, 40);
			lblTasks.TabIndex = 8;
			lblTasks.Text = "Tasks";
			lblTasks.TextAlignment = System.Drawing.StringAlignment.Center;
			// 
			// lblNotes
			// 
			lblNotes.BackgroundStyle.CornerType = DevComponents.DotNetBar.eCornerType.Square;
			lblNotes.Dock = System.Windows.Forms.DockStyle.Fill;
			lblNotes.Location = new System.Drawing.Point(260, 3);
			lblNotes.Name = "lblNotes";
			lblNotes.Size = new System.Drawing.Size(72, 40);
			lblNotes.TabIndex = 9;
			lblNotes.Text = "Notes";
			lblNotes.TextAlignment = System.Drawing.StringAlignment.Center;
			// 
			// SysFrmItemCounts
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			BackColor = System.Drawing.Color.White;
			Controls.Add(tblmain);
			Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
			Margin = new System.Windows.Forms.Padding(0);
			Name = "SysFrmItemCounts";
			Size = new System.Drawing.Size(306, 92);
			tblmain.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
