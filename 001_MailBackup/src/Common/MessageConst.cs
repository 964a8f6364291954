using System;
using System.IO;

namespace MailBackup.Common
{
    /// <summary>
    /// The program's shared error log, written to MailBackup.log beside the program.
    /// </summary>
    internal static class MessageConst
    {
        internal static TORTEZA.Logger.ExceptionLogger m_ExceptionLogger = new TORTEZA.Logger.ExceptionLogger(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MailBackup.log"));
    }
}
