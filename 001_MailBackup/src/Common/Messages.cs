using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace MailBackup.Common
{
    /// <summary>
    /// Message boxes of the program: a title, a text, the buttons (Choice) and an icon (IconType).
    /// </summary>
    internal static class Messages
    {
        internal enum Choice { OK, YESNO }

        internal enum IconType { WARNING, ERROR, QUESTION, INFORMATION }

        #region Methods
        /// <summary>
        /// Shows p_strMessage and returns the button the user pressed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DialogResult ShowAlert(string p_strTitle, string p_strMessage, Choice p_Choice, IconType p_IconType)
        {
            try
            {
                MessageBoxIcon lIcon = p_IconType == IconType.ERROR ? MessageBoxIcon.Error
                    : p_IconType == IconType.QUESTION ? MessageBoxIcon.Question
                    : p_IconType == IconType.INFORMATION ? MessageBoxIcon.Information : MessageBoxIcon.Warning;
                return MessageBox.Show(p_strMessage, p_strTitle,
                    p_Choice == Choice.YESNO ? MessageBoxButtons.YesNo : MessageBoxButtons.OK, lIcon);
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError("Messages", "ShowAlert", ex);
            }
            return DialogResult.None;
        }

        /// <summary>
        /// Same as above, with a link (p_strLinkText: p_strUrl) written under the message.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DialogResult ShowAlert(string p_strTitle, string p_strMessage, string p_strUrl, string p_strLinkText, Choice p_Choice, IconType p_IconType)
        {
            return ShowAlert(p_strTitle, p_strMessage + Environment.NewLine + Environment.NewLine + p_strLinkText + ": " + p_strUrl, p_Choice, p_IconType);
        }
        #endregion
    }
}
