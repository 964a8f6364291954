/*
 * Saves the reader's download state to a file, marks which folders a later resume should still
 * process, stops work in progress, and declares the reader's events and some interface properties
 * backed by its fields. Serialize writes each value as a separate object in a fixed order: the
 * GUID, folder list, mailbox, destination path, last percentage, throttle value, download
 * parameters, host, port, user name, password, throttling flag and invalid-mail list. Anything
 * that reads the file back must take them in that same order and with the same types.
 * KeepFoldersForResume changes the same folder list that Serialize writes, so calling it first
 * limits what the saved state leaves to resume. StopProcess shares a stop flag, a thread counter
 * and a reset event with the code that runs the workers.
 */
#define TRACE

using System;
using System.IO;
using TORTEZA.Reader.Reader2.ICloudReader;
using MailExaminerCommon;
using TORTEZA.MailExaminerCommon;
using TORTEZA.Reader;
using TORTEZA.Reader.Reader2;
using TORTEZA.SysMessagingItems;
using Logger;

namespace TORTEZA.WebMailReader
{
    partial class CloudMailReader : TORTEZA.Reader.Reader2.ICloudReader.ICloudReaderExtended ,IReader
    {
        public bool Serialize(string p_strSerialiseFilePath)
        {
            string m_szCLASSNAME = "CloudMailReader.cs 1.0.0.1:";
            Stream serialFileStream = null;
            try
            {
                #region Serilaze the Loader information into a file

                // The "***" markers logged between steps show in the log how far serialization got
                // before an exception stopped it.
                m_objLogFile.LogError(CLASS_NAME, m_szCLASSNAME, "***");
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter binaryFormatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                // An empty or null path returns false before any file is opened, so the finally
                // block has no stream to close.
                if (string.IsNullOrEmpty(p_strSerialiseFilePath))
                {
                    m_objLogFile.LogError(CLASS_NAME, m_szCLASSNAME, "File path is Invalid");
                    return false;
                }
                m_objLogFile.LogError(CLASS_NAME, m_szCLASSNAME, "File Path is :-" + p_strSerialiseFilePath);
                // FileMode.Create replaces any existing file, so an earlier saved state at this
                // path is lost even if a later step fails.
                serialFileStream = File.Open(p_strSerialiseFilePath, FileMode.Create);
                binaryFormatter.Serialize(serialFileStream, m_ReaderGuid);
                m_objLogFile.LogError(CLASS_NAME, m_szCLASSNAME, "***");
                // A null field is only logged and is still written, so the slot for each value
                // stays in the file and later values keep their positions.
                if (m_folderList == null) m_objLogFile.LogError(CLASS_NAME, m_szCLASSNAME, "m_folderList value is Null");
                binaryFormatter.Serialize(serialFileStream, m_folderList);
                m_objLogFile.LogError(CLASS_NAME, m_szCLASSNAME, "***");
                if (m_objMailbox == null) m_objLogFile.LogError(CLASS_NAME, m_szCLASSNAME, "m_objMailbox value is Null");
                binaryFormatter.Serialize(serialFileStream, m_objMailbox);
                m_objLogFile.LogError(CLASS_NAME, m_szCLASSNAME, "***");
                if (m_DestinationPath == null) m_objLogFile.LogError(CLASS_NAME, m_szCLASSNAME, "m_DestinationPath value is Null");
                binaryFormatter.Serialize(serialFileStream, m_DestinationPath);
                m_objLogFile.LogError(CLASS_NAME, m_szCLASSNAME, "***");
                binaryFormatter.Serialize(serialFileStream, m_LastPercentage);
                m_objLogFile.LogError(CLASS_NAME, m_szCLASSNAME, "***");
                binaryFormatter.Serialize(serialFileStream, m_ThrottleValue);
                m_objLogFile.LogError(CLASS_NAME, m_szCLASSNAME, "***");
                if (m_downLoadParams == null) m_objLogFile.LogError(CLASS_NAME, m_szCLASSNAME, "m_downLoadParams value is Null");
                binaryFormatter.Serialize(serialFileStream, m_downLoadParams);
                m_objLogFile.LogError(CLASS_NAME, m_szCLASSNAME, "***");
                if (m_hostName == null) m_objLogFile.LogError(CLASS_NAME, m_szCLASSNAME, "m_hostName value is Null");
                binaryFormatter.Serialize(serialFileStream, m_hostName);
                m_objLogFile.LogError(CLASS_NAME, m_szCLASSNAME, "***");
                // PortNumber is written through the property rather than a field, so it saves
                // whatever that property returns at this point.
                binaryFormatter.Serialize(serialFileStream, PortNumber);
                m_objLogFile.LogError(CLASS_NAME, m_szCLASSNAME, "***");
                if (m_sUserName == null) m_objLogFile.LogError(CLASS_NAME, m_szCLASSNAME, "m_sUserName value is Null");
                binaryFormatter.Serialize(serialFileStream, m_sUserName);
                m_objLogFile.LogError(CLASS_NAME, m_szCLASSNAME, "***");
                if (m_sPassword == null) m_objLogFile.LogError(CLASS_NAME, m_szCLASSNAME, "m_sPassword value is Null");
                binaryFormatter.Serialize(serialFileStream, m_sPassword);
                m_objLogFile.LogError(CLASS_NAME, m_szCLASSNAME, "***");
                binaryFormatter.Serialize(serialFileStream, m_bIsApplyThrottling);
                m_objLogFile.LogError(CLASS_NAME, m_szCLASSNAME, "***");
                if (m_InvalidMailList == null) m_objLogFile.LogError(CLASS_NAME, m_szCLASSNAME, "m_InvalidMailList value is Null");
                binaryFormatter.Serialize(serialFileStream, m_InvalidMailList);
                m_objLogFile.LogError(CLASS_NAME, m_szCLASSNAME, "***");

                #endregion
                return true;
            }
            catch (System.Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, m_szCLASSNAME, ex);
                return false;
            }
            finally
            {
                // The stream is closed on success, on failure and after an exception, but a failed
                // run may leave a partly written file on disk.
                if (serialFileStream != null)
                    serialFileStream.Close();
                m_objLogFile.LogError(CLASS_NAME, m_szCLASSNAME, "***");
            }
        }

