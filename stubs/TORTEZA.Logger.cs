// Stand-in for the maker's logging library TORTEZA.Logger (not served): ExceptionLogger appends
// timestamped lines to one log file.
using System;
using System.IO;
using System.Runtime.CompilerServices;

namespace TORTEZA.Logger
{
    /// <summary>
    /// Writes error and information lines to the file given at construction. All instances share
    /// one lock, so lines from several threads (and several loggers on one file) never interleave.
    /// </summary>
    public class ExceptionLogger
    {
        private static readonly object m_lockWrite = new object();
        private readonly string m_strLogFilePath;

        public ExceptionLogger(string p_strLogFilePath)
        {
            m_strLogFilePath = p_strLogFilePath;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LogError(string p_strClassName, string p_strMethodName, Exception p_objException)
        {
            WriteLine("ERROR", p_strClassName + " " + p_strMethodName + " " + p_objException);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LogError(string p_strClassName, string p_strMethodName, string p_strMessage)
        {
            WriteLine("ERROR", p_strClassName + " " + p_strMethodName + " " + p_strMessage);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LogError(string p_strClassName, string p_strMethodName, string p_strMessage, Exception p_objException)
        {
            WriteLine("ERROR", p_strClassName + " " + p_strMethodName + " " + p_strMessage + " " + p_objException);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LogInformation(string p_strMessage)
        {
            WriteLine("INFO", p_strMessage);
        }

        /// <summary>
        /// A log that cannot be written (locked file, missing drive) is skipped: logging must not
        /// break the caller's work.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WriteLine(string p_strLevel, string p_strText)
        {
            lock (m_lockWrite)
            {
                try
                {
                    File.AppendAllText(m_strLogFilePath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " [" + p_strLevel + "] " + p_strText + Environment.NewLine);
                }
                catch (Exception) { }
            }
        }
    }
}
