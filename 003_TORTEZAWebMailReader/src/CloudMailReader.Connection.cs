/*
 * Handles the network side of reading mail: it connects to m_hostName on PortNumber over TLS, logs
 * in with an IMAP-style LOGIN command, sends commands and reads their replies, and decodes
 * modified UTF-7 folder names. AuthenticateAndLogin calls AuthenticateASClient for the handshake,
 * then receiveResponse, which writes a command and hands the read to GetDownloadedString.
 * GetDownloadedString either appends the reply to a file or leaves it in the ReceiveResponseParams
 * object that receiveResponse returns from. The methods share m_tcpClient, m_bStopProcess,
 * LastErrorCode and m_bInternetConnection, and most of them return early once the stop flag or a
 * network error code is set. Most methods catch and log their exceptions instead of throwing.
 */
using System;
using TORTEZA.Reader.Reader2.ICloudReader;
using Logger;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Authentication;
using System.IO;
using System.Text;
using System.Threading;
using System.Runtime.CompilerServices;

namespace TORTEZA.WebMailReader
{
    internal partial class CloudMailReader : TORTEZA.Reader.Reader2.ICloudReader.ICloudReaderExtended
    {
        /// <summary>
        /// This function creates an MD5 hash of the given input as upper-case hex digits
        /// </summary>
        /// <param name="input">Text to hash</param>
        /// <returns></returns>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private String createMD5Hash(String input)
        {
            // Declared outside the try so that a partly built string is returned when an exception
            // occurs or when the stop flag breaks the loop; a full hash is 16 bytes, so 32 hex
            // characters.
            StringBuilder hashMD5 = new StringBuilder();
            try
            {
                // Create a MD5 object
                System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
                // The text is hashed as its UTF-8 bytes, so a non-ASCII character adds two to four
                // bytes to the input. A null input makes GetBytes throw ArgumentNullException,
                // which the catch logs, and an empty string is returned.
                byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(input);

                // Calculated MD5 bytes array
                byte[] md5Bytes = md5.ComputeHash(inputBytes);

                // Loop through each MD5 byte and format to string 
                for (int i = 0; i < md5Bytes.Length; i++)
                {
                    // If user trigger to stop the process
                    // Kill MD5 creation loop
                    if (m_bStopProcess)
                        break;

                    // Append MD5 byte 2 hexdigit
                    hashMD5.Append(md5Bytes[i].ToString("X2"));
                }
                // Clean-up
                inputBytes = null;
                md5Bytes = null;
            }

            catch (Exception e)
            {
                // Any failure is logged and whatever hex had been appended so far is returned,
                // which is empty if it failed before the loop.
                m_objLogFile.LogError(CLASS_NAME, "createMD5Hash() Throws(Exception)", e);
            }
            return hashMD5.ToString();
        }

        /// <summary>
        /// Replaces m_tcpClient with a new connection after closing the old one, but only while the
        /// attempt number is 3 or less. Connection failures such as a refused port are logged and
        /// swallowed, and LastErrorCode is not changed for them, so the caller gets no error signal
        /// from this method.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void CreateTcpClient(Int32 numOfAttempToCreateTCPClient)
        {
            string strFunName = "CreateTcpClient()";
            try
            {
                m_objLogFile.LogInformation(CLASS_NAME + " " + strFunName + " [START]");

                // Check stop flag
                if (m_bStopProcess)
                {
                    // The stop check comes before closeTCPConnection, so a stop request leaves any
                    // existing connection untouched.
                    LastErrorCode = ErrorCode_Messages.INTERNAL_ERROR;
                    return;
                }

                // Example: attempt 3 closes and reconnects, while attempt 4 only writes the START
                // and END log lines and leaves the connection as it was.
                if (numOfAttempToCreateTCPClient <= 3)
                {
                    // Close TCP connection
                    closeTCPConnection();

                    // Start TCP connection
                    m_tcpClient = new TcpClient(m_hostName, PortNumber);
                }

            }
            catch (Exception e)
            {
                m_objLogFile.LogError(CLASS_NAME, strFunName, e);
            }
            m_objLogFile.LogInformation(CLASS_NAME + " " + strFunName + " [END]");
        }

