/*
 * Manages a mailbox over an already-open SslStream by sending one server command per fresh
 * ReceiveResponseParams through receiveResponse and reading the reply text or the result fields it
 * fills. deleteTheMail chains a copy, a search, a delete or expunge, a second copy and a close,
 * and RetrieveTheCopiedUID parses the search reply for it. GetUIDList can first run a date-range
 * search, then lists every message's UID with a Read or Unread flag, keeping only UIDs the search
 * returned. generateFolderObject and ProcessMail share the m_folderList cache, keyed by an MD5
 * hash of the folder path: folders are registered there and each processed mail is recorded under
 * its folder. m_bStopProcess is checked at entry by most methods; when set, it stores
 * PROCESS_STOPPED in LastErrorCode and the method returns early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Security;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using TORTEZA.Reader.Reader2.ICloudReader;
using Logger;
using TORTEZA.MessagingHelper;
using TORTEZA.SysMessagingItems;
using TORTEZA.MailExaminerCommon;
using System.Runtime.CompilerServices;

namespace TORTEZA.WebMailReader
{
    /// <summary>
    /// GMail Reader class
    /// It implements the ICloudReader interface members with Gmail mail protocol (IMAP)
    /// </summary>
    partial class CloudMailReader : ICloudReaderExtended
    {
        /// <summary>
        /// delete the mail corresponding with the given UID
        /// </summary>
        /// <param name="sslStream"></param>
        /// <param name="uid"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void deleteTheMail(SslStream sslStream, string uid)
        {
            // The commands run in a fixed order on one stream: copy the UID, search for it to
            // learn the copied UID, delete, expunge when the delete gave no downloading string,
            // copy the learned UID when the last call succeeded, then close. Any exception ends
            // the sequence and is only logged, so the caller cannot tell whether the delete
            // happened.
            m_objLogFile.LogInformation(CLASS_NAME + INFO_STRING_CLASS.DELETE_EMAIL_PROCESS);
            ReceiveResponseParams R_PARAMS = null;
            string ResultString = null;
            string MoveDestinationFolder = null;
            try
            {
                #region select folder
                R_PARAMS = null;
                R_PARAMS = new ReceiveResponseParams();
                // The reply to this copy is not inspected; the search below is what yields the UID
                // that the later copy command uses.
                R_PARAMS.command = INFO_STRING_CLASS.GM_UIDCOPY + uid + COMMAND_INFO_STRING.GM_MOVE_FOLDER_CONSTANT;
                R_PARAMS.ssl = sslStream;
                R_PARAMS.bAppendDataTofile = false;

                ResultString = receiveResponse(R_PARAMS);
                #endregion select folder

                #region Search UID in copied folder

                R_PARAMS = null;
                R_PARAMS = new ReceiveResponseParams();
                // The reply text from this search is the only input to RetrieveTheCopiedUID. If it
                // lacks the expected markers, MoveDestinationFolder stays null and the
                // concatenation at the later copy adds nothing in its place.
                R_PARAMS.command = COMMAND_INFO_STRING.SELECT_ALL_MOVED_FOLDER_COMMAND + uid + COMMAND_INFO_STRING.SELECT_ALL_MOVED_FOLDER_COMMAND_END;
                R_PARAMS.ssl = sslStream;
                R_PARAMS.bAppendDataTofile = false;

                ResultString = receiveResponse(R_PARAMS);

                // Despite its name, this holds the UID token parsed from the search reply, not a
                // folder name.
                MoveDestinationFolder = RetrieveTheCopiedUID(ResultString);
                #endregion Search UID in copied folder
                #region Delete Command

                R_PARAMS = null;
                R_PARAMS = new ReceiveResponseParams();

                try
                {
                    R_PARAMS.command = COMMAND_INFO_STRING.DELETE_COMMAND;
                }
                catch (Exception ex)
                {
                    R_PARAMS.command = COMMAND_INFO_STRING.DELETE_MESSAGE_COMMAND;
                }
                R_PARAMS.ssl = sslStream;
                R_PARAMS.bAppendDataTofile = false;

                // The return value is ignored; DownloadingString and result are read from R_PARAMS
                // afterwards, as filled in by receiveResponse.
                receiveResponse(R_PARAMS);
                if (String.IsNullOrEmpty(R_PARAMS.DownloadingString))
                {
                    // The same R_PARAMS object is reused with only the command changed, so ssl and
                    // bAppendDataTofile carry over, and the result check below reflects whichever
                    // call ran last.
                    R_PARAMS.command = COMMAND_INFO_STRING.EXPUNGE_COMMAND;
                    receiveResponse(R_PARAMS);
                }
                // The second copy, built from the UID learned in the search, is sent only when the
                // delete or the expunge reported success.
                if (R_PARAMS.result)
                {
                    R_PARAMS = null;
                    R_PARAMS = new ReceiveResponseParams();
                    R_PARAMS.command = INFO_STRING_CLASS.GM_UIDCOPY + MoveDestinationFolder + INFO_STRING_CLASS.GM_TRASH_FOLDER;
                    R_PARAMS.ssl = sslStream;
                    R_PARAMS.bAppendDataTofile = false;

                    ResultString = receiveResponse(R_PARAMS);
                }

                #endregion Delete Command
                #region Close Folder
                R_PARAMS = null;
                R_PARAMS = new ReceiveResponseParams();
                // Close is sent whatever the delete result was, because it sits outside the result
                // check; only an exception skips it.
                R_PARAMS.command = COMMAND_INFO_STRING.GM_CLOSE_AFTER_DELETE_COMMAND;
                R_PARAMS.ssl = sslStream;
                R_PARAMS.bAppendDataTofile = false;

                ResultString = receiveResponse(R_PARAMS);
                #endregion Close Folder
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, INFO_STRING_CLASS.RECEIVE_RESPONSE_EXECUTION_ERROR, ex);
            }
            R_PARAMS = null;
            ResultString = null;
            MoveDestinationFolder = null;
            m_objLogFile.LogInformation(CLASS_NAME + INFO_STRING_CLASS.END);
        }
        /// <summary>
        /// Retrives the effected UID
        /// in the move command result                      
        /// </summary>
        /// <param name="ResultString"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string RetrieveTheCopiedUID(string ResultString)
        {
            // Takes the text from the first FOLDER_NAME_DETAILS marker up to the first
            // COPIED_UID_END_STRING marker, splits it on single spaces and returns the last token
            // trimmed. For a slice "X 3 57" the result is "57". A null input, a missing marker, or
            // an end marker before the start marker makes Substring throw; that is logged and null
            // is returned. A slice ending in a space yields an empty last token, so the result is
            // an empty string.
            m_objLogFile.LogInformation(CLASS_NAME + INFO_STRING_CLASS.COPIED_UID_RETRIEVING);

            string uid = null;
            string ResultStr = null;
            int StartIndex = 0;
            int EndIndex = 0;
            string[] strArray = null;
            try
            {
                StartIndex = ResultString.IndexOf(INFO_STRING_CLASS.FOLDER_NAME_DETAILS);
                EndIndex = ResultString.IndexOf(INFO_STRING_CLASS.COPIED_UID_END_STRING);
                // The slice includes the start marker itself, which is harmless because only the
                // final token is kept.
                ResultStr = ResultString.Substring(StartIndex, EndIndex - StartIndex);
                strArray = ResultStr.Split(' ');
                uid = strArray[strArray.Length - 1];
                uid = uid.Trim();
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, INFO_STRING_CLASS.GMAIL_COPIED_UID_RETRIEVAL_EXECUTION_ERROR, ex);
            }
            ResultStr = null;
            strArray = null;
            m_objLogFile.LogInformation(CLASS_NAME + INFO_STRING_CLASS.COPIED_UID_RETRIEVING_END);
            return uid;
        }


        /// <summary>
        /// Return the Month value of the given Input number
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string getMonthValue(int number)
        {
            // Numbers outside 1 to 12 match no case and leave the result null.
            string MonthValue = null;
            try
            {
                switch (number)
                {
                    case 1: MonthValue = CloudMessage.January; break;
                    case 2: MonthValue = CloudMessage.February; break;
                    case 3: MonthValue = CloudMessage.March; break;
                    case 4: MonthValue = CloudMessage.April; break;
                    case 5: MonthValue = CloudMessage.May; break;
                    case 6: MonthValue = CloudMessage.June; break;
                    case 7: MonthValue = CloudMessage.July; break;
                    case 8: MonthValue = CloudMessage.August; break;
                    case 9: MonthValue = CloudMessage.September; break;
                    case 10: MonthValue = CloudMessage.October; break;
                    case 11: MonthValue = CloudMessage.November; break;
                    case 12: MonthValue = CloudMessage.December; break;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, INFO_STRING_CLASS.GET_MONTH_NAME_EXECUTION_ERROR, ex);
            }
     
            return MonthValue;
        }
        /// <summary>
        /// Replace the whitespace characters in the response string
        /// </summary>
        /// <param name="p_ResponseString"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ReplaceWhiteSpace(ref string p_ResponseString)
        {
            try
            {
                // The string is trimmed first, then each single whitespace character, including
                // CR, LF and tab, becomes one space. Runs are not collapsed: "a\r\nb" becomes "a
                // b" with two spaces, so later splits on a space can produce empty entries. A null
                // input throws inside the try, is logged, and the reference keeps its null value.
                p_ResponseString = Regex.Replace(p_ResponseString.Trim(), @"\s", " ");
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, INFO_STRING_CLASS.GMAIL_RETRIEVE_UID_LIST_EXECUTION_ERROR, ex);
            }

        }

        /// <summary>
        /// Retrives the list of UIDs with their read/unread status,
        /// limited to the filter dates when they are given
        /// </summary>
        /// <param name="ResumeDownloading"></param>
        /// <param name="LastDownloadedUid"></param>
        /// <param name="sslStream"></param>
        /// <returns>dictionary of uids with read/unread status</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Dictionary<string, string> GetUIDList(bool ResumeDownloading, string LastDownloadedUid, SslStream sslStream)
        {
            // Works in two phases. With both filter dates set, a date-range search builds
            // dateFilteredList from the reply tokens. Then a select-all command is sent, and its
            // reply is cut into per-message chunks, each parsed for a UID and its seen flag. The
            // result maps UID text to Flags.Read or Flags.Unread as a string. Null is returned on
            // stop, after an authentication error, with no internet connection, when the search
            // yields no tokens, or when the select-all reply is empty.
            string ResultString = null;
            string[] workingString = null;
            ReceiveResponseParams R_PARAMS = null;
            Dictionary<string, string> ReadUnReadUidList = null;
            string[] strArray = null;
            List<string> dateFilteredList = null;
            string[] strArray_Unread = null;
            string EndDate = null;
            int LastSuccessfulUiD = 0;
            string StartDate = null;
            try
            {
                m_objLogFile.LogInformation(CLASS_NAME + INFO_STRING_CLASS.GMAIL_RETRIEVE_UID_LIST_PROCESS);
                try
                {
                    // A non-numeric value is swallowed by the empty catch and leaves
                    // LastSuccessfulUiD at zero.
                    if (!String.IsNullOrEmpty(LastDownloadedUid))
                        LastSuccessfulUiD = Convert.ToInt32(LastDownloadedUid);
                }
                catch (Exception ex) { }

                // LastErrorCode is set only on the stop path, so a caller can tell a stop apart
                // from the other early null returns below.
                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.PROCESS_STOPPED;
                    return null;
                }
                if (LastErrorCode == ErrorCode_Messages.UN_AUTHENTICATED || LastErrorCode == ErrorCode_Messages.AUTHENTICATION_FAILED)
                    return null;

                if (!m_bInternetConnection)
                    return null;



                //basedon the from and to date filter , fetch the uid's 
                if (!String.IsNullOrEmpty(m_downLoadParams.ToFilterDate) && !String.IsNullOrEmpty(m_downLoadParams.FromFilterDate))
                {
                    try
                    {
                        // The end bound is moved one day later, and when
                        // isUseOneDayBefore_FromDate is set the start bound is moved one day
                        // earlier. For example, filters from day 5 to day 10 give StartDate as day
                        // 4 (or 5) and EndDate as day 11. Invariant culture makes month names
                        // independent of the machine culture. If either date fails to parse, both
                        // strings can stay null, and the command is built with empty parts.
                        DateTime ToFilterDate = Convert.ToDateTime(m_downLoadParams.ToFilterDate);
                        DateTime ToOneDay_After = ToFilterDate.AddDays(1);
                        DateTime fromDate = Convert.ToDateTime(m_downLoadParams.FromFilterDate);
                        DateTime fromfilterDate = fromDate;
                        if (isUseOneDayBefore_FromDate)
                            fromfilterDate = fromDate.AddDays(-1);
                        StartDate = fromfilterDate.ToString(INFO_STRING_CLASS.SEARCH_DATE_FORMAT_EXPRESSION, System.Globalization.CultureInfo.InvariantCulture);
                        EndDate = ToOneDay_After.ToString(INFO_STRING_CLASS.SEARCH_DATE_FORMAT_EXPRESSION, System.Globalization.CultureInfo.InvariantCulture);
                    }
                    catch (Exception ex) { }

                    R_PARAMS = null;
                    R_PARAMS = new ReceiveResponseParams();
                    R_PARAMS.command = COMMAND_INFO_STRING.GM_SEARCH_COMMAND
                        + " "
                        + StartDate
                        + COMMAND_INFO_STRING.GM_SEARCH_COMMAND_MID
                        + EndDate
                        + COMMAND_INFO_STRING.GM_SEARCH_COMMAND_END;

                    m_objLogFile.LogInformation(CLASS_NAME + "command is " + R_PARAMS.command);

                    R_PARAMS.ssl = sslStream;
                    R_PARAMS.bAppendDataTofile = false;

                    ResultString = receiveResponse(R_PARAMS);
                    // When the server rejects the date or month text, ModifyMonthFormat rewrites
                    // both dates inside the command and it is resent once, with DownloadingString
                    // cleared first.
                    if (!String.IsNullOrEmpty(R_PARAMS.DownloadingString)
                        && (R_PARAMS.DownloadingString.Contains(ERROR_STRING.WRONG_DATE) || R_PARAMS.DownloadingString.Contains(ERROR_STRING.MONTH_NOT_VALID)))
                    {
                        ModifyMonthFormat(ref R_PARAMS, StartDate, EndDate);
                        R_PARAMS.DownloadingString = null;
                        ResultString = receiveResponse(R_PARAMS);
                    }

                    if (ResultString != null)
                    {
                        ReplaceWhiteSpace(ref ResultString);
                    }
                    // Because && binds tighter than ||, this reads as (reply empty, or it holds
                    // neither SEARCH nor GMAIL_RESULT_IN_FIRST_LINE) and no retry yet. The whole
                    // method is then rerun once. UidList_Retried is a field and is not reset here,
                    // so a later call on the same object skips this retry unless it is reset
                    // elsewhere.
                    if ((String.IsNullOrEmpty(ResultString) || !ResultString.Contains(INFO_STRING_CLASS.SEARCH) && !ResultString.Contains(INFO_STRING_CLASS.GMAIL_RESULT_IN_FIRST_LINE)) && UidList_Retried == false)
                    {
                        UidList_Retried = true;
                        return GetUIDList(ResumeDownloading, LastDownloadedUid, sslStream);
                    }
                    if (String.IsNullOrEmpty(ResultString))
                    {
                        m_objLogFile.LogInformation("Resultstring is Null or does not contains Search or does not contains *");

                    }

                    // The removals below strip the reply's marker text, leaving only
                    // space-separated UID tokens. When GMAIL_ERROR_COMMAND is found, the whole
                    // string is upper-cased before removal, which leaves digit tokens unchanged.
                    if (R_PARAMS.result)
                    {
                        if (ResultString.Contains(NEW_INFO_STRING_CLASS_METHOD.SEARCH))
                            ResultString = ResultString.Replace(NEW_INFO_STRING_CLASS_METHOD.SEARCH, "").Trim();


                        if (ResultString.Contains(NEW_INFO_STRING_CLASS_METHOD.SEARCH_RESULT_IN_FIRST_LINE))
                            ResultString = ResultString.Replace(NEW_INFO_STRING_CLASS_METHOD.SEARCH_RESULT_IN_FIRST_LINE, "").Trim();
                        ResultString = ResultString.Trim();
                        if (ResultString.Contains(NEW_INFO_STRING_CLASS_METHOD.INDICATION_STRING))
                            ResultString = ResultString.Replace(NEW_INFO_STRING_CLASS_METHOD.INDICATION_STRING, "").Trim();

                        if (ResultString.ToUpper().Contains(ERROR_COMMAND.GMAIL_ERROR_COMMAND))
                            ResultString = ResultString.ToUpper().Replace(ERROR_COMMAND.GMAIL_ERROR_COMMAND, "").Trim();

                        if (ResultString.Contains(NEW_INFO_STRING_CLASS_METHOD.GMAIL_RESULT_IN_FIRST_LINE))
                            ResultString = ResultString.Replace(NEW_INFO_STRING_CLASS_METHOD.GMAIL_RESULT_IN_FIRST_LINE, "").Trim();

                        int arrayEndIndex = 0;
                        int Total = 0;
                        string[] total_Result = null;
                        // Splitting on one space keeps empty entries wherever ReplaceWhiteSpace
                        // left two spaces in a row.
                        strArray = Regex.Split(ResultString, " ");
                        if (strArray_Unread != null)
                            Total = strArray_Unread.Length;
                        if (strArray != null)
                        {
                            arrayEndIndex = strArray.Length;
                            Total = Total + strArray.Length;
                        }
                        total_Result = new string[Total];

                        if (strArray != null)
                            strArray.CopyTo(total_Result, 0);
                        if (strArray_Unread != null)
                            strArray_Unread.CopyTo(total_Result, arrayEndIndex);


                        if (total_Result != null)
                            dateFilteredList = new List<string>(total_Result);

                        // A search with no tokens returns null and skips the select-all step
                        // entirely. If the search call itself reports failure, dateFilteredList
                        // stays null and processing continues; with both dates set, the filter
                        // below then keeps nothing.
                        if (dateFilteredList == null || dateFilteredList.Count == 0)
                            return null;

                        total_Result = null;

                    }
                }
                R_PARAMS = null;
                R_PARAMS = new ReceiveResponseParams();
                // This select-all runs with or without date filters. Its reply carries one block
                // per message, and the per-chunk loop below reads the UID and flags from each
                // block.
                R_PARAMS.command = COMMAND_INFO_STRING.SELECT_ALL_COMMAND;
                R_PARAMS.ssl = sslStream;
                R_PARAMS.bAppendDataTofile = false;
                ResultString = receiveResponse(R_PARAMS);
                if (String.IsNullOrEmpty(ResultString))
                {
                    // Logging the TcpClient's Connected state helps tell a dropped connection from
                    // a server that answered with nothing.
                    m_objLogFile.LogInformation(ERROR_STRING.RESULT_STRING_EMPTY + m_tcpClient.Connected.ToString());
                    m_objLogFile.LogInformation(ERROR_STRING.COULD_NOT_RETRIEVE_UID_SERVER_NOT_RESPONDING);
                }
                else
                {
                    if (ResultString != null)
                    {
                        ReplaceWhiteSpace(ref ResultString);
                    }
                    // The dictionary is created only for a non-empty reply, so an empty reply
                    // makes the method return null instead of an empty dictionary.
                    ReadUnReadUidList = new Dictionary<string, string>();

                    // Splitting on INDICATION_STRING yields one chunk per message line, plus any
                    // leading or trailing text that the FETCH check below skips.
                    workingString = Regex.Split(ResultString, NEW_INFO_STRING_CLASS_METHOD.INDICATION_STRING);
                }
                if (workingString != null)
                {

                    foreach (string p_strUid in workingString)
                    {
                        string tempString = null;
                        string[] strArrayString = null;
                        string uID = null;
                        string MailFlags = null;
                        try
                        {
                            // Only the text after the last FETCH in a chunk is parsed; chunks
                            // without FETCH, such as status lines, are skipped.
                            int indexLast = p_strUid.LastIndexOf(INFO_STRING_CLASS.FETCH);
                            if (indexLast == -1)
                            {
                                continue;
                            }
                           
                            tempString = p_strUid.Substring(indexLast + INFO_STRING_CLASS.FETCH.Length);

                            tempString = tempString.Trim();
                            // There are two chunk shapes. One starts with the attribute list
                            // "(UID n FLAGS (...))". The other starts with the untagged marker, giving
                            // UID text before the UID keyword and flags after it.
                            if (tempString.StartsWith(ERROR_STRING.START_BRACES))
                            {
                                strArrayString = Regex.Split(tempString, @"\s");
                                // When no "UID n" pattern is found, Groups[1].Value is an empty
                                // string rather than null. Convert.ToInt32 then throws for that
                                // chunk, which is logged, and the chunk is dropped.
                                uID = Regex.Match(tempString, @"UID (\d+)").Groups[1].Value;
                                // The whole attribute text counts as the flags, so the seen check
                                // below scans the entire chunk.
                                MailFlags = tempString;

                            }
                            else if (tempString.StartsWith(INFO_STRING_CLASS.STAR))
                            {
                                // The text before the first UID_STRING is taken as the UID part
                                // and the text after it as the flags. A chunk without UID_STRING
                                // throws on index 1, is logged and is skipped.
                                strArrayString = Regex.Split(tempString, INFO_STRING_CLASS.UID_STRING);
                                uID = strArrayString[0];
                                // The UID part is cut to start at its STAR and all STAR characters
                                // are removed, leaving only the number.
                                if (uID.Contains(INFO_STRING_CLASS.STAR))
                                    uID = uID.Substring(uID.IndexOf(INFO_STRING_CLASS.STAR));
                                if (uID.Contains(INFO_STRING_CLASS.STAR))
                                    uID = uID.Replace(INFO_STRING_CLASS.STAR, "").Trim();
                                MailFlags = strArrayString[1];
                            }


                            // If the chunk matched neither shape, uID stays null. The filtered
                            // branch then finds no match in dateFilteredList, and the unfiltered
                            // branch skips it.
                            if (uID != null)
                            {
                                if (uID.Contains(INFO_STRING_CLASS.UID_STRING))
                                    uID = uID.Replace(INFO_STRING_CLASS.UID_STRING, "").Trim();

                                if (uID.Contains(INFO_STRING_CLASS.STAR))
                                    uID = uID.Replace(INFO_STRING_CLASS.STAR, "").Trim();

                                uID = uID.Trim();
                            }
                            
                            // With both filter dates set, only UIDs present in the search result
                            // are kept; none when the search failed.
                            if (!String.IsNullOrEmpty(m_downLoadParams.ToFilterDate) && !String.IsNullOrEmpty(m_downLoadParams.FromFilterDate))
                            {

                                if (dateFilteredList != null && dateFilteredList.Contains(uID))
                                {

                                    // The conversion makes a non-numeric UID throw, so such a
                                    // chunk is logged and dropped before anything is added.
                                    int currentUiD = Convert.ToInt32(uID);
                                    // Dictionary.Add throws on a repeated UID; the per-chunk catch
                                    // logs it and keeps the first entry's flag.
                                    if (MailFlags.Contains(INFO_STRING_CLASS.SEEN_FLAG_STRING))
                                        ReadUnReadUidList.Add(uID, Flags.Read.ToString());
                                    else
                                        ReadUnReadUidList.Add(uID, Flags.Unread.ToString());

                                }
                            }
                            else
                            {
                                if (uID != null)
                                {
                                    int currentUiD = Convert.ToInt32(uID);
                                    if (MailFlags.Contains(INFO_STRING_CLASS.SEEN_FLAG_STRING))
                                        ReadUnReadUidList.Add(uID, Flags.Read.ToString());
                                    else
                                        ReadUnReadUidList.Add(uID, Flags.Unread.ToString());
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            m_objLogFile.LogError(CLASS_NAME, INFO_STRING_CLASS.GMAIL_RETRIEVE_UID_LIST_EXECUTION_ERROR, ex);
                        }
                        tempString = null;
                        strArrayString = null;
                        uID = null;
                    }
                }
                else
                {
                    m_objLogFile.LogError(CLASS_NAME, INFO_STRING_CLASS.GMAIL_UID_LIST, ERROR_STRING.WORKING_STRING_EMPTY);
                }
            }
            catch (Exception ex)
            {
                // An exception here returns whatever entries were added before it, so the
                // dictionary can be partial.
                m_objLogFile.LogError(CLASS_NAME, INFO_STRING_CLASS.GMAIL_RETRIEVE_UID_LIST_EXECUTION_ERROR, ex);
                m_objLogFile.LogInformation(CLASS_NAME + INFO_STRING_CLASS.GMAIL_RETRIEVE_UID_LIST_END);
            }

            return ReadUnReadUidList;
        }

        /// <summary>
        /// Modify the Date Month Format 
        /// Starts with Upper and the following one should be Lower 
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ModifyMonthFormat(ref ReceiveResponseParams f_params, string p_fromDate, string p_toDate)
        {
            // Both dates are parsed back and formatted again with the machine's current culture
            // instead of the invariant one, then swapped into the command text. The end date
            // already carries the extra day, so it is only reformatted, not shifted again. If
            // parsing fails, the error is logged and the command is left unchanged.
            m_objLogFile.LogInformation(CLASS_NAME + INFO_STRING_CLASS.MONTH_MODIFICATION);
            try
            {
                DateTime fromFilterDate = Convert.ToDateTime(p_fromDate);
                DateTime toFilterDate = Convert.ToDateTime(p_toDate);
                string startDate = fromFilterDate.ToString(INFO_STRING_CLASS.SEARCH_DATE_FORMAT_EXPRESSION);
                string EndDate = toFilterDate.ToString(INFO_STRING_CLASS.SEARCH_DATE_FORMAT_EXPRESSION);

                // Replace changes every occurrence; when both dates format to the same text, the
                // first replacement already covers both, and the second finds nothing.
                f_params.command = f_params.command.Replace(p_fromDate, startDate);
                f_params.command = f_params.command.Replace(p_toDate, EndDate);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, INFO_STRING_CLASS.CASE_CHANGE_EXECUTION_ERROR, ex);
            }
            m_objLogFile.LogInformation(CLASS_NAME + INFO_STRING_CLASS.MONTH_MODIFICATION_END);
        }
        /// <summary>
        /// Retrives the flag of the UID message
        /// </summary>
        /// <param name="ResultString"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string getMailFlag(string ResultString)
        {
            // The two checks are complementary: Read when SEEN_FLAG_STRING occurs anywhere in the
            // text, otherwise Unread. A null input throws, is logged, and null is returned.
            string FlagValue = null;
            try
            {
                m_objLogFile.LogInformation(CLASS_NAME + INFO_STRING_CLASS.GET_FLAG);

                if (!ResultString.Contains(INFO_STRING_CLASS.SEEN_FLAG_STRING)) FlagValue = Flags.Unread.ToString();

                if (ResultString.Contains(INFO_STRING_CLASS.SEEN_FLAG_STRING)) FlagValue = Flags.Read.ToString();
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, INFO_STRING_CLASS.GET_FLAG_EXECUTION_ERROR, ex);
            }
            m_objLogFile.LogInformation(CLASS_NAME + INFO_STRING_CLASS.GET_FLAG_END);

            return FlagValue;
        }

        /// <summary>
        /// Process downloaded eml file and convert to Mail object and returns the ref of mail object.
        /// </summary>
        /// <param name="emlFileName"></param>
        /// <param name="folderName"></param>
        /// <param name="mailid"></param>
        /// <param name="raiseEvent"></param>
        /// <param name="filterOption"></param>
        /// <param name="DownloadOnlyHeaders"></param> 
        /// <param name="mailProcessing"></param> 
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Mail ProcessMail(string emlFileName, string folderName, MailID mailid, bool raiseEvent, AttachFilterOptions filterOption, bool DownloadOnlyHeaders, MailManipulator mailProcessing, out bool IsSuccess, bool IsProperDownloaded, string uid)
        {
            // Rewrites the eml file through Chilkat, fills the manipulator's Mail with its ID,
            // path and class, maps headers, then takes that Mail and adds its MD5 and folder path.
            // When the mail's folder ID is already in m_folderList, a MailEntry is also recorded
            // there under the mail's unique ID. IsSuccess becomes true only after all of this runs
            // without an exception. On an exception, a partly filled Mail can still be returned,
            // with IsSuccess false.
            string uniqueId = null;
            Mail messageItem = null;
            IsSuccess = false;
            try
            {
                m_objLogFile.LogInformation(CLASS_NAME + INFO_STRING_CLASS.READING_PROCESS);
                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.PROCESS_STOPPED;
                    IsSuccess = false;
                    return null;
                }

                // The file is loaded and saved back to the same path, so the header mapping below
                // reads the eml as Chilkat wrote it.
                Chilkat.Email objChilkatMail = new Chilkat.Email();
                objChilkatMail.LoadEml(emlFileName);
                objChilkatMail.SaveEml(emlFileName);
                objChilkatMail.Dispose();
                objChilkatMail = null;


                // mailProcessing.m_objMail must be non-null on entry, since it is used directly
                // here.
                mailProcessing.m_objMail.m_objMailID = mailid;
                mailProcessing.m_objMail.m_strEMLFilePath = emlFileName;
                mailProcessing.m_objMail.m_objIPMClassType = IPMClassType.MAIL;
                mailProcessing.MailHeaderPropertiesMapping(emlFileName, folderName, m_DestinationPath, filterOption);
                messageItem = mailProcessing.m_objMail;
                // The manipulator's reference is cleared after the Mail is taken, so a further
                // call needs m_objMail set again first.
                mailProcessing.m_objMail = null;
                string MD5 = mailProcessing.GetMD5Value(messageItem);
                messageItem.MD5 = MD5;
                messageItem.m_strFolderPath = folderName;

                MD5 = null;
                uniqueId = mailid.GetUniqueID();
                // The entry is recorded only for folders already registered by
                // generateFolderObject. A unique ID that is already present is left as it is, so
                // the first download's entry wins.
                if (m_folderList.ContainsKey(mailid.m_objFolderID.m_strFolderID))
                {
                    if (m_folderList[mailid.m_objFolderID.m_strFolderID].MailList == null)
                        m_folderList[mailid.m_objFolderID.m_strFolderID].MailList = new Dictionary<string, MailEntry>();

                    if (!m_folderList[mailid.m_objFolderID.m_strFolderID].MailList.ContainsKey(uniqueId))
                    {
                        MailEntry entryObj = new MailEntry();
                        entryObj.EmlFileName = emlFileName;
                        entryObj.IsproperDownloaded = IsProperDownloaded;
                        entryObj.Mail_Uid = uid;
                        m_folderList[mailid.m_objFolderID.m_strFolderID].MailList.Add(uniqueId, entryObj);
                        entryObj = null;
                    }
                }
                IsSuccess = true;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, INFO_STRING_CLASS.MAIL_PROCESS_FAILED, ex);
            }

            mailProcessing = null;
            uniqueId = null;
            m_objLogFile.LogInformation(CLASS_NAME + INFO_STRING_CLASS.READING_PROCESS_END);

            return messageItem;
        }

        /// <summary>
        /// Forwards an attachment found by the mail manipulator to eventAttachmentFound
        /// subscribers. When a stop was requested, it records PROCESS_STOPPED in LastErrorCode and
        /// raises nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void m_objMailManipulator_eGetAttachment(object p_obj)
        {
            if (m_bStopProcess)
            {
                LastErrorCode = ErrorCode_Messages.PROCESS_STOPPED;
                return;
            }

            if (this.eventAttachmentFound != null)
                eventAttachmentFound(p_obj);
        }
        /// <summary>
        /// True only for the printable ASCII range, space through tilde.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool isPrintable(char c)
        {
            return c >= '\x20' && c <= '\x7e';
        }
        /// <summary>
        /// Encodes a folder name in a modified UTF-7 form. Printable characters are copied as they
        /// are, and '&amp;' is written as GM_ENCODE_FORMAT. Each run of non-printable characters
        /// goes through .NET UTF-7, then '/' is swapped for ',' and '+' for '&amp;' in the result.
        /// Text that is all printable and has no '&amp;' is returned unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string encode(string text)
        {
            bool printable_ASCII = true;

            StringBuilder retVal = null;
            StringBuilder modUTF7_Char = null;
            try
            {
                // The scan stops at the first character that is either non-printable or '&',
                // because either one forces the full encoding pass.
                for (int i = 0; printable_ASCII && i < text.Length; i++)
                    printable_ASCII = isPrintable(text[i]) && text[i] != '&';
                if (printable_ASCII)
                    return text;   // return original text if it is all ascii characters

                retVal = new StringBuilder();
                modUTF7_Char = new StringBuilder();

                for (int i = 0; i < text.Length; i++)
                {
                    char textChar = text[i];
                    if (isPrintable(textChar))
                    {
                        if (modUTF7_Char.Length > 0)
                        {
                            // UTF-7 output bytes are all ASCII, so reading them back through UTF-8
                            // gives the same characters as text.
                            retVal.Append(Encoding.UTF8.GetString(
                                Encoding.UTF7.GetBytes(modUTF7_Char.ToString()))
                                                 .Replace('/', ',').Replace('+', '&'));
                            // A fresh builder starts the next run, so separate runs are encoded
                            // separately.
                            modUTF7_Char = new StringBuilder();
                        }
                        if (textChar == '&')
                            retVal.Append(INFO_STRING_CLASS.GM_ENCODE_FORMAT);
                        else
                            retVal.Append(textChar);
                    }
                    else
                        modUTF7_Char.Append(textChar);
                }
                // A run that ends the name is encoded the same way.
                if (modUTF7_Char.Length > 0)
                    retVal.Append(Encoding.UTF8.GetString(
                        Encoding.UTF7.GetBytes(modUTF7_Char.ToString()))
                                         .Replace('/', ',').Replace('+', '&'));

            }
            catch (Exception ex)
            {
            }
            modUTF7_Char = null;
            return retVal.ToString();
        }
        /// <summary>
        /// generate folder object if doesnot exist in  folderlist dictionary
        /// </summary>
        /// <param name="FolderPath"></param>
        /// <param name="sslStream"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private FolderID generateFolderObject(string FolderPath, ref SslStream sslStream)
        {
            // Registers a folder path and returns its FolderID, whose ID is the MD5 hash of the
            // path. A cached folder is returned directly. Otherwise the path is split at its last
            // GMAIL_SLASH, and the parent part is processed first by recursion. For "A/B/C" this
            // builds "A", then "A/B", then "A/B/C". "A" has no slash, so its parent path is null
            // and it is placed under the mailbox itself. Each new folder is added to m_folderList
            // unless the include filter excludes it, then eventFolderFound is raised.
            int LastIndexofSlash = 0;
            string tempString = null;
            Folder Folderobj = null;
            FolderID idFolder = null;
            FolderID ParentID = null;
            string folderDisplayName = null;
            FolderContainEntry folderobject_Contains = null;
            string HashFolderName = null;
            try
            {
                m_objLogFile.LogInformation(CLASS_NAME + INFO_STRING_CLASS.CREATE_FOLDER_OBJECT_PROCESS);
                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.PROCESS_STOPPED;
                    return null;
                }

                if (String.IsNullOrEmpty(FolderPath))
                    return null;

                HashFolderName = createMD5Hash(FolderPath);

                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.PROCESS_STOPPED;
                    return null;
                }

                // Only registered folders are cached. A folder left out by the include filter is
                // rebuilt, and its event raised again, on every later call for that path.
                if (m_folderList.ContainsKey(HashFolderName))
                {
                    folderobject_Contains = m_folderList[HashFolderName];

                    if (folderobject_Contains != null)
                        return folderobject_Contains.foder.m_objFolderID;
                }
                if (FolderPath.Contains(INFO_STRING_CLASS.GMAIL_SLASH))
                    LastIndexofSlash = FolderPath.LastIndexOf(INFO_STRING_CLASS.GMAIL_SLASH);

                // A slash at index 0 is not treated as a split, so such a path stays top-level,
                // with the whole path as its display name.
                if (LastIndexofSlash > 0)
                    tempString = FolderPath.Substring(0, LastIndexofSlash);

                if (LastIndexofSlash > 0)
                    folderDisplayName = FolderPath.Substring(LastIndexofSlash + 1);
                else
                    folderDisplayName = FolderPath;

                string FromModifiedString = null;
                FromModifiedString = FromModifiedUTF7String(folderDisplayName);
                // An empty decode result keeps the raw segment as the display name.
                if (!String.IsNullOrEmpty(FromModifiedString))
                    folderDisplayName = FromModifiedString;

                // The ID is built before the parent recursion, but the parent is registered and
                // announced before this folder is.
                idFolder = new FolderID(m_objMailbox.m_objMailboxID.m_strReaderID,m_objMailbox.m_objMailboxID.m_strMailboxID, HashFolderName, FolderType.IPF_Mail);

                ParentID = generateFolderObject(tempString, ref sslStream);

                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.PROCESS_STOPPED;
                    return null;
                }
                if (ParentID == null)
                    Folderobj = new Folder(idFolder, m_objMailbox.m_strMailboxName, m_objMailbox.m_objMailboxID.m_strMailboxID, folderDisplayName);
                else
                    Folderobj = new Folder(idFolder, m_objMailbox.m_strMailboxName, ParentID.m_strFolderID, folderDisplayName);
                Folderobj.m_FolderType = FolderType.IPF_Mail;

                // The full path is decoded a second time to build m_folderPath, with each
                // GMAIL_SLASH turned into BACK_SLASH, so "A/B" gives MAIL_SLASH, the mailbox name,
                // "A", "B", each followed by BACK_SLASH.
                folderDisplayName = FolderPath;
                FromModifiedString = null;
                FromModifiedString = FromModifiedUTF7String(folderDisplayName);
                if (!String.IsNullOrEmpty(FromModifiedString))
                    folderDisplayName = FromModifiedString;

                if (folderDisplayName.Contains(INFO_STRING_CLASS.GMAIL_SLASH))
                    folderDisplayName = folderDisplayName.Replace(INFO_STRING_CLASS.GMAIL_SLASH, ERROR_STRING.BACK_SLASH);

                Folderobj.m_folderPath = INFO_STRING_CLASS.MAIL_SLASH + m_objMailbox.m_strMailboxName + ERROR_STRING.BACK_SLASH + folderDisplayName + ERROR_STRING.BACK_SLASH;
                folderobject_Contains = new FolderContainEntry();
                folderobject_Contains.foder = Folderobj;

                // Unlike the display values, DownloadFolderName keeps the raw, still-encoded path,
                // wrapped in GMAIL_FOLDER_DOWNLOAD_STRING on both sides.
                folderobject_Contains.DownloadFolderName = INFO_STRING_CLASS.GMAIL_FOLDER_DOWNLOAD_STRING + FolderPath + INFO_STRING_CLASS.GMAIL_FOLDER_DOWNLOAD_STRING;
                // The filter compares the upper-cased full decoded path, so IncludeFoldrList
                // entries must be upper-case full paths to match. When decoding returned nothing,
                // the folder is added regardless of the filter.
                if (m_downLoadParams.IsIncludeFolders && !String.IsNullOrEmpty(FromModifiedString))
                {
                    if (m_downLoadParams.IncludeFoldrList.Contains(FromModifiedString.ToUpper()))
                    {
                        m_folderList.Add(idFolder.m_strFolderID, folderobject_Contains);
                    }
                }
                else
                    m_folderList.Add(idFolder.m_strFolderID, folderobject_Contains);

                // The event is raised even for a folder the include filter left out of
                // m_folderList.
                if (this.eventFolderFound != null && !m_bStopProcess)
                {
                    eventFolderFound(Folderobj);
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, INFO_STRING_CLASS.GMAIL_CREATE_FOLDER_OBJECT_INITIALIZE_ERROR, ex);
            }
            folderDisplayName = null;
            Folderobj = null;
            ParentID = null;
            folderobject_Contains = null;
            HashFolderName = null;
            m_objLogFile.LogInformation(CLASS_NAME + INFO_STRING_CLASS.GMAIL_CREATE_FOLDER_OBJECT_END);
            // The ID is returned even when the folder was not registered, so callers cannot tell
            // from it whether the include filter excluded the folder.
            return idFolder;

        }
    }
}