        /// <summary>
        /// Leaves to a later Resume only the folders of the run (p_FolderIds): the others are
        /// marked done.
        /// </summary>
        internal void KeepFoldersForResume(System.Collections.Generic.ICollection<string> p_FolderIds)
        {
            // Example: with folders A, B and C and p_FolderIds holding only B, A and C get
            // LastDownloadedUID "null" and B keeps its value.
            if (m_folderList != null)
                foreach (string key in m_folderList.Keys)
                    if (!p_FolderIds.Contains(key))
                        m_folderList[key].LastDownloadedUID = "null";
        }

        public bool StopProcess()
        {
            try
            {
                // Only the first call sets the flag and waits; later calls skip the wait and
                // return true at once.
                if (m_bStopProcess == false)
                {
                    m_bStopProcess = true;
                    // The counter is checked again after each wake-up, so if the event is set
                    // while workers remain, the loop waits again until the count reaches zero.
                    while (m_intThreadCounter > 0)
                        m_ManualResetEvent.WaitOne();
                }
            }
            catch (Exception)
            {
            }
            // Because any exception is swallowed, the result is true once the flag was set, even
            // if the wait was cut short.
            return m_bStopProcess;
        }

        public event FolderItemsCompletion eFolderItemsCompletion;
        public event AttachmentFound eGetAttachment;
        public event FolderFound eGetFolder;
        public event MailFound eGetMail;
        public event MailboxFound eGetMailbox;
        public event UpdatePercentage eGetPercentage;
        public Guid m_ReaderGuid
        {
            get { return m_GUID; }
            set { m_GUID = value; }
        }
        public string m_strDestFolderPath
        {
            get { return m_DestinationPath; }
            set { m_DestinationPath = value; }
        }
        /// <summary>
        /// This property reads and writes m_sUserName, the same field Serialize saves as the user
        /// name, so setting either one changes the other.
        /// </summary>
        public string m_strSrcFilePath
        {
            get { return m_sUserName; }
            set { m_sUserName = value; }
        }

        public event DocumentFound eventDocumentFound;
        public event ContactEntry eveContactEntry;
        public event CalendarEntry eveCalendarEntry;
        public event Documentdownload eveDocumentdownload;
        public event DocumentFailure eventDocumentFailure;
        public event NetworkFailure eventNetWorkFailure;

        public event MailboxCompletion eventMailboxCompletion;

        public event ItemDownloadError eventItemDownloadError;
    }
}
