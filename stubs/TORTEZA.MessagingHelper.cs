// Stand-in for the maker's mail helper TORTEZA.MessagingHelper (not served), working through
// MimeKit: maps a saved .eml into a Mail item (headers, HTML body, attachments), computes a mail's
// MD5, picks one attachment out of an .eml, and writes a Mail item back out as a real .eml.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using MimeKit;
using TORTEZA.SysMessagingItems;

namespace TORTEZA.MessagingHelper
{
    public delegate void AttachmentFound1(object p_objAttachment);

    public class MailManipulator
    {
        /// <summary>Marks an inline (related) part in Attachment.FileName.</summary>
        private const string INLINE_PREFIX = "Inline";

        /// <summary>Raised for each attachment met while mapping a mail.</summary>
        public event AttachmentFound1 eGetAttachment;

        /// <summary>The mail MailHeaderPropertiesMapping fills (set by the caller beforehand).</summary>
        public Mail m_objMail;

        /// <summary>
        /// Reads the .eml and fills m_objMail's headers, HTML body (a text-only mail gets its text
        /// as preformatted HTML) and attachments; keeps what the caller set (id, read state).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void MailHeaderPropertiesMapping(string p_strEmlFilePath, string p_strFolderPath, string p_strDestinationPath, AttachFilterOptions p_objAttachFilter)
        {
            MimeMessage l_objMessage = MimeMessage.Load(p_strEmlFilePath);
            m_objMail.m_strFolderPath = p_strFolderPath;
            m_objMail.Subject = l_objMessage.Subject ?? string.Empty;
            MailboxAddress l_objSender = l_objMessage.From.Mailboxes.FirstOrDefault();
            m_objMail.SenderEmailAddress = l_objSender == null ? string.Empty : l_objSender.Address;
            m_objMail.To = l_objMessage.To.ToString();
            m_objMail.CC = l_objMessage.Cc.ToString();
            if (l_objMessage.HtmlBody != null)
                m_objMail.Body = l_objMessage.HtmlBody;
            else
                m_objMail.Body = "<pre>" + WebUtility.HtmlEncode(l_objMessage.TextBody ?? string.Empty) + "</pre>";
            m_objMail.SentOn = l_objMessage.Date.UtcDateTime.ToLocalTime();
            m_objMail.CreationTime = m_objMail.SentOn;
            m_objMail.Attachments = ReadAttachments(l_objMessage);
            if (eGetAttachment != null)
                foreach (Attachment l_objAttachment in m_objMail.Attachments)
                    eGetAttachment(l_objAttachment);
        }

        /// <summary>MD5 (upper-case hex) over the mapped subject, addresses, date and body.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMD5Value(Mail p_objMail)
        {
            string l_strText = string.Join("\n", p_objMail.Subject, p_objMail.SenderEmailAddress, p_objMail.To, p_objMail.CC, p_objMail.SentOn.Ticks.ToString(), p_objMail.Body);
            using (MD5 l_objMD5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] l_byteHash = l_objMD5.ComputeHash(Encoding.UTF8.GetBytes(l_strText));
                return string.Concat(l_byteHash.Select(b => b.ToString("X2")));
            }
        }

        /// <summary>
        /// The attachment of the .eml whose file name is p_objAttachmentID.m_strAttachmentID, or
        /// null when there is none.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Attachment GetAttachment(string p_strEmlFilePath, AttachmentID p_objAttachmentID, string p_strFolderPath, string p_strDestinationPath)
        {
            foreach (Attachment l_objAttachment in ReadAttachments(MimeMessage.Load(p_strEmlFilePath)))
                if (l_objAttachment.FileName == p_objAttachmentID.m_strAttachmentID)
                    return l_objAttachment;
            return null;
        }

        /// <summary>
        /// Writes the mail (sender, recipients, subject, date, HTML body, attachments, inline parts
        /// by Content-Id) to p_strEmlFilePath as an .eml through Chilkat.Email; false on failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool convertEmailItemToEml(ref Mail p_objMail, string p_strEmlFilePath, string p_strTempFolderPath)
        {
            try
            {
                using (Chilkat.Email l_objEmail = new Chilkat.Email())
                {
                    l_objEmail.From = p_objMail.SenderEmailAddress;
                    l_objEmail.AddTo(p_objMail.To, p_objMail.To);
                    l_objEmail.AddCC(p_objMail.CC, p_objMail.CC);
                    l_objEmail.Subject = p_objMail.Subject ?? string.Empty;
                    l_objEmail.EmailDate = p_objMail.SentOn;
                    l_objEmail.AddHtmlAlternativeBody(p_objMail.Body ?? string.Empty);
                    if (p_objMail.Attachments != null)
                    {
                        foreach (Attachment l_objAttachment in p_objMail.Attachments)
                        {
                            if (l_objAttachment.FileName.StartsWith(INLINE_PREFIX) && !string.IsNullOrEmpty(l_objAttachment.ContentID))
                                l_objEmail.AddRelatedData(l_objAttachment.FileName.Substring(INLINE_PREFIX.Length), l_objAttachment.AsArray, l_objAttachment.ContentID);
                            else
                                l_objEmail.AddDataAttachment(l_objAttachment.FileName, l_objAttachment.AsArray);
                        }
                    }
                    string l_strDirectory = Path.GetDirectoryName(p_strEmlFilePath);
                    if (!string.IsNullOrEmpty(l_strDirectory))
                        Directory.CreateDirectory(l_strDirectory);
                    return l_objEmail.SaveEml(p_strEmlFilePath);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Attachments and inline parts of a message; body text parts are not attachments. An
        /// inline part (no attachment disposition, with a Content-Id) is named "Inline" + its name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ArrayList ReadAttachments(MimeMessage p_objMessage)
        {
            ArrayList l_objList = new ArrayList();
            foreach (MimeEntity l_objEntity in p_objMessage.BodyParts)
            {
                Attachment l_objAttachment = new Attachment();
                MemoryStream l_objData = new MemoryStream();
                if (l_objEntity is MessagePart l_objMessagePart)
                {
                    l_objMessagePart.Message.WriteTo(l_objData);
                    l_objAttachment.FileName = (l_objMessagePart.ContentDisposition != null ? l_objMessagePart.ContentDisposition.FileName : null) ?? ((l_objMessagePart.Message.Subject ?? "message") + ".eml");
                }
                else if (l_objEntity is MimePart l_objPart)
                {
                    if (l_objPart is TextPart && !l_objPart.IsAttachment)
                        continue;
                    l_objPart.Content.DecodeTo(l_objData);
                    l_objAttachment.FileName = l_objPart.FileName ?? l_objPart.ContentId ?? ("attachment" + l_objList.Count);
                    if (!l_objPart.IsAttachment && !string.IsNullOrEmpty(l_objPart.ContentId))
                        l_objAttachment.FileName = INLINE_PREFIX + l_objAttachment.FileName;
                }
                else
                    continue;
                l_objAttachment.ContentID = l_objEntity.ContentId;
                l_objAttachment.AsArray = l_objData.ToArray();
                l_objList.Add(l_objAttachment);
            }
            return l_objList;
        }
    }
}
