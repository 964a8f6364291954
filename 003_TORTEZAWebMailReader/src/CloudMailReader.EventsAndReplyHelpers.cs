using System;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using TORTEZA.Reader;
using TORTEZA.Reader.Reader2;
using TORTEZA.Reader.Reader2.ICloudReader;

namespace TORTEZA.WebMailReader
{
    partial class CloudMailReader : ICloudReaderExtended
    {
        #region Event short names

        // The methods raise events through these short names; each one reads the public event of
        // the same meaning, so whoever subscribes there receives what the code raises.
        private MailFound eventMailFound { get { return eGetMail; } }
        private AttachmentFound eventAttachmentFound { get { return eGetAttachment; } }
        private FolderFound eventFolderFound { get { return eGetFolder; } }
        private MailboxFound eventMailboxFound { get { return eGetMailbox; } }
        private MailboxFound MailboxDownloading { get { return eGetMailbox; } }
        private UpdatePercentage scanPercentage { get { return eGetPercentage; } }
        private FolderItemsCompletion eventFolderCompleted { get { return eFolderItemsCompletion; } }
        private NetworkFailure networkFailureNotify { get { return eventNetWorkFailure; } }

        /// <summary>
        /// Asked before a folder is downloaded: which UIDs of that folder path the host already has.
        /// </summary>
        public event TORTEZA.Reader.Reader2.ICloudReader.GetDownloadedUIDListForFolder GetDownloadedUIDListForFolder;

        #endregion

        #region IMAP reply helpers

        /// <summary>Host resolved to tell whether the network is up (appSettings CLOUD_CONNECTIVITY_HOST).</summary>
        private string m_strConnectivityHost = "mail.hotmail.com";

        /// <summary>
        /// True once the reply read so far ends with the completion line tagged like the command
        /// ("C OK ...", "C NO ...", "C BAD ..."); a NO or BAD completion clears result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsTaggedReplyEnd(ReceiveResponseParams p_objParams, StringBuilder p_objReply)
        {
            string l_strTag = (p_objParams.command ?? "").Split(' ')[0];
            int l_iStart = Math.Max(0, p_objReply.Length - 2048);
            string l_strTail = (l_iStart == 0 ? "\r\n" : "") + p_objReply.ToString(l_iStart, p_objReply.Length - l_iStart);
            Match l_objMatch = Regex.Match(l_strTail, "\r\n" + Regex.Escape(l_strTag) + " (OK|NO|BAD)\\b[^\r\n]*\r\n$");
            if (l_strTag.Length == 0 || !l_objMatch.Success)
                return false;
            if (l_objMatch.Groups[1].Value != "OK")
                p_objParams.result = false;
            return true;
        }

        /// <summary>
        /// The first literal of an IMAP reply: the n bytes after "{n}" CR LF (a FETCH reply's message
        /// text), or null when the reply holds none.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ImapLiteral(string p_strReply)
        {
            Match l_objMatch = Regex.Match(p_strReply ?? "", "\\{(\\d+)\\}\r\n");
            if (!l_objMatch.Success)
                return null;
            byte[] l_byteData = Encoding.UTF8.GetBytes(p_strReply.Substring(l_objMatch.Index + l_objMatch.Length));
            return Encoding.UTF8.GetString(l_byteData, 0, Math.Min(int.Parse(l_objMatch.Groups[1].Value), l_byteData.Length));
        }

        /// <summary>
        /// Removes the last p_strMarker from the builder's current text; false when it holds none.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool RemoveLastMarker(StringBuilder p_objText, string p_strMarker)
        {
            int l_iAt = p_objText.ToString().LastIndexOf(p_strMarker, StringComparison.Ordinal);
            if (l_iAt < 0)
                return false;
            p_objText.Remove(l_iAt, p_strMarker.Length);
            return true;
        }

        #endregion
    }
}