        /// <summary>
        /// Runs the TLS handshake (up to two tries), reads and discards the server greeting, then
        /// sends LOGIN and judges the reply with chkForSuccessfulResponse. It returns true only
        /// when that reply matches. ssl is passed by ref so that a stream created inside
        /// AuthenticateASClient reaches the caller.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private bool AuthenticateAndLogin(ref SslStream ssl)
        {
            string strFunName = "AuthenticateAndLogin()";
            string response = null;
            bool result = false;
            ReceiveResponseParams receiveResponseParams = null;
            int AttemptToAuthenticateCnt = 0;

            try
            {
                m_objLogFile.LogInformation(CLASS_NAME + " " + strFunName + " [START]");

                // Check stop flag
                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.INTERNAL_ERROR;
                    return false;
                }

                //re-initiating the SSL channel if sslStream is false
                bool sslAuthenticationdone = AuthenticateASClient(ref ssl, 1);
                if (!sslAuthenticationdone)
                {
                    AttemptToAuthenticateCnt++;
                    // The retry receives the stream that the first call left in ssl. When the
                    // first call created that stream, this call makes no new TcpClient.
                    if (AuthenticateASClient(ref ssl, 1))
                    {
                        sslAuthenticationdone = true;
                        AttemptToAuthenticateCnt = RETRY_DOWNLOADING_COUNT;
                    }
                }

                if (sslAuthenticationdone)
                {
                    m_objLogFile.LogInformation(CLASS_NAME + " " + strFunName + " SSLSteam Authenticated, ");
                    // An empty command makes receiveResponse send nothing and sets chkforOK_MSG to
                    // false. GetDownloadedString then reads one chunk and stops before keeping it,
                    // so the server greeting is consumed and discarded.
                    receiveResponseParams = new ReceiveResponseParams();
                    receiveResponseParams.command = "";
                    receiveResponseParams.ssl = ssl;
                    receiveResponseParams.bAppendDataTofile = false;

                    // Receive SSLSteam data
                    receiveResponse(receiveResponseParams);
                    receiveResponseParams = null;

                    // login
                    receiveResponseParams = new ReceiveResponseParams();
                    // The credentials are quoted (QuoteImapString), so a space or a quote in them
                    // keeps the command's shape.
                    receiveResponseParams.command = "A01 login " + QuoteImapString(m_sUserName) + " " + QuoteImapString(m_sPassword) + "\r\n";
                    receiveResponseParams.ssl = ssl;
                    receiveResponseParams.bAppendDataTofile = false;

                    // Receive SSLSteam data
                    response = receiveResponse(receiveResponseParams);

                    // receiveResponse returns null on a stop request or a network error code, and
                    // that also counts as a failed login. In those cases LastErrorCode is then
                    // overwritten with MAILBOX_ACQUISITION_FAILED.
                    result = chkForSuccessfulResponse(response);

                    if (!result)
                    {
                        m_objLogFile.LogInformation(strFunName + " Login is not successful. User userID - password combination may wrong");

                        LastErrorCode = ErrorCode_Messages.MAILBOX_ACQUISITION_FAILED;
                        m_objLogFile.LogInformation(CLASS_NAME + " " + strFunName + " [END]");
                    }
                    else
                    {
                        m_objLogFile.LogInformation(CLASS_NAME + " " + strFunName + " [END: User userID - password Authenticated]");
                    }
                }
                else
                {
                    m_objLogFile.LogInformation(CLASS_NAME + " " + strFunName + " [END: SSL Authendication getting Failed]");
                }

            }
            catch (Exception e)
            {
                m_objLogFile.LogError(CLASS_NAME, strFunName, e);
            }
            response = null;
            m_objLogFile.LogInformation(CLASS_NAME + " " + strFunName + " [END]");
            return result;
        }

