// Stand-in for the Chilkat mail component (Chilkat.Email; not served), handing on to MimeKit: load,
// parse and save .eml files, and compose one from an HTML body, recipients, related (inline)
// files and data attachments.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using MimeKit;

namespace Chilkat
{
    public class Email : IDisposable
    {
        private MimeMessage m_objMessage = new MimeMessage();
        /// <summary>Parts added since the last load; they become the body on SaveEml.</summary>
        private BodyBuilder m_objBuilder;

        private BodyBuilder Builder
        {
            get { return m_objBuilder ?? (m_objBuilder = new BodyBuilder()); }
        }

        public string Subject
        {
            get { return m_objMessage.Subject; }
            set { m_objMessage.Subject = value; }
        }

        public string From
        {
            get { return m_objMessage.From.ToString(); }
            set { m_objMessage.From.Clear(); AddAddresses(m_objMessage.From, value, value); }
        }

        public string Sender
        {
            get { return m_objMessage.Sender == null ? null : m_objMessage.Sender.ToString(); }
            set
            {
                MailboxAddress l_objSender;
                m_objMessage.Sender = !string.IsNullOrEmpty(value) && MailboxAddress.TryParse(value, out l_objSender) ? l_objSender : null;
            }
        }

        /// <summary>The Date header (local time); DateTime.MinValue leaves it unset.</summary>
        public DateTime EmailDate
        {
            // Returns the Date header in local time, the same value as LocalDate, whereas
            // Chilkat's EmailDate gives the Date header in UTC.
            get { return m_objMessage.Date.UtcDateTime.ToLocalTime(); }
            set { if (value != DateTime.MinValue) m_objMessage.Date = value; }
        }

        public DateTime LocalDate
        {
            get { return EmailDate; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool LoadEml(string p_strPath)
        {
            try
            {
                m_objMessage = MimeMessage.Load(p_strPath);
                m_objBuilder = null;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetFromMimeText(string p_strMimeText)
        {
            try
            {
                m_objMessage = MimeMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(p_strMimeText ?? string.Empty)));
                m_objBuilder = null;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SaveEml(string p_strPath)
        {
            try
            {
                if (m_objBuilder != null)
                    m_objMessage.Body = m_objBuilder.ToMessageBody();
                m_objMessage.WriteTo(p_strPath);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddHtmlAlternativeBody(string p_strHtml)
        {
            Builder.HtmlBody = p_strHtml;
            return true;
        }

        /// <summary>
        /// Adds the file as a related part whose Content-Id is p_strNameInHtml (without "cid:").
        /// The file is read now, so the caller may delete it afterwards.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddRelatedFile2(string p_strPath, string p_strNameInHtml)
        {
            try
            {
                AddRelatedData(Path.GetFileName(p_strPath), File.ReadAllBytes(p_strPath), p_strNameInHtml);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Adds the data as a related part whose Content-Id is p_strContentId (without "cid:").</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AddRelatedData(string p_strFileName, byte[] p_byteData, string p_strContentId)
        {
            Builder.LinkedResources.Add(p_strFileName, p_byteData).ContentId = p_strContentId.StartsWith("cid:") ? p_strContentId.Substring(4) : p_strContentId;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddDataAttachment(string p_strFileName, byte[] p_byteData)
        {
            Builder.Attachments.Add(p_strFileName, p_byteData);
            return true;
        }

        /// <summary>p_strAddress may hold one address or a comma-separated list.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddTo(string p_strName, string p_strAddress)
        {
            return AddAddresses(m_objMessage.To, p_strName, p_strAddress);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddCC(string p_strName, string p_strAddress)
        {
            return AddAddresses(m_objMessage.Cc, p_strName, p_strAddress);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool AddAddresses(InternetAddressList p_objList, string p_strName, string p_strAddress)
        {
            InternetAddressList l_objParsed;
            if (string.IsNullOrEmpty(p_strAddress) || !InternetAddressList.TryParse(p_strAddress, out l_objParsed))
                return false;
            if (l_objParsed.Count == 1 && l_objParsed[0] is MailboxAddress l_objMailbox && string.IsNullOrEmpty(l_objMailbox.Name) && p_strName != p_strAddress)
                l_objMailbox.Name = p_strName;
            p_objList.AddRange(l_objParsed);
            return true;
        }

        public void Dispose()
        {
            m_objMessage.Dispose();
            m_objBuilder = null;
        }
    }
}
