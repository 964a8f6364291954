// Stand-in for the maker's message-item library TORTEZA.SysMessagingItems (not served): the ids,
// mailbox, folder, mail and attachment items the reader fills and the program exports. The reader
// saves folders and ids in its BinaryFormatter cache file, hence [Serializable].
using System;
using System.Collections;

namespace TORTEZA.SysMessagingItems
{
    [Serializable]
    public class MailboxID
    {
        public string m_strReaderID;
        public string m_strMailboxID;

        public MailboxID(string p_strReaderID, string p_strMailboxID)
        {
            m_strReaderID = p_strReaderID;
            m_strMailboxID = p_strMailboxID;
        }
    }

    [Serializable]
    public class Mailbox
    {
        public MailboxID m_objMailboxID;
        public string m_strMailboxName;

        public Mailbox(MailboxID p_objMailboxID, string p_strMailboxName)
        {
            m_objMailboxID = p_objMailboxID;
            m_strMailboxName = p_strMailboxName;
        }
    }

    [Serializable]
    public enum FolderType { IPF_Mail }

    [Serializable]
    public class FolderID
    {
        public MailboxID m_objMailboxId;
        public string m_strFolderID;
        public FolderType m_FolderType;

        public FolderID(string p_strReaderID, string p_strMailboxID, string p_strFolderID, FolderType p_FolderType)
        {
            m_objMailboxId = new MailboxID(p_strReaderID, p_strMailboxID);
            m_strFolderID = p_strFolderID;
            m_FolderType = p_FolderType;
        }
    }

    [Serializable]
    public class Folder
    {
        public FolderID m_objFolderID;
        public string m_strMailboxName;
        /// <summary>Folder id of the parent, or the mailbox id for a top-level folder.</summary>
        public string m_parentFolderID;
        /// <summary>Display name (last part of the path).</summary>
        public string m_strFolderName;
        /// <summary>"\\mailbox\path\to\folder\" as the reader builds it.</summary>
        public string m_folderPath;
        public FolderType m_FolderType;
        public int FolderItemCount;

        public Folder(FolderID p_objFolderID, string p_strMailboxName, string p_strParentFolderID, string p_strFolderName)
        {
            m_objFolderID = p_objFolderID;
            m_strMailboxName = p_strMailboxName;
            m_parentFolderID = p_strParentFolderID;
            m_strFolderName = p_strFolderName;
        }
    }

    /// <summary>Id of any item inside a folder.</summary>
    [Serializable]
    public class GenericItemID
    {
        public FolderID m_objFolderID;
    }

    [Serializable]
    public class MailID : GenericItemID
    {
        private const char SEPARATOR = '|';
        public string m_strMailID;

        public MailID(string p_strReaderID, string p_strMailboxID, string p_strFolderID, string p_strMailID)
        {
            m_objFolderID = new FolderID(p_strReaderID, p_strMailboxID, p_strFolderID, FolderType.IPF_Mail);
            m_strMailID = p_strMailID;
        }

        /// <summary>
        /// One string holding reader, mailbox, folder and mail id; GetMailIDObject reads it back.
        /// </summary>
        public string GetUniqueID()
        {
            return string.Join(SEPARATOR.ToString(), m_objFolderID.m_objMailboxId.m_strReaderID, m_objFolderID.m_objMailboxId.m_strMailboxID, m_objFolderID.m_strFolderID, m_strMailID);
        }

        public static MailID GetMailIDObject(string p_strUniqueID)
        {
            string[] l_strParts = p_strUniqueID.Split(new char[] { SEPARATOR }, 4);
            return new MailID(l_strParts[0], l_strParts[1], l_strParts[2], l_strParts[3]);
        }
    }

    [Serializable]
    public class AttachmentID
    {
        /// <summary>The item (a MailID for mails) the attachment belongs to.</summary>
        public GenericItemID m_objItemID;
        /// <summary>File name of the attachment inside its item.</summary>
        public string m_strAttachmentID;
    }

    /// <summary>TypeMail, MAIL and IPM_NOTE all name a mail message: one value.</summary>
    [Serializable]
    public enum IPMClassType { TypeMail = 0, MAIL = TypeMail, IPM_NOTE = TypeMail }

    [Serializable]
    public class Attachment
    {
        /// <summary>File name; an inline (related) part is named "Inline" + its name.</summary>
        public string FileName;
        public byte[] AsArray;
        /// <summary>Content-Id without angle brackets (inline parts).</summary>
        public string ContentID;
    }

    /// <summary>Attachment filter handed through the reader to the header mapping.</summary>
    [Serializable]
    public class AttachFilterOptions
    {
    }

    [Serializable]
    public class GenericMessageItem
    {
        /// <summary>Attachment objects of the item.</summary>
        public ArrayList Attachments;
    }

    [Serializable]
    public class Mail : GenericMessageItem
    {
        public MailID m_objMailID;
        public string m_strEMLFilePath;
        public string m_strFolderPath;
        public IPMClassType m_objIPMClassType;
        public bool UnRead;
        public string MD5;
        public string Subject;
        public string SenderEmailAddress;
        public string To;
        public string CC;
        /// <summary>HTML body.</summary>
        public string Body;
        public DateTime SentOn;
        public DateTime CreationTime;
        /// <summary>Extra recipients; when null the CC text stands for them.</summary>
        public IEnumerable Recipients;

        /// <summary>Same value as m_objMailID (the program reads it under both names).</summary>
        public MailID m_objMail_ID
        {
            get { return m_objMailID; }
            set { m_objMailID = value; }
        }

        /// <summary>Same value as m_strFolderPath (the program reads it under both names).</summary>
        public string FolderPath
        {
            get { return m_strFolderPath; }
            set { m_strFolderPath = value; }
        }
    }

    public static class Strings
    {
        /// <summary>Suffix of a mail id whose mail was read on the server ("_12" = read).</summary>
        public const string FLAG_READ_NAME = "_12";
        public const string FLAG_UNREAD_NAME = "_0";
    }
}

namespace TORTEZA.SysMessagingItems.ReaderFilters { internal static class NamespaceAnchor { } }

namespace TORTEZA.SysMessagingItems.WriterFilters { internal static class NamespaceAnchor { } }
