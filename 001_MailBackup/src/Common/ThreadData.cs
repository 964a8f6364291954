namespace MailBackup.Common
{
    /// <summary>
    /// Login passed to Manager.ReadMailbox.
    /// </summary>
    internal class ReadThreadData
    {
        internal string m_strUserName;
        internal string m_strPassWord;
    }

    /// <summary>
    /// Writer settings passed to Manager.WriteMailbox.
    /// </summary>
    internal class WriteThreadData
    {
        internal string m_strUserName;
        internal string m_strDestPath;
        internal ExportType m_enmExportType;
        internal bool isResume;
    }
}
