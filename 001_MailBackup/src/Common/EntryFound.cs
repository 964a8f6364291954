namespace MailBackup.Common
{
    /// <summary>
    /// Count of items of one type saved so far for a user, sent to the progress view.
    /// </summary>
    internal class EntryFound
    {
        internal int m_iCount;
        internal DOWNLOAD_TYPE m_enmDownloadType;
        internal string m_strUserName;

        internal EntryFound(int p_iCount, DOWNLOAD_TYPE p_enmDownloadType, string p_strUserName)
        {
            m_iCount = p_iCount;
            m_enmDownloadType = p_enmDownloadType;
            m_strUserName = p_strUserName;
        }
    }
}