        /// <summary>
        /// Every test is a plain substring match over the whole reply, so "Logged" alone is enough
        /// to accept it. Example: "A01 OK LOGIN completed.\r\n" is accepted through its lower-cased
        /// ending, while "A01 NO LOGIN failed.\r\n" is rejected. A null or empty reply is always
        /// false.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private bool chkForSuccessfulResponse(string response)
        {
            if (!string.IsNullOrEmpty(response))
            {
                if (response.Contains("+OK") || response.Contains("OK Logged in") ||
                     response.Contains("Logged in") || response.Contains("Logged") ||
                     response.ToLower().EndsWith("completed.\r\n"))
                    return true;
                else
                    return false;
            }
            else
                return false;
        }
        //added sslStream as argument to reinitiate the SSL channel if the sslStream is false
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private bool AuthenticateASClient(ref SslStream sslStream, Int32 AttemptToAuthenticateCnt)
        {
            bool sslStatus = false;
            try
            {
                // Accept only certificates that pass the standard validation.
                System.Net.ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; };

                m_objLogFile.LogInformation(CLASS_NAME + " AuthenticateASClient() [START]");

                // Check stop flag
                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.INTERNAL_ERROR;
                    return false;
                }

                // A new TcpClient and stream are made only when the caller passes no stream; a
                // caller's stream (on its own client) is authenticated as it is.
                if (AttemptToAuthenticateCnt <= 4)
                {
                    System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;
                    // Only a null stream leads to a new connection, and the new client replaces
                    // m_tcpClient.
                    if (sslStream == null) m_tcpClient = new TcpClient(m_hostName, PortNumber);
                    // 120000 ms is two minutes. A Read that waits longer throws an IOException,
                    // which GetDownloadedString catches, marking the download for retry.
                    m_tcpClient.ReceiveTimeout = 120000;
                    if (sslStream == null) sslStream = new SslStream(m_tcpClient.GetStream());
                    sslStream.ReadTimeout = 120000;
                    // The arguments give the host name checked against the server certificate, no
                    // client certificates, TLS 1.0 to 1.2, and no revocation check.
                    sslStream.AuthenticateAsClient(m_hostName, null, SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12, false);
                    // Reached only when the handshake returned without an exception.
                    sslStatus = true;
                }

            }
            catch (Exception e)
            {
                // At count 1, which is what AuthenticateAndLogin passes, a failure is not written
                // to the error log.
                if(AttemptToAuthenticateCnt >= 4) 
                    m_objLogFile.LogError(CLASS_NAME, "AuthenticateASClient() Throws", e);
            }

            m_objLogFile.LogInformation(CLASS_NAME + " AuthenticateASClient() [END]");

            return sslStatus;
        }

        /// <summary>
        /// Sends responseParams.command, if it is not empty, as UTF-8 bytes and then reads the
        /// reply through GetDownloadedString. It returns DownloadingString. GetDownloadedString
        /// does not set that field when the reply is appended to a file. Returns null without any
        /// I/O on a stop request, a network error code, or no internet connection.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private string receiveResponse(ReceiveResponseParams responseParams)
        {
            string strFunName = "receiveResponse()";
            byte[] data;

            try
            {
                // Check stop flag
                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.INTERNAL_ERROR;
                    return null;
                }
                else if (LastErrorCode == ErrorCode_Messages.XMLERROR_NETWORK_FILE_EXCEPTION ||
                        LastErrorCode == ErrorCode_Messages.XMLERROR_SERVER_DOWN)
                {
                    return null;
                }
                else if (!m_bInternetConnection)
                {
                    return null;
                }

                // An empty command means read only, as with the server greeting.
                if (responseParams.command != "")
                {
                    // TcpClient.Connected reports the state as of the last socket operation, not a
                    // live probe of the server.
                    if (m_tcpClient.Connected && responseParams.ssl.CanWrite)
                    {
                        //Convert the command string to byte array
                        data = System.Text.Encoding.UTF8.GetBytes(responseParams.command);

                        if (responseParams.ssl.CanWrite)
                            // Send Command
                            responseParams.ssl.Write(data, 0, data.Length);
                    }
                    else
                    {
                        m_objLogFile.LogInformation("receiveResponse() server disconnected");
                        // Nothing is read. The caller sees result false and a null reply.
                        responseParams.result = false;
                        return null;
                    }
                }
                // The flush runs even when nothing was written.
                responseParams.ssl.Flush();
                if (responseParams.command != "")
                    responseParams.chkforOK_MSG = true;
                else
                    responseParams.chkforOK_MSG = false;

                var downloadSuccessValue = false;
                // Receive data
                GetDownloadedString(responseParams, out downloadSuccessValue);

            }
            catch (Exception e)
            {
                // A null stream, a failed write, or another exception from GetDownloadedString
                // ends up here. The reply returned is whatever DownloadingString already held.
                responseParams.result = false;
                m_objLogFile.LogError(CLASS_NAME, strFunName, e);
            }
            data = null;
            return responseParams.DownloadingString;
        }

        /// <summary>
        /// Blocks the calling thread while waiting for the connection to come back. If the first
        /// check fails, the offline notification is sent again on each pass.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void checkInternet()
        {
            try
            {
                if (!InternetConnectionCheck())
                {
                    int count = 0;
                    int OnOffFlag = 1;
                    bool validInternet = false;

                    // Up to 3 checks with a 10 s sleep before each, so about 30 s in total.
                    // networkFailureNotify(1) signals offline and networkFailureNotify(0) signals back
                    // online. If all three fail, XMLERROR_NETWORK_FILE_EXCEPTION stays set.
                    while (!validInternet && count < 3)
                    {
                        try
                        {
                            if (OnOffFlag == 1)
                                LastErrorCode = ErrorCode_Messages.XMLERROR_NETWORK_FILE_EXCEPTION;
                            if (!(networkFailureNotify == null)) networkFailureNotify(OnOffFlag);

                            Thread.Sleep(10000);

                            // The assignment stores the check result in validInternet, which also
                            // ends the while loop.
                            if (validInternet = InternetConnectionCheck())
                            {
                                OnOffFlag = 0;
                                if (OnOffFlag == 0)
                                    LastErrorCode = ErrorCode_Messages.NONE;
                                if (!(networkFailureNotify == null)) networkFailureNotify(OnOffFlag);
                                break;
                            }

                            count++;
                        }
                        catch (Exception ex)
                        {
                            m_objLogFile.LogError(CLASS_NAME, "CSD 1301734 while set uber flag ", ex);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                m_objLogFile.LogError(CLASS_NAME, "CheckforValidInternet() Throws", e);
            }
        }

        /// <summary>
        /// Reads the reply for one command in chunks of up to 1,024,000 bytes and stops at the
        /// first end marker, error marker, zero-byte limit, or failure. It then either appends the
        /// text to param.fileName or stores it in param.DownloadingString. Flags set on param
        /// (result, isMailProper, isForceFullyCloseConnection, RetryDownloading) tell the caller
        /// how reading ended. ReadMore is always returned false.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private void GetDownloadedString(ReceiveResponseParams param, out bool ReadMore)
        {
            string strFunName = "GetDownloadedString()";
            byte[] data;
            string str = null;
            StreamWriter writer = null;
            int bytesRead = -1;
            ReadMore = false;
            int size = 0;
            System.IO.FileInfo fileInfoObj = null;
            StringBuilder objStringBuild = new StringBuilder();
            string argumentDetails = param.command;

            try
            {
                // Check for valid Internet so that no mail is lost because of a network issue
                InternetConnectionCheck();

                // Check stop flag
                if (m_bStopProcess)
                {
                    LastErrorCode = ErrorCode_Messages.INTERNAL_ERROR;
                    return;
                }
                else if (LastErrorCode == ErrorCode_Messages.XMLERROR_NETWORK_FILE_EXCEPTION ||
                        LastErrorCode == ErrorCode_Messages.XMLERROR_SERVER_DOWN)
                {
                    return;
                }
                else if (!m_bInternetConnection)
                {
                    return;
                }

                size = 1024000;

                // Response bytes array
                data = new byte[size];

                // The loop also ends on the stop flag, a network error code, a failed connection
                // check, an end or error marker, or a zero-byte read on a dropped connection.
                while (param.ssl.CanRead)
                {
                    // Check stop flag
                    if (m_bStopProcess)
                    {
                        LastErrorCode = ErrorCode_Messages.INTERNAL_ERROR;
                        break;
                    }
                    else if (LastErrorCode == ErrorCode_Messages.XMLERROR_NETWORK_FILE_EXCEPTION ||
                             LastErrorCode == ErrorCode_Messages.XMLERROR_SERVER_DOWN)
                    {
                        break;
                    }

                    if (param.ssl.CanRead)
                    {
                        // Check for valid Internet so that no mail is lost because of a network issue
                        if (!InternetConnectionCheck())
                        {
                            break;
                        }

                        // Blocks until some data arrives or the two-minute ReadTimeout throws. One
                        // call can return any amount up to size.
                        bytesRead = param.ssl.Read(data, 0, size);
                    }

                    // For a read-only call (no command), the chunk just read is dropped before it
                    // is appended, so DownloadingString ends up empty.
                    if (!param.chkforOK_MSG)
                        break;

                    if (bytesRead > 0)
                    {
                        // Convert to string
                        str = System.Text.Encoding.UTF8.GetString(data, 0, bytesRead);
                        objStringBuild.Append(str);
                        // This check runs on the accumulated text after the chunk is appended,
                        // unlike the per-chunk marker checks below.
                        if (IsTaggedReplyEnd(param, objStringBuild)) break;
                        // A chunk with a line starting "+OK" ends the reply. Each end marker is matched
                        // within a single chunk, so a marker split across two reads is not seen
                        // and the loop keeps reading.
                        if (!System.Text.RegularExpressions.Regex.IsMatch(str, "(^|\r\n)\\+OK"))
                        {
                            if (param.command.Equals(@"date\r\n") && (str.Contains("Mon,") || str.Contains("Tue,")))
                                break;

                            // The matches are case-sensitive, which is why both SELECT spellings
                            // are listed. These markers only stop the read and change no flag.
                            if (str.Contains("AUTHENTICATE failed"))
                                break;

                            if (str.Contains("A01 LOGIN failed"))
                                break;

                            if (str.Contains("A004 LOGOUT"))
                                break;

                            if (str.Contains("NO Invalid Credentials"))
                                break;

                            if (str.Contains("A01 SELECT completed"))
                                break;

                            if (str.Contains("A01 SELECT Completed"))
                                break;

                            // Clearing result stops the file write, so the error text is stored in
                            // DownloadingString instead.
                            if (str.Contains("NO Resource limit exceeded. Please try again later") ||
                                str.Contains("could not acquire MailBox, mail account"))
                            {
                                m_objLogFile.LogError(CLASS_NAME, "Error occurs while fetching the email", str);
                                param.result = false;
                                break;
                            }

                            // A BAD status line (tagged or untagged) ends the read and marks the
                            // mail as not proper; the letters inside message content do not.
                            if (System.Text.RegularExpressions.Regex.IsMatch(str, "(^|\r\n)\\S+ BAD\\b"))
                            {
                                m_objLogFile.LogError(CLASS_NAME, "Error occurs while fetching the email", str);
                                // With isMailProper false, the reply is not appended to the file
                                // and goes to DownloadingString instead.
                                param.isMailProper = false;
                                break;
                            }

                            // "BYE" is a plain substring test, so those letters anywhere in the
                            // chunk also end the read and mark the connection for closing.
                            if (str.Contains("BYE") || str.Contains("IwsConnector::IwsConnector: failed to connect to AtMail: -1"))
                            {
                                m_objLogFile.LogError(CLASS_NAME, "Error occurs while fetching the email", str);
                                param.isForceFullyCloseConnection = true;
                                param.isMailProper = false;
                                break;
                            }

                            if (str.Contains("NO Folder Invalid"))
                            {
                                break;
                            }
                        }
                        else
                        {
                            // Exit the loop
                            break;
                        }
                    }
                    else
                    {
                        // SslStream.Read returns 0 at the end of the stream. While the client
                        // still reports itself connected, each zero-byte read adds to a counter
                        // kept in a field. Within this method that counter is reset only when it
                        // reaches DETECT_BAD_DATA_ATTEMPT_COUNT, so counts carry over from one
                        // call to the next.
                        if (m_tcpClient.Connected &&
                            bytesRead == 0)
                        {
                            m_NumberOf_Zero_Bytes_occur++;

                            if (m_NumberOf_Zero_Bytes_occur >= DETECT_BAD_DATA_ATTEMPT_COUNT)
                            {
                                m_objLogFile.LogError(CLASS_NAME, strFunName + objStringBuild.ToString(), "");
                                m_objLogFile.LogError(CLASS_NAME, strFunName + param.command.ToString() + ", UID => " + param.f_uid.ToString(), "");
                                m_NumberOf_Zero_Bytes_occur = 0;
                                m_objLogFile.LogError(CLASS_NAME, strFunName + " else if() BadData_Collected from Loop -> Hence closing connection", "");

                                // Reset the negation
                                param.isMailProper = false;
                                break;
                            }
                        }
                        else
                        {
                            // Exit the loop
                            break;
                        }
                    }
                    // Zeroes the whole buffer before the next read, although only the first
                    // bytesRead bytes of a read are ever decoded.
                    System.Array.Clear(data, 0, data.Length);
                } // while (param.ssl.CanRead)

                // Check flag
                if (param.bAppendDataTofile && param.isMailProper && param.result)
                {
                    // Only the first marker found, in this order, is removed, and only its last
                    // occurrence. Example: "…body\r\nTRNET0 OK FETCH completed" keeps " OK FETCH
                    // completed" after the body.
                    if (objStringBuild.ToString().Contains("TRNET0"))
                        objStringBuild.Remove(objStringBuild.ToString().LastIndexOf("TRNET0"), "TRNET0".Length);
                    else if (objStringBuild.ToString().Contains("TNM0"))
                        objStringBuild.Remove(objStringBuild.ToString().LastIndexOf("TNM0"), "TNM0".Length);
                    else if (objStringBuild.ToString().Contains("+OK"))
                        objStringBuild.Remove(objStringBuild.ToString().LastIndexOf("+OK"), "+OK".Length);

                    // Replace start
                    if (objStringBuild.ToString().Contains("$^insert_ISONumber^"))
                        objStringBuild.Replace("$^insert_ISONumber^", "");
                    // Replace end

                    try
                    {
                        // If the directory cannot be made, the error is logged, and the
                        // StreamWriter below then throws into the outer catch, which sets result
                        // false and RetryDownloading true.
                        fileInfoObj = new FileInfo(param.fileName);
                        if (!fileInfoObj.Directory.Exists)
                            System.IO.Directory.CreateDirectory(fileInfoObj.Directory.FullName);
                    }
                    catch (Exception e)
                    {
                        m_objLogFile.LogError(CLASS_NAME, strFunName + " Error occurs in stream writer", e);
                    }
                    // Opens in append mode, so each call adds to the end of the file and creates
                    // it if it is missing.
                    writer = new StreamWriter(param.fileName, true);

                    writer.Write(objStringBuild.ToString());
                    // Flush the data from bufffer
                    writer.Flush();
                    writer.BaseStream.Flush();

                    writer.Close();
                    writer.Dispose();
                    fileInfoObj = null;
                    writer = null;

                    // Collect garbage when memory usage exceeds 500 MB
                    if (System.GC.GetTotalMemory(false) / 1024 / 1024 > 500)
                        System.GC.Collect();
                }
                else
                {
                    param.DownloadingString = objStringBuild.ToString();
                }

            }
            catch (Exception e)
            {
                // If the failure comes during the file write, part of the reply may already be in
                // the file. DownloadingString is not updated on this path.
                m_objLogFile.LogError(CLASS_NAME, strFunName, e);
                data = null;
                param.result = false;
                ReadMore = false;
                param.RetryDownloading = true;
            }
            finally
            {
                objStringBuild = null;
                data = null;
                str = null;
                // A writer left open by a failed write releases its file.
                if (writer != null)
                    try { writer.Dispose(); } catch (IOException) { }
                writer = null;
            }
        }

        /// <summary>
        /// Picks the ThrottleValue of the first list entry whose StartTime..EndTime window, both
        /// ends inclusive, contains the current local time. Overlapping windows are therefore
        /// settled by list order. With no matching entry or an empty list, it falls back to
        /// CalculateThrottleValue(0, 0). An exception returns 0.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private int GetThrottleValue()
        {
            int throtVal = 0;
            bool bValueSetBasedOnTime = false;
            try
            {
                m_objLogFile.LogInformation(CLASS_NAME + " GetThrottleValue() [START]");

                if (m_ThrottleValueList != null &&
                    m_ThrottleValueList.Count > 0)
                {
                    foreach (ThrottleEntry throttleEntry in m_ThrottleValueList)
                    {
                        if (throttleEntry.StartTime <= DateTime.Now &&
                            DateTime.Now <= throttleEntry.EndTime)
                        {
                            throtVal = throttleEntry.ThrottleValue;
                            bValueSetBasedOnTime = true;
                            break;
                        }
                    }
                    if (!bValueSetBasedOnTime)
                        // throttle value should be >=100 ms
                        throtVal = CalculateThrottleValue(0, 0);
                }
                else
                    // throttle value should be >=100 ms
                    throtVal = CalculateThrottleValue(0, 0);
            }
            catch (Exception e)
            {
                m_objLogFile.LogError(CLASS_NAME, "GetThrottleValue() Throws", e);
            }

            m_objLogFile.LogInformation(CLASS_NAME + " GetThrottleValue() [END]");

            return throtVal;
        }

        /// <summary>
        /// Decodes IMAP modified UTF-7 names. "&amp;-" becomes "&amp;", and "&amp;…-" is a base64
        /// run of UTF-16 big-endian characters. Example: "&amp;AGE-" decodes the run "AGE" to the
        /// bytes 00 61, giving "a". A string without '&amp;' is returned as it is, even when the
        /// stop flag is set. A null str throws.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public string FromModifiedUTF7String(string str)
        {
            if (!str.Contains("&"))
                return str;

            if (m_bStopProcess)
            {
                LastErrorCode = ErrorCode_Messages.INTERNAL_ERROR;
                return null;
            }

            // get bytes from string
            Byte[] bytes = System.Text.Encoding.UTF8.GetBytes(str);
            StringBuilder sb = new StringBuilder();
            int currentIndex;
            // Each UTF-8 byte is cast to a char on its own, so only ASCII text outside the encoded
            // runs is copied unchanged.
            for (currentIndex = 0; currentIndex < bytes.Length; ++currentIndex)
            {
                if ((Byte)'&' != bytes[currentIndex])
                {
                    // just copy the char
                    sb.Append((char)bytes[currentIndex]);
                }
                else
                {
                    currentIndex += 1;
                    // A trailing '&' throws a FormatException, which this method does not catch.
                    if (bytes.Length <= currentIndex)
                        throw new System.FormatException("Index was outside the bounds of the array.");
                    if ((Byte)'-' == bytes[currentIndex])
                    {
                        sb.Append('&');
                    }
                    else
                    {
                        StringBuilder sbTarget = new StringBuilder();
                        // The run ends at the next '-' or at the end of the text. The for loop's
                        // ++currentIndex then steps past that '-'.
                        while (currentIndex < bytes.Length)
                        {
                            if ((Byte)'-' == bytes[currentIndex])
                            {
                                break;
                            }
                            else
                            {
                                sbTarget.Append((char)bytes[currentIndex]);
                                currentIndex += 1;
                            }
                        }
                        sb.Append(FromModifiedUTF7(sbTarget.ToString()));
                    }
                }
            }
            return sb.ToString();
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private string FromModifiedUTF7(string str)
        {
            // "UTF-7 -- A Mail-Safe Tranformation Format of Unicode" (RFC 2152)
            System.Text.Encoding unicode = System.Text.Encoding.BigEndianUnicode;
            // Each pair of decoded bytes forms one UTF-16 code unit, high byte first.
            return unicode.GetString(FromModifiedBase64(str));
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        private byte[] FromModifiedBase64(string str)
        {
            // Modified base64 uses ',' where standard base64 uses '/'.
            str = str.Replace(',', '/');
            // Gives the '=' count needed to reach a multiple of 4. A length of 0 mod 4 needs 0, 2
            // needs 2, and 3 needs 1. A length of 1 mod 4 gives 3, which is rejected because a
            // single leftover character cannot form a byte.
            int padding = (4 - (str.Length & 3)) & 3;
            if (padding == 4)
                return System.Convert.FromBase64String(str);
            else if (padding == 3)
                throw new System.FormatException("Index was outside the bounds of the array");
            return System.Convert.FromBase64String(str + new string('=', padding));
        }
    }
}
