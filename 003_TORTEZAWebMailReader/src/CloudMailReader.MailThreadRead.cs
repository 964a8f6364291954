/*
 * Reads IMAP FETCH replies for one message from an SSL stream, decides when a reply is complete or
 * bad, and then either appends the cleaned message text to a file or hands the raw text back
 * through ReceiveResponseParams. GetDownloadedStringEmailMessage and GetDownloadedStringEmail each
 * loop over Read and gather the text in a StringBuilder. They stop on IsTaggedReplyEnd, on end or
 * error markers, on repeated empty reads, on the demo limit, on the stop flag, or (in the second
 * method) on a failed connection check. Results go back only through p_param flags (isMailProper,
 * result, RetryDownloading, isForceFullyCloseConnection), LastErrorCode and the shared counter
 * m_NumberOf_Zero_Bytes_occur. The remaining methods answer engine callbacks about duplicates,
 * stop, pause and connection loss from class fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Sockets;

using System.IO;
using TORTEZA.Reader.Reader2.ICloudReader;
using System.Net.Security;
using Logger;
using MailExaminer.Password;
using TORTEZA.Reader;
using MessagingHelper;

namespace TORTEZA.WebMailReader
{
    partial class CloudMailReader : ICloudReaderExtended
    {
        /// <summary>
        /// Adds host-specific byte counts to size for the "hotmail" and "gmail" host names; any
        /// other host gets size back unchanged. An exception inside a case is logged, and whatever
        /// apdSize had reached is still added. Example for "gmail" with size 100 and f_uid "42": 14
        /// bytes for ")] FETCH (UID ", 3 for "100", and 2 for each of the two f_uid counts, so 121
        /// is returned.
        /// </summary>
        private int AppendAdditionalBytesOfResponseByHost(int size, string f_uid)
        {
            int apdSize = 0;
            try
            {
                switch (m_hostName)
                {
                    case "hotmail":
                        try
                        {
                            apdSize = System.Text.Encoding.UTF8.GetByteCount(")] FETCH (UID ");
                            // The "hotmail" case joins the size text to the digits of f_uid's byte
                            // count before counting. Example: size 100 and f_uid "42" give "1002",
                            // which is 4 bytes, so 14 + 4 = 18 is added and 118 is returned.
                            apdSize = apdSize + System.Text.Encoding.UTF8.GetByteCount(size.ToString() + System.Text.Encoding.UTF8.GetByteCount(f_uid).ToString());
                        }
                        catch (Exception ex)
                        {
                            m_objLogFile.LogError(CLASS_NAME, "AppendAdditionalBytesOfResponseByHost", ex);
                        }
                        size = size + apdSize;
                        break;
                    case "gmail":
                        try
                        {
                            apdSize = System.Text.Encoding.UTF8.GetByteCount(")] FETCH (UID ");
                            apdSize = apdSize + System.Text.Encoding.UTF8.GetByteCount(size.ToString()) + System.Text.Encoding.UTF8.GetByteCount(f_uid) + System.Text.Encoding.UTF8.GetByteCount(f_uid);

                        }
                        catch (Exception ex)
                        {
                            m_objLogFile.LogError(CLASS_NAME, "AppendAdditionalBytesOfResponseByHost", ex);
                        }
                        size = size + apdSize;
                        break;
                    default: break;
                }
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "AppendAdditionalBytesOfResponseByHost", ex);
            }
            return size;
        }
        /// <summary>
        /// Reads in 2048-byte chunks until Read returns 0 or the whole text gathered so far passes
        /// CheckForResponseString; the full text is checked again on every pass.
        /// </summary>
        string ReadMessage(SslStream sslStream, ReceiveResponseParams p_param)
        {
            byte[] buffer = new byte[2048];
            StringBuilder messageData = new StringBuilder();
            int bytes = -1;
            do
            {
                // When Read returns 0, the empty chunk still goes through the decode and check
                // below before the loop condition ends the loop.
                bytes = sslStream.Read(buffer, 0, buffer.Length);
                Decoder decoder = Encoding.UTF8.GetDecoder();
                char[] chars = new char[decoder.GetCharCount(buffer, 0, bytes)];
                decoder.GetChars(buffer, 0, bytes, chars, 0);
                messageData.Append(chars);
                if (CheckForResponseString(messageData.ToString(), p_param))
                    break;
            } while (bytes != 0);
            return messageData.ToString();
        }

        /// <summary>
        /// Reads the reply to a FETCH already sent on p_param.ssl; p_tcpClient is only asked
        /// whether it is Connected. The text ends up either in p_param.fileName, after end markers
        /// are trimmed, or in p_param.DownloadingString. p_ReadMore is always left false.
        /// </summary>
        void GetDownloadedStringEmailMessage(ref System.Net.Sockets.TcpClient p_tcpClient, ReceiveResponseParams p_param, out bool p_ReadMore)
        {
            string CLASS_METHOD = "GetDownloadedString";
            byte[] buffer;
            string receivedResponse = null;
            StreamWriter writer = null;
            int bytes = -1;
            int bufferSize = 0;
            p_ReadMore = false;
            FileInfo fileInfo = null;
            bool isMailProper = false;
            bool isSocketConn = false;
            bool NeedtoRead = true;
            int bytestoCheck = 0;
            string removeNumberLine = null;
            string mail = null;
            StringBuilder p_FetchStringBuilder = new StringBuilder("");
            int n = 0;
            StreamReader sreadReceipt = null;
            try
            {
                // The first buffer holds 102400000 bytes, so one Read can take a whole message.
                // After an empty read it is replaced by a 1024000-byte buffer.
                bufferSize = 102400000;
                buffer = new byte[bufferSize];

                while (p_param.ssl.CanRead)
                {
                    isSocketConn = true;
                    receivedResponse = null;
                    receivedResponse = string.Empty;
                    // In demo mode the call ends with EMAIL_OVER once m_DemoMailCount reaches 100,
                    // before anything is read and without touching p_param.
                    if (m_IsDemo == true)
                    {
                        if (m_DemoMailCount >= 100)
                        {
                            LastErrorCode = ErrorCode_Messages.EMAIL_OVER;
                            return;
                        }
                    }
                    if (p_param.ssl.CanRead)
                    {
                        #region Check Stop process
                        if (m_bStopProcess)
                        {
                            LastErrorCode = ErrorCode_Messages.USER_TERMINATE;
                            return;
                        }
                        #endregion
                        // An IOException whose message contains "Insufficient Bytes" gets one more
                        // Read, but only if nothing has arrived yet in this call. An exception
                        // from that second Read goes to the outer IOException handler, which marks
                        // the mail for retry. Any other IOException ends the loop, and the text
                        // gathered so far is processed below.
                        try { n = p_param.ssl.Read(buffer, 0, bufferSize); }
                        catch (IOException exception)
                        {
                            m_objLogFile.LogError(CLASS_NAME, "byte is less than -1", exception);
                            m_objLogFile.LogError(CLASS_NAME, "Sockectexception2.txt", exception);
                            if (exception.Message.Contains("Insufficient Bytes") && !(bytestoCheck > 0))
                            {
                                n = p_param.ssl.Read(buffer, 0, bufferSize);
                            }
                            else
                            {
                                break;
                            }
                        }
                    }
                    if (n > 0)
                    {
                        // bytestoCheck totals the bytes received in this call. It decides both
                        // whether the retry above is allowed and whether an empty read below
                        // counts as a stall.
                        bytestoCheck = bytestoCheck + n;
                        // Each chunk is decoded on its own. IsTaggedReplyEnd sees the whole
                        // builder, while CheckForResponseString sees only this chunk, so its
                        // markers and the flags it sets are judged chunk by chunk.
                        receivedResponse = System.Text.Encoding.UTF8.GetString(buffer, 0, n);
                        p_FetchStringBuilder.Append(receivedResponse);
                        Console.WriteLine(receivedResponse);
                        if (IsTaggedReplyEnd(p_param, p_FetchStringBuilder)) break;
                        if (CheckForResponseString(receivedResponse, p_param))
                        {
                            break;
                        }
                    }
                    else
                    {
                        // An empty read rewrites p_param.command and shrinks the buffer. The
                        // command is only stored here; this method does not send it.
                        p_param.command = "UID FETCH " + p_param.f_uid + " (BODY.PEEK[HEADER.FIELDS (CONTENT-TYPE)] BODY.PEEK[] FLAGS)\r\n";
                        bufferSize = 1024000;
                        buffer = new byte[bufferSize];
                        m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD + p_FetchStringBuilder.ToString(), "Stringbuilder:");
                        // Only empty reads on a connected client, before any data has arrived,
                        // count as stalls. The count lives in a field, so stalls from earlier
                        // calls add up. Reaching DETECT_BAD_DATA_ATTEMPT_COUNT resets the count,
                        // marks the mail improper and stops; below that the loop reads again. An
                        // empty read after data has arrived, or on a closed client, stops at once.
                        if (p_tcpClient.Connected == true && n == 0 && bytestoCheck == 0)
                        {
                            m_NumberOf_Zero_Bytes_occur++;
                            if (m_NumberOf_Zero_Bytes_occur >= DETECT_BAD_DATA_ATTEMPT_COUNT)
                            {
                                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD + p_param.command.ToString() + "  " + p_param.f_uid.ToString(), "");
                                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD + p_FetchStringBuilder.ToString(), "");
                                m_NumberOf_Zero_Bytes_occur = 0;
                                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD + "NULL Byte Exception occured.", "");
                                p_param.isMailProper = false;
                                break;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                    System.Array.Clear(buffer, 0, buffer.Length);
                }

                // Writes to the file only when appending is requested and neither the loop nor
                // CheckForResponseString marked the mail bad; otherwise the raw text is handed
                // back in DownloadingString.
                if (p_param.bAppendDataTofile
                    && p_param.isMailProper && p_param.result)
                {
                    // receivedResponse keeps the raw text from before any marker removal. The
                    // Contains and EndsWith tests below and ImapLiteral all look at this raw copy,
                    // not at the trimmed builder.
                    receivedResponse = p_FetchStringBuilder.ToString();


                    try
                    {
                        // Each marker is removed at its last place in the builder's current text
                        // (RemoveLastMarker), so an earlier removal does not shift a later one.
                        RemoveLastMarker(p_FetchStringBuilder, "\r\nOK Success");
                        // When "\r\nOK FETCH Success" is found it is removed and both bare forms
                        // are skipped. Otherwise a bare "OK Success" is tried, and a bare "OK
                        // FETCH Success" is tried only if that is absent too.
                        if (!RemoveLastMarker(p_FetchStringBuilder, "\r\nOK FETCH Success") && !RemoveLastMarker(p_FetchStringBuilder, "OK Success"))
                            RemoveLastMarker(p_FetchStringBuilder, "OK FETCH Success");

                        if (receivedResponse.Contains("OK Completed"))
                            p_FetchStringBuilder.Replace("OK Completed", "");

                        RemoveLastMarker(p_FetchStringBuilder, "\r\nOK Success");
                        RemoveLastMarker(p_FetchStringBuilder, "\r\nOK FETCH Success");

                        RemoveLastMarker(p_FetchStringBuilder, "OK Success");

                        if (receivedResponse.EndsWith("OK Completed Success\r\n"))
                            p_FetchStringBuilder.Replace("OK Completed Success\r\n", "");

                        if (receivedResponse.Contains("OK HOTMAIL FETCH Completed."))
                            receivedResponse.Replace("OK Completed",""); 

                        // When the raw reply contains this server greeting text, the mail is cut
                        // just before the greeting's first place in the trimmed builder.
                        if (receivedResponse.Contains("Microsoft Exchange Server 2010"))
                            mail = p_FetchStringBuilder.ToString().Substring(0, p_FetchStringBuilder.ToString().IndexOf("Microsoft Exchange Server 2010"));
                        else
                            mail = p_FetchStringBuilder.ToString();

                        string temp = null;
                        // When the first marker string is present, the mail is cut at a second,
                        // different marker string. If the cut text ends with "--", every "--" in
                        // it is removed. Then the text up to and including the '@' of the first
                        // "@hotmail.com>" is removed at its last place, together with the two
                        // characters after it.
                        if (mail.Contains("4BB3C1E35Auiu090809X03X1278339387X33aee8"))
                        {
                            mail = p_FetchStringBuilder.ToString().Substring(0, p_FetchStringBuilder.ToString().IndexOf("4BB3C1E340uiu090809X28X1278339387X33aee8"));
                            if (mail.EndsWith("--"))
                                mail = mail.Replace("--", "");

                            if (mail.Contains("@hotmail.com>"))
                                temp = mail.Substring(0, mail.IndexOf("@hotmail.com>") + 1);

                            if (mail.Contains(temp))
                                mail = mail.Remove(mail.LastIndexOf(temp), (temp.Length + 2));

                        }
                        else
                            mail = p_FetchStringBuilder.ToString();

                        // When ".\r\n" occurs past the start, the text is cut at its last place
                        // three times in a row, dropping everything from each of the last three
                        // occurrences. If fewer occurrences remain, Substring throws and the catch
                        // below keeps the mail as it stood.
                        if (mail.LastIndexOf(".\r\n") > 0)
                        {
                            mail = mail.Substring(0, mail.LastIndexOf(".\r\n"));
                            mail = mail.Substring(0, mail.LastIndexOf(".\r\n"));
                            mail = mail.Substring(0, mail.LastIndexOf(".\r\n")); 
                        }

                        // Removes a span that starts at the boundary text and whose length is the
                        // index of "@hotmail.com>" plus 3. If the boundary is absent, IndexOf
                        // gives -1, Remove throws, and the mail keeps its earlier value.
                        mail = mail.Remove(mail.IndexOf("--_9B40D290-7E63-4cc6-9019-8D2743A9C9EA_"), mail.IndexOf("@hotmail.com>") + 3);

                    }
                    catch (Exception exStringBuilder)
                    {
                        // Any failure in the trimming above is only logged. mail keeps whatever it
                        // last held, which is null if the failure came before it was first set.
                        m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD + "Stringbuilder change", exStringBuilder);
                    }
                    // A non-null result from ImapLiteral on the raw reply replaces all of the
                    // trimming above; mail is used only when ImapLiteral returns null.
                    mail = ImapLiteral(receivedResponse) ?? mail;
                    try
                    {
                        // A directory that cannot be created is only logged. If it still does not
                        // exist, opening the file throws DirectoryNotFoundException, an
                        // IOException, which marks the mail for retry.
                        fileInfo = new FileInfo(p_param.fileName);
                        if (!fileInfo.Directory.Exists)
                            Directory.CreateDirectory(fileInfo.Directory.FullName);
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD + "Create Directory cause Exception", ex);
                    }
                    // SaveEmailToFile rethrows write failures, so they reach the handlers below
                    // and set RetryDownloading.
                    SaveEmailToFile(p_param.fileName, mail, ref writer);
                    GC.Collect();
                }
                else
                {
                    p_param.DownloadingString = p_FetchStringBuilder.ToString();
                }
            }
            catch (IOException ioex)
            {
                // Any IOException, whether from a read or from the file write, marks the mail
                // improper and failed and asks for a retry.
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD + "Dialied Up Occurs", ioex);
                p_param.isMailProper = false;
                p_param.result = false;
                p_param.RetryDownloading = true;
            }
            catch (Exception ex)
            {
                // Other exceptions clear result and ask for a retry, but leave isMailProper as it
                // was.
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, ex);
                buffer = null;
                p_param.result = false;
                p_ReadMore = false;
                p_param.RetryDownloading = true;
            }
            finally
            {
                p_FetchStringBuilder = null;
                buffer = null;
                receivedResponse = null;
                writer = null;
                fileInfo = null;
            }
        }

        /// <summary>
        /// Tests one reply text against markers in a fixed order and acts on the first match; only
        /// "OK FETCH Success" returns true. The other matches return false after setting flags:
        /// out-of-range, throttling and the greeting mark the mail improper, throttling and the
        /// greeting also set isForceFullyCloseConnection, and IMAP errors clear result. A false
        /// return does not end the callers' loops; the flags are read after the loop. Example: "A1
        /// BAD [CLIENTBUG] x" matches only the lower-cased test, so it clears result.
        /// </summary>
        bool CheckForResponseString(string f_replyString, ReceiveResponseParams p_param)
        {
            bool retStatus = false;
            try
            {
                if (f_replyString.Contains("OK FETCH Success"))
                {
                    retStatus = true;
                }
                else if (f_replyString.Contains("BAD [OUTOFRANGE]"))
                {
                    m_objLogFile.LogError(CLASS_NAME, "EmailBad [OUTOFRANGE].txt", f_replyString);
                    p_param.isMailProper = false;
                    retStatus = false;
                }
                else if (f_replyString.Contains("increasing the IMAP poll interval") || f_replyString.Contains("THROTTLED"))
                {
                    m_objLogFile.LogError(CLASS_NAME, "POP3_ERR_HOTMAIL_DELETED or Message Close Exception", f_replyString);
                    p_param.isForceFullyCloseConnection = true;
                    p_param.isMailProper = false;
                    retStatus = false;
                }
                else if (f_replyString.Contains("Microsoft Exchange Server 2010 IMAP4rev1 server ready"))
                {
                    m_objLogFile.LogError(CLASS_NAME, "POP3_ERR_HOTMAIL_DELETED or Message Close Exception", f_replyString);
                    p_param.isForceFullyCloseConnection = true;
                    p_param.isMailProper = false;
                    retStatus = false;
                }
                else if ((f_replyString.Contains("BAD Error in IMAP") || f_replyString.Contains("BAD [OUTOFRANGE]")) || f_replyString.ToLower().Contains("bad [clientbug]"))
                {
                    m_objLogFile.LogError(CLASS_NAME, "Login Issue or Invalid User Name", f_replyString);
                    p_param.result = false;
                    retStatus = false;
                }

            }
            catch (Exception ex)
            {
                // A null reply throws inside the try; the error is logged and false is returned.
                m_objLogFile.LogError(CLASS_NAME, "CheckFORRESPONSESTRING", ex.Message);
            }
            return retStatus;
        }

        /// <summary>
        /// Appends to any file that already exists. A write failure is logged, the file released,
        /// and the failure rethrown to the caller.
        /// </summary>
        private void SaveEmailToFile(string fileName, string f_objStrBuilder, ref StreamWriter f_writer)
        {
            try
            {
                f_writer = new StreamWriter(fileName, true);
                f_writer.Write(f_objStrBuilder);
                f_writer.Flush();
                f_writer.BaseStream.Flush();
                f_writer.Close();
                f_writer.Dispose();
                f_writer = null;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "Unable to save", ex);
                if (f_writer != null)
                    try { f_writer.Dispose(); } catch (IOException) { }
                f_writer = null;
                throw;
            }
        }
        /// <summary>
        /// Reads a FETCH reply with a 1024000-byte buffer and checks the internet connection and
        /// the stop flag before every Read. End and error markers are tested inline on each chunk
        /// rather than through CheckForResponseString. After the loop the text is written to
        /// p_param.fileName or returned in DownloadingString, as in
        /// GetDownloadedStringEmailMessage. p_ReadMore is always left false.
        /// </summary>
        void GetDownloadedStringEmail(ref System.Net.Sockets.TcpClient p_tcpClient, ReceiveResponseParams p_param, out bool p_ReadMore)
        {
            string CLASS_METHOD = "GetDownloadedString";
            byte[] buffer;
            string receivedResponse = null;
            StreamWriter writer = null;
            int bytes = -1;
            int bufferSize = 0;
            p_ReadMore = false;
            FileInfo fileInfo = null;
            bool isMailProper = false;
            bool isSocketConn = false;
            StringBuilder p_FetchStringBuilder = new System.Text.StringBuilder();
            try
            {
                string prevStr = "";
                bufferSize = 1024000;
                buffer = new byte[bufferSize];

                while (p_param.ssl.CanRead)
                {
                    isSocketConn = true;
                    receivedResponse = null;
                    receivedResponse = string.Empty;

                    if (m_IsDemo == true)
                    {
                        if (m_DemoMailCount >= 100)
                        {
                            LastErrorCode = ErrorCode_Messages.EMAIL_OVER;
                            return;
                        }
                    }
                    if (p_param.ssl.CanRead)
                    {
                        #region Check Internet and Stop process
                        // A failed connection check ends the call with INTERNET_CONNECTION before
                        // the stop flag is checked, and the text read so far is left unused.
                        if (InternetConnectionCheck() == false)
                        {
                            LastErrorCode = ErrorCode_Messages.INTERNET_CONNECTION;
                            return;
                        }
                        if (m_bStopProcess)
                        {
                            LastErrorCode = ErrorCode_Messages.USER_TERMINATE;
                            return;
                        }                        
                        #endregion
                        bytes = p_param.ssl.Read(buffer, 0, bufferSize);
                    }
                    // With chkforOK_MSG false, only the first chunk is read (and kept) and nothing
                    // is checked for an end marker.
                    if (p_param.chkforOK_MSG == false)
                    {
                        if (bytes > 0)
                            p_FetchStringBuilder.Append(System.Text.Encoding.UTF8.GetString(buffer, 0, bytes));
                        break;
                    }
                    if (bytes > 0)
                    {
                        receivedResponse = System.Text.Encoding.UTF8.GetString(buffer, 0, bytes);
                        p_FetchStringBuilder.Append(receivedResponse);
                        if (IsTaggedReplyEnd(p_param, p_FetchStringBuilder)) break;

                        #region Chunk Concept(checking mail_id+"FETCH (BODY[] {19896}\r\n--_9B40D290-7E63-4cc6-9019-8D2743A9C9EA"
                        // Reading stops when the previous chunk joined to this one equals this
                        // exact text, or when the previous chunk was exactly the boundary text
                        // alone. prevStr is updated only on passes that continue.
                        if (prevStr + receivedResponse == "FETCH (BODY[] {19896}\r\n--_9B40D290-7E63-4cc6-9019-8D2743A9C9EA"
                        || prevStr == "--_9B40D290-7E63-4cc6-9019-8D2743A9C9EA")
                        {
                            break;
                        }
                        prevStr = receivedResponse;
                        #endregion
                        // A chunk that contains the boundary text ends the read as soon as it is
                        // seen.
                        if (receivedResponse.Contains("--_9B40D290-7E63-4cc6-9019-8D2743A9C9EA"))
                        {
                            break;
                        }
                        else if (
                                    (receivedResponse.Contains("BAD Error in IMAP") ||
                                    receivedResponse.Contains("BAD [OUTOFRANGE]")) ||
                                    receivedResponse.ToLower().Contains("bad [clientbug]"))
                        {
                            m_objLogFile.LogError(CLASS_NAME, "Login Issue", receivedResponse);
                            p_param.result = false;
                            break;
                        }
                        else
                        {
                            // Success markers and a chunk ending in "\r\n.\r\n" stop reading with
                            // the mail still proper. Throttling text and "connection closed" stop
                            // it with the mail improper and a request to close the connection.
                            if (receivedResponse.Contains("OK FETCH Success"))
                            {
                                break;
                            }
                            else if (receivedResponse.EndsWith("\r\n.\r\n"))
                            {
                                break;
                            }
                            else if (receivedResponse.Contains("OK Success"))
                            {
                                break;
                            }
                            else if (receivedResponse.Contains("BAD [OUTOFRANGE]"))
                            {
                                m_objLogFile.LogError(CLASS_NAME, "Login Issue", receivedResponse);
                                p_param.isMailProper = false;
                                break;
                            }
                            else if (receivedResponse.Contains("increasing the IMAP poll interval") || receivedResponse.Contains("THROTTLED"))
                            {
                                m_objLogFile.LogError(CLASS_NAME, "POP3_ERR_HOTMAIL_DELETED or Message Close Exception", receivedResponse);
                                p_param.isForceFullyCloseConnection = true;
                                p_param.isMailProper = false;
                                break;
                            }
                            else if (receivedResponse.Contains("connection closed"))
                            {
                                m_objLogFile.LogError(CLASS_NAME, "POP3_ERR_HOTMAIL_CONNECTION_CLOSED or Message Close Exception", receivedResponse);
                                p_param.isForceFullyCloseConnection = true;
                                p_param.isMailProper = false;
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Unlike GetDownloadedStringEmailMessage, empty reads on a connected
                        // client count as stalls even after data has arrived, and the buffer and
                        // command stay as they are.
                        if (p_tcpClient.Connected == true && bytes == 0)
                        {
                            m_NumberOf_Zero_Bytes_occur++;
                            if (m_NumberOf_Zero_Bytes_occur >= DETECT_BAD_DATA_ATTEMPT_COUNT)
                            {
                                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD + p_FetchStringBuilder.ToString(), "");
                                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD + p_param.command.ToString() + "  " + p_param.f_uid.ToString(), "");
                                m_NumberOf_Zero_Bytes_occur = 0;
                                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD + "NULL Byte Exception occured.", "");
                                p_param.isMailProper = false;
                                break;
                            }
                        }
                        else
                            break;
                    }
                    System.Array.Clear(buffer, 0, buffer.Length);
                }

                if (p_param.bAppendDataTofile
                    && p_param.isMailProper && p_param.result)
                {
                    receivedResponse = p_FetchStringBuilder.ToString();
                    // For the three hotmail-family host names, a reply that matches "Content type:
                    // text/html;" ends the call with the mail improper, and nothing is written or
                    // returned in DownloadingString.
                    if (
                        (m_hostName == "hotmail" || m_hostName == "hotmail.com" || m_hostName == "msn.com")
                        && receivedResponse != null)
                    {
                        if (System.Text.RegularExpressions.Regex.IsMatch(receivedResponse, @"Content type: text/html;"))
                        {
                            p_param.isMailProper = false;
                            return;
                        }
                        // Removes matches of the pattern in multiline mode, where ^ and $ match at
                        // each line. The whole text is then trimmed, passed through
                        // ReplaceWhiteSpace, and appended after the builder's existing text.
                        receivedResponse = System.Text.RegularExpressions.Regex.Replace(receivedResponse, @"^Content-Transfer-Encoding: base64$", "", System.Text.RegularExpressions.RegexOptions.Multiline).Trim();
                        ReplaceWhiteSpace(ref receivedResponse);                        
                        p_FetchStringBuilder.Append(receivedResponse);
                    }

                    // The same marker removal as in GetDownloadedStringEmailMessage. The "OK
                    // Completed" test reads receivedResponse, which for the hotmail host names is
                    // the cleaned text.
                    RemoveLastMarker(p_FetchStringBuilder, "\r\nOK Success");
                    if (!RemoveLastMarker(p_FetchStringBuilder, "\r\nOK FETCH Success") && !RemoveLastMarker(p_FetchStringBuilder, "OK Success"))
                        RemoveLastMarker(p_FetchStringBuilder, "OK FETCH Success");

                    if (receivedResponse.Contains("OK Completed"))
                        p_FetchStringBuilder.Replace("OK Completed", "");

                    RemoveLastMarker(p_FetchStringBuilder, "\r\nOK Success");
                    RemoveLastMarker(p_FetchStringBuilder, "\r\nOK FETCH Success");
                    RemoveLastMarker(p_FetchStringBuilder, "OK Success");

                    try
                    {
                        fileInfo = new FileInfo(p_param.fileName);
                        if (!fileInfo.Directory.Exists)
                            Directory.CreateDirectory(fileInfo.Directory.FullName);
                    }
                    catch (Exception ex)
                    {
                        m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD + "Create Directory cause Exception", ex);
                    }
                    // A non-null ImapLiteral result on receivedResponse replaces the builder's
                    // text. The write happens inline here rather than through SaveEmailToFile; any
                    // failure reaches the IOException or general handler, and finally disposes the
                    // writer.
                    p_FetchStringBuilder = new StringBuilder(ImapLiteral(receivedResponse) ?? p_FetchStringBuilder.ToString());
                    writer = new StreamWriter(p_param.fileName, true);
                    writer.Write(p_FetchStringBuilder.ToString());
                    writer.Flush();
                    writer.BaseStream.Flush();
                    writer.Close();
                    writer.Dispose();
                    fileInfo = null;
                    writer = null;
                    GC.Collect();
                }
                else
                {
                    p_param.DownloadingString = p_FetchStringBuilder.ToString();
                }
            }
            catch (IOException ioex)
            {
                // A dropped connection or a failed write marks this message for another try.
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD + "IOException occurs", ioex);
                p_param.isMailProper = false;
                p_param.result = false;
                p_param.RetryDownloading = true;
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, CLASS_METHOD, ex);
                buffer = null;
                p_param.result = false;
                p_ReadMore = false;
                p_param.RetryDownloading = true;
            }
            finally
            {
                p_FetchStringBuilder = null;
                buffer = null;
                receivedResponse = null;
                // A writer left open by a failed write releases its file.
                if (writer != null)
                    try { writer.Dispose(); } catch (IOException) { }
                writer = null;
            }
        }

        /// <summary>
        /// Returns true only when m_folderList has p_FolderID and that folder's MailList has
        /// p_MailID as a key. A null list, an unknown folder or a null MailList gives false, and an
        /// exception is logged and also gives false.
        /// </summary>
        bool f_ObjEmailEngine_eve_CheckPreviousMailDownload(string p_MailID, string p_FolderID)
        {
            string f_key = null;
            bool result = false;
            try
            {
                f_key = (p_MailID);

                if (m_folderList != null && m_folderList.ContainsKey(p_FolderID))
                {
                    if (m_folderList[p_FolderID].MailList != null)
                        if (m_folderList[p_FolderID].MailList.ContainsKey(f_key))
                        {
                            result = true;
                        }
                }

            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "Duplicate Message", ex);
            }
            p_MailID = null;
            p_FolderID = null;
            f_key = null;
            return result;
        }

        /// <summary>
        /// Returns m_bStopProcess, the same flag both read loops check before each Read.
        /// </summary>
        bool f_ObjEmailEngine_eve_CheckLogout()
        {
            return m_bStopProcess;
        }
        /// <summary>
        /// An exception thrown by networkFailureNotify is logged and not passed on.
        /// </summary>
        void f_ObjEmailEngine_eve_CheckForConnection(int p_ErrorCode)
        {
            try
            {
                // Error code 0 is recorded as a lost internet connection before the code is passed
                // on to networkFailureNotify, if it is set.
                if (p_ErrorCode == 0)
                    LastErrorCode = ErrorCode_Messages.INTERNET_CONNECTION;
                if (networkFailureNotify != null)
                    networkFailureNotify(p_ErrorCode);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError(CLASS_NAME, "AutoSelectDataCommandProcess", ex);
            }
        }
        /// <summary>
        /// Returns m_bPauseProcess; neither read loop in this file checks it.
        /// </summary>
        bool f_ObjEmailEngine_eve_CheckPauseStatus()
        {
            return m_bPauseProcess;
        }
    }        
}
