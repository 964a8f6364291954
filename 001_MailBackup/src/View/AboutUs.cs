using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using MailBackup.Common;

namespace MailBackup.View
{
    /// <summary>
    /// About dialog: product name and version, links to the product, blog, FAQ and support.
    /// </summary>
    internal class AboutUs : Form
    {
        #region members
        private Label lblAboutUs, lblAppName, lblBlog, lblFaqs, lblSupport, lblTicket, lblCopyRights, lblWarning;
        private LinkLabel lnkAppName, lnkBlog, lnkFaqs, lnkSupport, lnkCoreData, lnkPrinovex;
        #endregion

        #region Properties
        internal string LblAboutUsText { set { lblAboutUs.Text = value; Text = value; } }
        internal string LblAppNameText { set { lblAppName.Text = value; } }
        internal string LblBlogText { set { lblBlog.Text = value; } }
        internal string LblFaqsText { set { lblFaqs.Text = value; } }
        internal string LblSupportText { set { lblSupport.Text = value; } }
        internal string LblTicketText { set { lblTicket.Text = value; } }
        internal string LblCopyRightsText { set { lblCopyRights.Text = value; } }
        internal string LblWarningContentText { set { lblWarning.Text = value; } }
        internal string LnklblAppNameText { set { lnkAppName.Text = value; } }
        internal string LnkLblBlogText { set { lnkBlog.Text = value; } }
        internal string LnkLblFaqsText { set { lnkFaqs.Text = value; } }
        internal string LnklblSupportText { set { lnkSupport.Text = value; } }
        internal string LnkLblCoreDataText { set { lnkCoreData.Text = value; } }
        internal string LnkLblPrinovexText { set { lnkPrinovex.Text = value; } }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal AboutUs()
        {
            FlowLayoutPanel lFlow = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true, Padding = new Padding(16) };
            lblAboutUs = NewLabel(lFlow, new Font("Segoe UI", 14F, FontStyle.Bold));
            lblAppName = NewLabel(lFlow, null);
            lnkAppName = NewLink(lFlow);
            lblBlog = NewLabel(lFlow, null);
            lnkBlog = NewLink(lFlow);
            lblFaqs = NewLabel(lFlow, null);
            lnkFaqs = NewLink(lFlow);
            lblSupport = NewLabel(lFlow, null);
            lnkSupport = NewLink(lFlow);
            lblTicket = NewLabel(lFlow, null);
            lnkCoreData = NewLink(lFlow);
            lnkPrinovex = NewLink(lFlow);
            lblCopyRights = NewLabel(lFlow, null);
            lblWarning = NewLabel(lFlow, null);
            Button btnClose = new Button { Text = "OK", DialogResult = DialogResult.OK };
            lFlow.Controls.Add(btnClose);
            Controls.Add(lFlow);
            AcceptButton = CancelButton = btnClose;
            BackColor = Color.White;
            ForeColor = Color.FromArgb(92, 92, 92);
            Font = new Font("Segoe UI", 9.75F);
            ClientSize = new Size(620, 520);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        #region Methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Label NewLabel(FlowLayoutPanel p_Flow, Font p_Font)
        {
            Label lLabel = new Label { AutoSize = true, MaximumSize = new Size(570, 0), Margin = new Padding(3, 8, 3, 0) };
            if (p_Font != null)
                lLabel.Font = p_Font;
            p_Flow.Controls.Add(lLabel);
            return lLabel;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private LinkLabel NewLink(FlowLayoutPanel p_Flow)
        {
            LinkLabel lLink = new LinkLabel { AutoSize = true };
            lLink.LinkClicked += new LinkLabelLinkClickedEventHandler(Link_LinkClicked);
            p_Flow.Controls.Add(lLink);
            return lLink;
        }

        /// <summary>
        /// Opens the link's text: a web address in the browser, a mail address in the mail program.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Link_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                string lTarget = ((LinkLabel)sender).Text.Trim();
                if (lTarget.Contains("@") && !lTarget.Contains("://"))
                    lTarget = "mailto:" + lTarget;
                Process.Start(lTarget);
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("AboutUs", "Link_LinkClicked", ex);
            }
        }
        #endregion
    }
}
