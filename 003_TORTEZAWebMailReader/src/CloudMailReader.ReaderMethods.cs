/*
 * Restores a mail reader's cached state from a binary file, replays the stored folders and mailbox
 * through events, returns mails and attachments by ID, reads settings from the application
 * configuration and turns download parameters into throttle values. Scan is the entry for a
 * download: it loads the configuration, stores the parameters, computes throttling and then hands
 * the parameters to StartDownloadingMails. The shared m_folderList maps a folder ID string to an
 * entry that holds the folder and a MailList keyed by each mail's unique ID, and both the event
 * replay and the attachment lookup read it. The batch methods check m_bStopProcess before each
 * item, and when m_bPauseProcess is set they pulse m_StoppingEvent with Set followed by Reset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using TORTEZA.Logger;
using TORTEZA.MailExaminerCommon;
using TORTEZA.MessagingHelper;
using System.Timers;
using System.Net.NetworkInformation;
using TORTEZA.Reader.Reader2;
using TORTEZA.Reader.Reader2.ICloudReader;
using TORTEZA.SysMessagingItems;
using TORTEZA.Reader;
namespace TORTEZA.WebMailReader {
    internal partial class CloudMailReader : ICloudReaderExtended {
        /// <summary>
        /// Each of these event accessors adds or removes handlers directly on its backing delegate
        /// field, so raising the event elsewhere means invoking that field.
        /// </summary>
        public event DistributionListFound eventDistListFound {
            add { m_DistributionListFound += value; }
            remove { m_DistributionListFound -= value; }
        }

        public event JournalFound eventJournalFound {
            add { m_JournalFound += value; }
            remove { m_JournalFound -= value; }
        }

        public event NoteFound eventNoteFound {
            add { m_NoteFound += value; }
            remove { m_NoteFound -= value; }
        }

        public event TaskFound eventTaskFound {
            add { m_TaskFound += value; }
            remove { m_TaskFound -= value; }
        }

        #region ICloudReader Interfaces Implementation Region
        /// <summary>
        /// Runs after this object is deserialized and forwards to the folder dictionary's own
        /// callback, which a Dictionary needs before its deserialized entries can be used.
        /// </summary>
        [OnDeserialized]
        public void OnDeserialization(Object sender) {
            m_folderList.OnDeserialization(sender);
        }

        /// <summary>
        /// Reads thirteen objects from one stream in a fixed order: Guid, folder dictionary,
        /// Mailbox, destination path, last percentage, throttle value, download parameters, host
        /// name, port, user name, password, throttling flag and invalid-mail dictionary. The file
        /// must have been written in exactly this order, because a mismatch makes a cast throw and
        /// the method returns false. Fields already assigned before a failure keep their new
        /// values.
        /// </summary>
        public bool DeSerialize(string p_strDeSerialiseFilePath) {
            string strFunctionName = "DeSerialize";
            Stream s = null;
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bin = null;
            string strDestinationPath = null;
            try {
                m_objLogFile.LogError(CLASS_NAME, strFunctionName, "Getting the Reader Guid From Cache File");
                bin = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                // A missing file returns false before any field is changed. The finally block
                // still runs and writes its completion log entry.
                if (File.Exists(p_strDeSerialiseFilePath) == false)
                    return false;
                m_objLogFile.LogError(CLASS_NAME, strFunctionName, "Reading Cache File..." + p_strDeSerialiseFilePath);
                // The folder list, mailbox and user name are cleared before the file is opened. A
                // read that fails partway through therefore leaves these empty rather than holding
                // values from an earlier session.
                m_folderList = null;
                m_folderList = new Dictionary<string, FolderContainEntry>();
                m_objMailbox = null;
                m_sUserName = null;
                s = File.Open(p_strDeSerialiseFilePath, FileMode.Open);
                // Each Deserialize call takes the next object graph from the stream's current
                // position, so this sequence and the writer's sequence must stay in step.
                m_ReaderGuid = (Guid)bin.Deserialize(s);
                m_objLogFile.LogError(CLASS_NAME, strFunctionName, "Fetchigng Flow of folder ...");
                m_folderList = (Dictionary<string, FolderContainEntry>)bin.Deserialize(s);
                m_objLogFile.LogError(CLASS_NAME, strFunctionName, "Fetchigng Flow of m_objMailbox ...");
                m_objMailbox = (Mailbox)bin.Deserialize(s);
                m_objLogFile.LogError(CLASS_NAME, strFunctionName, "Fetchigng Flow of m_DestinationPath ...");
                strDestinationPath = (string)bin.Deserialize(s);
                m_objLogFile.LogError(CLASS_NAME, strFunctionName, "Fetchigng Flow of m_LastPercentage ...");
                m_LastPercentage = (int)bin.Deserialize(s);
                m_objLogFile.LogError(CLASS_NAME, strFunctionName, "Fetchigng Flow of m_ThrottleValue ...");
                m_ThrottleValue = (int)bin.Deserialize(s);
                m_objLogFile.LogError(CLASS_NAME, strFunctionName, "Fetchigng Flow of m_downLoadParams ...");
                m_downLoadParams = (DownloadParams)bin.Deserialize(s);
                m_objLogFile.LogError(CLASS_NAME, strFunctionName, "Fetchigng Flow of m_hostName ...");
                m_hostName = (string)bin.Deserialize(s);
                m_objLogFile.LogError(CLASS_NAME, strFunctionName, "Fetchigng Flow of PortNumber ...");
                PortNumber = (int)bin.Deserialize(s);
                m_objLogFile.LogError(CLASS_NAME, strFunctionName, "Fetchigng Flow of m_sUserName ...");
                m_sUserName = (string)bin.Deserialize(s);
                m_objLogFile.LogError(CLASS_NAME, strFunctionName, "Fetchigng Flow of m_sPassword ...");
                m_sPassword = (string)bin.Deserialize(s);
                m_objLogFile.LogError(CLASS_NAME, strFunctionName, "Fetchigng Flow of m_bIsApplyThrottling ...");
                m_bIsApplyThrottling = (bool)bin.Deserialize(s);
                m_objLogFile.LogError(CLASS_NAME, strFunctionName, "Fetchigng Flow of m_InvalidMailList ...");
                m_InvalidMailList = (Dictionary<string, ImproperMailInfo>)bin.Deserialize(s);
                m_objLogFile.LogError(CLASS_NAME, strFunctionName, "Getting Hardcoded Created Files Path if it was created in Memory");
                // The cached destination path is used only when no destination path is already
                // set, so a path configured for this run takes precedence.
                if (string.IsNullOrEmpty(m_DestinationPath))
                    m_DestinationPath = strDestinationPath;
                return true;
            }
            catch (Exception e) {
                m_objLogFile.LogError(CLASS_NAME, strFunctionName, e);
                return false;
            }
            finally {
                // Closes the stream on success and on any exception. The stream is null when the
                // file was missing or File.Open threw.
                if (s != null)
                    s.Close();
                m_objLogFile.LogError(CLASS_NAME, "DeSerialize, Reading Completed.", "INFO");
            }
        }
        #region GetAllFolders

        /// <summary>
        /// Raises the folder found event for every folder held in the folder list.
        /// </summary>
        /// <returns>Number of folders in the folder list</returns>
        public uint GetAllFolders(MailboxID p_objMailBoxId) {
            // Every key is counted, but the event is raised only for non-null entries and only
            // when there is a subscriber. With three keys of which one maps to null, the method
            // returns 3 and raises 2 events.
            uint folderCount = 0;
            if (m_folderList == null || m_folderList.Count == 0)
                return 0;
            foreach (string key in m_folderList.Keys) {
                folderCount++;
                if (m_folderList[key] != null && eventFolderFound != null)
                    eventFolderFound(m_folderList[key].foder);
            }
            return folderCount;
        }

        #endregion
        #region GetAllMailBoxes
        /// <summary>
        /// In Web Mail case there is only one mailbox for each email id
        /// So raise the mailbox found event for only one time
        /// </summary>
        /// <returns>Number of mailboxes</returns>
        public uint GetAllMailBoxes() {
            // The count is always 1, even when nobody is subscribed or m_objMailbox is still null.
            uint nCount = 0;
            nCount++;
            if (eventMailboxFound != null)
                eventMailboxFound(m_objMailbox);
            return nCount;
        }
        #endregion
        #region EmailAttachment Download
        public Attachment GetAttachment(AttachmentID p_objAttachmentID) {
            Attachment objAttach = null;
            string emlFileName = null;
            MailManipulator objMail = null;
            try {
                #region Handling Pause
                // While paused, the method pulses the stopping event to release any waiting thread
                // and returns null without looking anything up.
                if (m_bPauseProcess) {
                    m_StoppingEvent.Set();
                    m_StoppingEvent.Reset();
                    return null;
                }
                #endregion
                if (p_objAttachmentID == null)
                    return null;
                #region Checking For Folder
                // The folder is found by its ID string. An unknown folder gives null rather than
                // an exception.
                if (m_folderList.ContainsKey(p_objAttachmentID.m_objItemID.m_objFolderID.m_strFolderID) == false)
                    return null;
                #endregion
                // The item ID is cast to MailID to get the unique key. If the item is of another
                // type, the cast throws, the exception is logged below and the method returns
                // null.
                if (m_folderList[p_objAttachmentID.m_objItemID.m_objFolderID.m_strFolderID].MailList.ContainsKey(((MailID)p_objAttachmentID.m_objItemID).GetUniqueID()) == true) {
                    emlFileName = m_folderList[p_objAttachmentID.m_objItemID.m_objFolderID.m_strFolderID].MailList[((MailID)p_objAttachmentID.m_objItemID).GetUniqueID()].EmlFileName;
                    objMail = new MailManipulator();
                    // The attachment is taken from the mail's stored EML file, using the folder's
                    // path and the current destination path.
                    objAttach = objMail.GetAttachment(emlFileName, p_objAttachmentID, m_folderList[p_objAttachmentID.m_objItemID.m_objFolderID.m_strFolderID].foder.m_folderPath, m_DestinationPath);
                }
            }
            catch (Exception e) {
                m_objLogFile.LogError(CLASS_NAME, "GetAttachment", e);
            }
            emlFileName = null;
            objMail = null;
            return objAttach;
        }

        /// <summary>
        /// Returns how many attachments were both found and handed to a subscriber. With no
        /// subscriber it returns 0 even when the attachments exist.
        /// </summary>
        public uint GetAttachmentsFromAttachmentIds(AttachmentID[] p_objAttachmentIds) {
            uint nCount = 0;
            Attachment objAttach = null;
            foreach (AttachmentID objentry in p_objAttachmentIds) {
                #region Handling Stop request
                // Stop is checked before each ID, so attachments already raised stay counted when
                // the loop ends early.
                if (m_bStopProcess) {
                    break;
                }
                #endregion
                objAttach = GetAttachment(objentry);
                if (this.eventAttachmentFound != null && objAttach != null) {
                    eventAttachmentFound(objAttach);
                    nCount++;
                }
            }
            #region Handling Pause Request
            // GetAttachment already returns null for every ID once pausing is set, so the rest of
            // the batch yields nothing. The pulse here releases waiters once the loop finishes.
            if (m_bPauseProcess) {
                m_StoppingEvent.Set();
                m_StoppingEvent.Reset();
            }
            #endregion

            return nCount;
        }
        public uint GetFolderItems(FolderID p_objFolderIds) {
            return processFolderItems(null, p_objFolderIds);
        }
        #endregion

        #region GetMail
        public Mail GetMail(MailID p_objMailId) {
            return ProcessStoredMail(null, p_objMailId);
        }

        /// <summary>
        /// Extracting Email Content from Email messages with specific request from pipe. 
        /// </summary>
        /// <param name="p_objMailId">Mail Id structure will be passed from pipe listning service.</param>
        /// <returns>Number of mails raised</returns>
        public uint GetMailList(MailID[] p_objMailId) {
            // Mails are fetched one at a time through ProcessStoredMail, and each one found is
            // raised to the subscriber.
            uint nCount = 0;
            Mail objMail = null;
            foreach (MailID objentry in p_objMailId) {
                #region Handling Stop request
                if (m_bStopProcess) {
                    break;
                }
                #endregion
                objMail = ProcessStoredMail(null, objentry);

                // Stop is checked again after the fetch, so a mail fetched just as stop was
                // requested is dropped and not counted.
                if (this.eventMailFound != null
                    && objMail != null
                    && m_bStopProcess == false) {
                    nCount++;
                    eventMailFound(objMail);
                }
            }
            #region Handling Pause Request
            if (m_bPauseProcess) {
                m_StoppingEvent.Set();
                m_StoppingEvent.Reset();
            }
            #endregion
            return nCount;
        }
        #endregion

        public Guid GetReaderGuid() {
            return this.m_ReaderGuid;
        }

        /// <summary>
        /// Clears the stop flag, marks the connection as available and pulses the stopping event to
        /// wake waiting threads. It does not touch the pause flag.
        /// </summary>
        public void Reset() {
            #region Handling Reset
            try {
                m_bStopProcess = false;
                m_bInternetConnection = true;
                if (m_StoppingEvent != null) {
                    m_StoppingEvent.Set();
                    m_StoppingEvent.Reset();
                }
            }
            catch (Exception e) {
                m_objLogFile.LogError(CLASS_NAME, "PauseProcess", e);
            }
            #endregion
        }

        /// <summary>
        /// Each setting has its own try block, so a value that cannot be parsed logs an error and
        /// leaves only that field unchanged. A missing key also keeps the current value.
        /// </summary>
        public void ReadConfigValue() {
            try {
                try {
                    if (System.Configuration.ConfigurationManager.AppSettings["CLOUD_DEFAULT_KBPS"] != null)
                        DEFAULT_KBPS = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["CLOUD_DEFAULT_KBPS"]);
                }
                catch (Exception ex) {
                    m_objLogFile.LogError(CLASS_NAME, "ReadConfigValue", ex);
                }
                try {
                    if (System.Configuration.ConfigurationManager.AppSettings["CLOUD_RECEIVE_TIMEOUT"] != null)
                        RECEIVE_TIMEOUT = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["CLOUD_RECEIVE_TIMEOUT"]);
                }
                catch (Exception ex) {
                    m_objLogFile.LogError(CLASS_NAME, "ReadConfigValue", ex);
                }
                try {
                    if (System.Configuration.ConfigurationManager.AppSettings["isUseOneDayBefore_FromDate"] != null) {
                        // Any value other than "true" (in any letter case) sets the flag to false.
                        if (System.Configuration.ConfigurationManager.AppSettings["isUseOneDayBefore_FromDate"].ToLower().Equals("true"))
                            isUseOneDayBefore_FromDate = true;
                        else
                            isUseOneDayBefore_FromDate = false;
                    }
                }
                catch (Exception ex) {
                    m_objLogFile.LogError(CLASS_NAME, "ReadConfigValue", ex);
                }
                try {
                    if (System.Configuration.ConfigurationManager.AppSettings["isUse_Max_Value"] != null) {
                        if (System.Configuration.ConfigurationManager.AppSettings["isUse_Max_Value"].ToLower().Equals("true"))
                            isUse_Max_Value = true;
                        else
                            isUse_Max_Value = false;
                    }
                }
                catch (Exception ex) {
                    m_objLogFile.LogError(CLASS_NAME, "ReadConfigValue", ex);
                }
                // This setting has no inner try block, so an exception here is caught by the outer
                // block, after the earlier settings have already been applied.
                if (System.Configuration.ConfigurationManager.AppSettings["CLOUD_CONNECTIVITY_HOST"] != null)
                    m_strConnectivityHost = System.Configuration.ConfigurationManager.AppSettings["CLOUD_CONNECTIVITY_HOST"];
            }
            catch (Exception ex) {
                m_objLogFile.LogError(CLASS_NAME, "ReadConfigValue", ex);
            }
            try {
                // The thread and retry counts are read outside the outer block, so they are still
                // read if an earlier setting fails.
                if (System.Configuration.ConfigurationManager.AppSettings["MAX_THREAD_COUNT"] != null) {
                    m_MaxThreadCount = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["MAX_THREAD_COUNT"]);
                }
            }
            catch (Exception ex) {
                m_objLogFile.LogError(CLASS_NAME, "ReadConfigValue", ex);
            }
            try {
                if (System.Configuration.ConfigurationManager.AppSettings["MAX_TRIED_COUNT"] != null) {
                    m_MaxTriedCount = Convert.ToInt32(System.Configuration.ConfigurationManager.AppSettings["MAX_TRIED_COUNT"]);
                }
            }
            catch (Exception ex) {
                m_objLogFile.LogError(CLASS_NAME, "ReadConfigValue", ex);
            }
        }


        /// <summary>
        /// Uses time-slot mode when the parameters ask for it. Otherwise it computes one value from
        /// the configured rate and percentage, using the same arithmetic as CalculateThrottleValue,
        /// and also sets m_bIsApplyThrottling.
        /// </summary>
        public void CalcualteThrottling() {
            try {
                if (m_downLoadParams.IsUseTimeSloatThrottleList) {
                    GenerateThrottleList(m_downLoadParams);
                }
                else {
                    long throttlingInt = 1;
                    if (m_downLoadParams.Throttlingkbps != 0) {
                        throttlingInt = m_downLoadParams.Throttlingkbps;
                        // Dividing by 8 first uses integer division: 800 gives 100 and then
                        // 102400, but 10 gives 1 and then only 1024.
                        throttlingInt = throttlingInt / 8;
                        throttlingInt = throttlingInt * 1024;
                        this.m_bIsApplyThrottling = true;
                    }
                    else {
                        // With no configured rate, DEFAULT_KBPS is multiplied by 1024 without
                        // dividing by 8, and throttling is switched off.
                        throttlingInt = DEFAULT_KBPS;
                        throttlingInt = throttlingInt * 1024;
                        this.m_bIsApplyThrottling = false;
                    }
                    float throttlePercent = 0;
                    // The percentage is truncated to int for this test, so a value such as 0.5
                    // counts as zero and DEFAULT_PERCENT is used instead.
                    if ((int)m_downLoadParams.ThrottlingPercentage != 0)
                        throttlePercent = m_downLoadParams.ThrottlingPercentage;
                    else
                        throttlePercent = DEFAULT_PERCENT;

                    // The division by 100 is integer division done before the float multiply. With
                    // 102400 and 50 percent this gives 1024 * 50 = 51200.
                    m_ThrottleValue = (int)((throttlingInt / 100) * throttlePercent);
                }
            }
            catch (Exception e) {
                m_objLogFile.LogError(CLASS_NAME, "CalcualteThrottling", e);
            }
        }

        private bool InternetConnectionCheck() {
            try {
                // A successful DNS lookup of the configured host counts as a working connection.
                // Any exception, including a null host, sets the flag to false.
                System.Net.IPHostEntry IPHost = System.Net.Dns.GetHostEntry(m_strConnectivityHost);
                this.m_bInternetConnection = true;
                return true;
            }
            catch (Exception ex) {
                this.m_bInternetConnection = false;
                m_objLogFile.LogError(CLASS_NAME, "InternetConnectionCheck", ex);
                return false;
            }
        }
        #region Scan
        public bool Scan(MailExaminerCommon.ScanParams p_objScanParams) {
            bool bRetVal = false;
            string methodName = "Scan";
            try {
                // The configuration is read first so that DEFAULT_KBPS and the other settings are
                // loaded before the throttle is computed.
                ReadConfigValue();
                // Casting to DownloadParams throws if another ScanParams type is passed. The
                // exception is logged and the method returns false.
                m_downLoadParams = (MailExaminerCommon.DownloadParams)p_objScanParams;
                CalcualteThrottling();
                bRetVal = this.StartDownloadingMails(m_downLoadParams);
            }
            catch (Exception ex) {
                m_objLogFile.LogError(CLASS_NAME, methodName, ex);
                return false;
            }
            m_objLogFile.LogInformation(CLASS_NAME + "." + methodName + " Scan Completed INFO");
            return bRetVal;
        }
        #endregion
        #endregion
        #region Private Methods
        /// <summary>
        /// Builds one throttle entry per non-null time slot, each holding its start time, end time
        /// and computed value. Throttling is switched on only when at least one entry is built.
        /// </summary>
        private void GenerateThrottleList(MailExaminerCommon.DownloadParams downloadParam) {
            ThrottleEntry objThrottleValue = null;
            try {
                m_objLogFile.LogInformation(CLASS_NAME + ".GenerateThrottleList generating throttle value list INFO");
                // A null or empty slot list leaves m_ThrottleValueList as it was and only switches
                // throttling off.
                if ((downloadParam.ThrottleValueList != null) && (downloadParam.ThrottleValueList.Length > 0)) {
                    // A fresh list is created on each call with slots, so entries from earlier
                    // scans do not build up.
                    m_ThrottleValueList = new List<ThrottleEntry>();
                    foreach (ThrottleOptions throttleItem in downloadParam.ThrottleValueList) {
                        if (throttleItem == null) {
                            continue;
                        }
                        int throttleItemValue = CalculateThrottleValue(throttleItem.Throttlingkbps, throttleItem.ThrottlingPercentage);
                        objThrottleValue = new ThrottleEntry();
                        objThrottleValue.StartTime = throttleItem.StartTime;
                        objThrottleValue.EndTime = throttleItem.EndTime;
                        objThrottleValue.ThrottleValue = throttleItemValue;
                        m_ThrottleValueList.Add(objThrottleValue);
                    }
                    if (m_ThrottleValueList.Count == 0) // If There is no Throttle List
                        m_bIsApplyThrottling = false;
                    else
                        m_bIsApplyThrottling = true;
                }
                else
                    m_bIsApplyThrottling = false; // If There is no Throttle List
            }
            catch (Exception objException) {
                m_objLogFile.LogError(CLASS_NAME, "GenerateThrottleList", objException);
            }
            m_objLogFile.LogInformation(CLASS_NAME + ".GenerateThrottleList finished generateing TROTTLING list INFO");
        }
        /// <summary>
        /// Calculates Throttle Value based on the Throttling kbps and Throttling Percentage
        /// </summary>
        /// <param name="Throttlingkbps">Throttling kbps</param>
        /// <param name="ThrottlingPercentage">Throttling Percentage</param>
        /// <returns>Calculated Throttle Value</returns>
        private int CalculateThrottleValue(long Throttlingkbps, float ThrottlingPercentage) {
            int throttleValue = 0;
            try {
                if (Throttlingkbps != 0) {
                    Throttlingkbps = Throttlingkbps / 8;
                    Throttlingkbps = Throttlingkbps * 1024;
                }
                else {
                    Throttlingkbps = DEFAULT_KBPS;
                    Throttlingkbps = Throttlingkbps * 1024;
                }
                if ((int)ThrottlingPercentage == 0)
                    ThrottlingPercentage = DEFAULT_PERCENT;
                throttleValue = (int)((Throttlingkbps / 100) * ThrottlingPercentage);
            }
            catch (Exception objEx) {
                m_objLogFile.LogError(CLASS_NAME, "CalculateThrottleValue", objEx);
            }
            // Returns 0 if the arithmetic throws.
            return throttleValue;
        }

        private void CalculateTheThrottleValue() {
            NetworkInterface objNW_Interface = null;
            try {
                NetworkInterface[] objAllNWInterfaces = NetworkInterface.GetAllNetworkInterfaces();
                foreach (NetworkInterface objNWInterface in objAllNWInterfaces) {
                    if (objNWInterface.Name.ToLower() == "local area connection") {
                        objNW_Interface = objNWInterface;
                        break;
                    }
                }
            }
            catch (Exception e) {
                m_objLogFile.LogError(CLASS_NAME, "GetIPv4Address", e);
            }
            objNW_Interface = null;
        }
        #endregion
    }
}
