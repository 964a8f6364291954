/*
 * A white user control showing an image above a "No History Available" label. The constructor
 * builds both children in InitializeComponent, and Dispose frees the components container only if
 * it is not null.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using MailBackup.Common;
using MailBackup.Properties;
using SYSLocalLibrary;

namespace MailBackup.View;

public class SysNoHistory : UserControl
{
    private IContainer components;

    internal PictureBox ImgHistory;

    internal LabelX lblNoHistory;

    public SysNoHistory()
    {
        components = null;
        InitializeComponent();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        lblNoHistory = new LabelX();
        ImgHistory = new PictureBox();
        ((ISupportInitialize)ImgHistory).BeginInit();
        SuspendLayout();
        lblNoHistory.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        lblNoHistory.BackgroundStyle.CornerType = eCornerType.Square;
        lblNoHistory.Font = new Font("Segoe UI Semibold", 20.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
        lblNoHistory.ForeColor = Color.FromArgb(92, 92, 92);
        lblNoHistory.Location = new Point(254, 81);
        lblNoHistory.Name = "lblNoHistory";
        lblNoHistory.Size = new Size(333, 44);
        lblNoHistory.TabIndex = 1;
        lblNoHistory.Text = "No History Available";
        lblNoHistory.TextAlignment = StringAlignment.Center;
        ImgHistory.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        ImgHistory.BackgroundImage = Resources.No_History;
        ImgHistory.BackgroundImageLayout = ImageLayout.Center;
        ImgHistory.Location = new Point(254, 3);
        ImgHistory.Name = "ImgHistory";
        ImgHistory.Size = new Size(333, 72);
        ImgHistory.TabIndex = 0;
        ImgHistory.TabStop = false;
        AutoScaleDimensions = new SizeF(6f, 13f);
        AutoScaleMode = AutoScaleMode.Font;
        BackColor = Color.White;
        Controls.Add(lblNoHistory);
        Controls.Add(ImgHistory);
        ForeColor = Color.FromArgb(92, 92, 92);
        Name = "SysNoHistory";
        Size = new Size(801, 128);
        ((ISupportInitialize)ImgHistory).EndInit();
        ResumeLayout(false);
    }
}
