/*
 * Keeps one process-wide SQLite connection for the program's database and reads and writes its
 * Login and History tables through it. GetInstance creates the single object under a lock, builds
 * the connection once through GetConnection, and reopens it whenever it is found closed, so
 * callers get an open connection without managing it. Reads go through ReadHistoryRows and the
 * ReadString and ReadInt helpers, which turn database nulls into empty strings and zeros;
 * GetRecentHistory and GetSerialisePath then shape those rows for callers. SaveHistory writes a
 * run by deleting and reinserting its row under the same lock GetInstance uses. Apart from
 * GetInstance, each method here that catches failures logs them through
 * MessageConst.m_ExceptionLogger and does not rethrow.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using MailBackup.Common;

namespace MailBackup.Model
{
    /// <summary>
    /// The program's SQLite database (Constants.DatabasePath): the remembered login (table Login,
    /// one row, both values encrypted by StringCipher with the key "Password") and one History row
    /// per interrupted or finished run. History.DateTime is stored as text in DATE_TIME_FORMAT; a
    /// row is found again by that text.
    /// </summary>
    internal class SqlLiteDataBase
    {
        /// <summary>
        /// Passed to the logger together with each method's name, so a logged error points back to
        /// this class and method.
        /// </summary>
        private const string CLASS_NAME = "SqlLiteDataBase";
        /// <summary>
        /// StringCipher uses this key both when Login values are written and when GetUserNames and
        /// GetUserNamePass decrypt them. If it changes, rows already stored would be decrypted with
        /// a different key than the one they were written with.
        /// </summary>
        internal const string CIPHER_KEY = "Password";
        /// <summary>
        /// SaveHistory writes History.DateTime with this format and ReadHistoryRows parses it back,
        /// both with the invariant culture, so the text round-trips. It keeps whole seconds in
        /// 24-hour form: a time of 14:05:09.750 keeps only its 14:05:09 part, so two saves in the
        /// same second share one key.
        /// </summary>
        internal const string DATE_TIME_FORMAT = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// Created lazily inside GetInstance under m_objLock and kept for the life of the process.
        /// </summary>
        private static SqlLiteDataBase m_objInstance = null;
        /// <summary>
        /// Guards creation in GetInstance and also serialises SaveHistory's delete-and-insert pair.
        /// As a result, a save cannot interleave with another save or with GetInstance reopening
        /// the connection.
        /// </summary>
        private static readonly object m_objLock = new object();

        /// <summary>
        /// Shared by the query methods. GetInstance fills it on first use, and GetConnection
        /// replaces it when asked for a different file. GetUserNamePass, ReadHistoryRows and
        /// SaveHistory use it directly, while ExecuteQuery and GetUserNames take a connection
        /// argument instead.
        /// </summary>
        internal SQLiteConnection m_oSQLiteConnection = null;

        internal string m_CreateLoginTable = "create table if not exists Login(Username TEXT, Password TEXT)";
        /// <summary>
        /// Has no where clause, so it removes every remembered login at once.
        /// </summary>
        internal string m_DeleteFromLogin = "delete from Login";
        /// <summary>
        /// Column order matters: SaveHistory's insert supplies values by position without naming
        /// columns. Any column added or moved here needs a matching parameter in the same position
        /// there. Flags are stored as INT 0 or 1, and IncrementVal is stored as REAL.
        /// </summary>
        internal string m_CreateHistoryTable = "create table if not exists History(Username TEXT, DestinationPath TEXT, DateTime TEXT, Percentage INT, " +
            "EmailCount INT, CalendarCount INT, ContactCount INT, DocumentCount INT, TasksCount INT, NotesCount INT, ExportType INT, " +
            "LastEmailID TEXT, LastCalendarID TEXT, LastContactID TEXT, LastDocumentID TEXT, LastTaskID TEXT, LastNotesID TEXT, " +
            "IsEmailSelect INT, IsCalendarSelect INT, IsContactSelect INT, IsDocumentSelect INT, IsTaskSelect INT, IsNotesSelect INT, " +
            "IncrementVal REAL, IsDeleteAfterDownload INT, IsIncremental INT, DeserializePath TEXT)";

        /// <summary>
        /// Private, so GetInstance is the only way to obtain an object.
        /// </summary>
        private SqlLiteDataBase()
        {
        }

        /// <summary>
        /// The single instance, with m_oSQLiteConnection open on Constants.DatabasePath.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static SqlLiteDataBase GetInstance()
        {
            lock (m_objLock)
            {
                if (m_objInstance == null)
                    m_objInstance = new SqlLiteDataBase();
                // Because of the ??, GetConnection runs only while no connection exists, so the
                // database path is resolved once. OpenConnection still runs on every request, so a
                // connection closed in between is reopened. If GetConnection failed and returned
                // null, OpenConnection does nothing and the caller receives an instance without a
                // connection.
                m_objInstance.OpenConnection(m_objInstance.m_oSQLiteConnection ?? m_objInstance.GetConnection(Constants.DatabasePath));
                return m_objInstance;
            }
        }

        /// <summary>
        /// Connection to the database file at p_strPath (created when missing); it becomes
        /// m_oSQLiteConnection.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal SQLiteConnection GetConnection(string p_strPath)
        {
            try
            {
                // Normalising both sides to full paths lets a relative and an absolute spelling of
                // the same file match, compared case-insensitively.
                string f_strFullPath = Path.GetFullPath(p_strPath);
                // Reuses the current connection when it already points at this file, so repeated
                // calls do not replace it.
                if (m_oSQLiteConnection != null && string.Equals(Path.GetFullPath(m_oSQLiteConnection.FileName ?? string.Empty), f_strFullPath, StringComparison.OrdinalIgnoreCase))
                    return m_oSQLiteConnection;
                // CreateFile makes an empty database file. Tables appear later through
                // create-if-not-exists statements such as m_CreateHistoryTable.
                if (!File.Exists(f_strFullPath))
                    SQLiteConnection.CreateFile(f_strFullPath);
                // The new connection starts closed; opening it is left to OpenConnection.
                m_oSQLiteConnection = new SQLiteConnection("Data Source=" + f_strFullPath);
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError(CLASS_NAME, "GetConnection", ex);
            }
            // After a failure the field keeps its previous value, which may be null, and that
            // value is what gets returned.
            return m_oSQLiteConnection;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void OpenConnection(SQLiteConnection p_Connection)
        {
            try
            {
                // Skips null and already-open connections, so calling this on every GetInstance
                // does no work once the connection is open.
                if (p_Connection != null && p_Connection.State != ConnectionState.Open)
                    p_Connection.Open();
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError(CLASS_NAME, "OpenConnection", ex);
            }
        }

        /// <summary>
        /// Runs a statement; returns the rows changed, or -1 on error.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int ExecuteQuery(string p_strQuery, SQLiteConnection p_Connection)
        {
            try
            {
                // ExecuteNonQuery reports the number of rows changed.
                using (SQLiteCommand f_Command = new SQLiteCommand(p_strQuery, p_Connection))
                    return f_Command.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError(CLASS_NAME, "ExecuteQuery", ex);
                // Returning -1 lets callers tell a failed statement apart from one that changed
                // zero rows.
                return -1;
            }
        }

        /// <summary>
        /// Decrypted user names of the Login rows the query selects.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal List<string> GetUserNames(string p_strQuery, SQLiteConnection p_Connection)
        {
            List<string> f_LstNames = new List<string>();
            try
            {
                using (SQLiteCommand f_Command = new SQLiteCommand(p_strQuery, p_Connection))
                using (SQLiteDataReader f_Reader = f_Command.ExecuteReader())
                {
                    // Each selected row adds one name, in reader order. If decryption fails
                    // part-way, the loop ends and the names already read are still returned.
                    while (f_Reader.Read())
                        f_LstNames.Add(StringCipher.Decrypt(ReadString(f_Reader, "Username"), CIPHER_KEY));
                }
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError(CLASS_NAME, "GetUserNames", ex);
            }
            return f_LstNames;
        }

        /// <summary>
        /// [user name, password] of the first Login row the query selects (decrypted); empty when
        /// there is none.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal List<string> GetUserNamePass(string p_strQuery)
        {
            List<string> f_LstValues = new List<string>();
            try
            {
                using (SQLiteCommand f_Command = new SQLiteCommand(p_strQuery, m_oSQLiteConnection))
                using (SQLiteDataReader f_Reader = f_Command.ExecuteReader())
                {
                    // Reads only the first row, even when the query selects more.
                    if (f_Reader.Read())
                    {
                        f_LstValues.Add(StringCipher.Decrypt(ReadString(f_Reader, "Username"), CIPHER_KEY));
                        f_LstValues.Add(StringCipher.Decrypt(ReadString(f_Reader, "Password"), CIPHER_KEY));
                    }
                }
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError(CLASS_NAME, "GetUserNamePass", ex);
                // Prevents returning a one-element list when the user name decrypted but the
                // password did not. Callers therefore always see a count of 0 or 2.
                f_LstValues.Clear();
            }
            return f_LstValues;
        }

        /// <summary>
        /// History rows the query selects.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal List<History> GetRecentHistory(string p_strQuery)
        {
            List<History> f_LstHistory = new List<History>();
            try
            {
                // Copies each row field by field into a History. DeserializePath is not copied
                // here; callers that need it use GetSerialisePath.
                foreach (HistoryDetails f_Row in ReadHistoryRows(p_strQuery))
                {
                    History f_History = new History();
                    f_History.UserName = f_Row.m_strUserName;
                    f_History.DestinationPath = f_Row.m_strDestPath;
                    f_History.DateTime = f_Row.m_DateTime;
                    f_History.Percentage = f_Row.m_iPer;
                    f_History.EmailCount = f_Row.m_iEmailCount;
                    f_History.CalendarCount = f_Row.m_iCalCount;
                    f_History.ContactCount = f_Row.m_iContCount;
                    f_History.DocumentCount = f_Row.m_iDocCount;
                    f_History.TasksCount = f_Row.m_iTaskCount;
                    f_History.NotesCount = f_Row.m_iNotesCount;
                    f_History.ExportType = f_Row.m_ExportType;
                    f_History.LastEmailID = f_Row.m_LastEmailID;
                    f_History.LastCalendarID = f_Row.m_LastCalendarId;
                    f_History.LastContactID = f_Row.m_LastContactId;
                    f_History.LastDocumentID = f_Row.m_LastDocumentId;
                    f_History.LastTaskID = f_Row.m_LastTasksId;
                    f_History.LastNotesID = f_Row.m_LastNotesId;
                    f_History.IsEmailSelect = f_Row.m_IsMailSelect;
                    f_History.IsCalendarSelect = f_Row.m_IsCalendarSelect;
                    f_History.IsContactSelect = f_Row.m_IsContactSelect;
                    f_History.IsDocumentSelect = f_Row.m_IsDocSelect;
                    f_History.IsTaskSelect = f_Row.m_IsTasksSelect;
                    f_History.IsNotesSelect = f_Row.m_IsNotesSelect;
                    f_History.IncrementVal = f_Row.m_fIncrementVal;
                    f_History.IsIncremental = f_Row.IsIncremental;
                    f_LstHistory.Add(f_History);
                }
            }
            catch (Exception ex)
            {
                // A failure inside ReadHistoryRows gives an empty list, because that method hands
                // back its rows only after reading all of them.
                MessageConst.m_ExceptionLogger.LogError(CLASS_NAME, "GetRecentHistory", ex);
            }
            return f_LstHistory;
        }

        /// <summary>
        /// The first History row the query selects as a HistoryDetails, or null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal object GetSerialisePath(string p_strQuery)
        {
            try
            {
                // Returned as object, so callers must cast it to HistoryDetails. Its
                // m_strDeserializePath holds the path SaveHistory stored with the row.
                List<HistoryDetails> f_LstRows = ReadHistoryRows(p_strQuery);
                if (f_LstRows.Count > 0)
                    return f_LstRows[0];
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError(CLASS_NAME, "GetSerialisePath", ex);
            }
            return null;
        }

        /// <summary>
        /// Stores the run as a History row (replacing the row of the same user and time) with the
        /// path of the saved reader state. A record without a time gets the current time.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool SaveHistory(History p_History, string p_strDeserializePath)
        {
            try
            {
                lock (m_objLock)
                {
                    // Creates History on the first save. Its result is not checked, so a failure
                    // here surfaces as the insert below failing.
                    ExecuteQuery(m_CreateHistoryTable, m_oSQLiteConnection);
                    // ReadHistoryRows also yields DateTime.MinValue when stored text fails to
                    // parse, so such a record is saved under a fresh time. This assignment changes
                    // the caller's History object as well.
                    if (p_History.DateTime == DateTime.MinValue)
                        p_History.DateTime = DateTime.Now;
                    // Lower-casing makes the key independent of case: a user given as ABC is
                    // stored as abc, and each replaces the other's row at the same time.
                    string f_strUser = (p_History.UserName ?? string.Empty).ToLower();
                    string f_strDateTime = p_History.DateTime.ToString(DATE_TIME_FORMAT, CultureInfo.InvariantCulture);
                    // Deleting first turns a second save of the same user and second into an
                    // overwrite rather than a duplicate row.
                    using (SQLiteCommand f_Command = new SQLiteCommand("delete from History where Username=@Username and DateTime=@DateTime", m_oSQLiteConnection))
                    {
                        f_Command.Parameters.AddWithValue("@Username", f_strUser);
                        f_Command.Parameters.AddWithValue("@DateTime", f_strDateTime);
                        f_Command.ExecuteNonQuery();
                    }
                    // Its 27 parameters must follow m_CreateHistoryTable's column order exactly,
                    // because no column list is given.
                    using (SQLiteCommand f_Command = new SQLiteCommand("insert into History values(@Username, @DestinationPath, @DateTime, @Percentage, " +
                        "@EmailCount, @CalendarCount, @ContactCount, @DocumentCount, @TasksCount, @NotesCount, @ExportType, " +
                        "@LastEmailID, @LastCalendarID, @LastContactID, @LastDocumentID, @LastTaskID, @LastNotesID, " +
                        "@IsEmailSelect, @IsCalendarSelect, @IsContactSelect, @IsDocumentSelect, @IsTaskSelect, @IsNotesSelect, " +
                        "@IncrementVal, @IsDeleteAfterDownload, @IsIncremental, @DeserializePath)", m_oSQLiteConnection))
                    {
                        SQLiteParameterCollection f_Params = f_Command.Parameters;
                        f_Params.AddWithValue("@Username", f_strUser);
                        f_Params.AddWithValue("@DestinationPath", p_History.DestinationPath);
                        f_Params.AddWithValue("@DateTime", f_strDateTime);
                        f_Params.AddWithValue("@Percentage", p_History.Percentage);
                        f_Params.AddWithValue("@EmailCount", p_History.EmailCount);
                        f_Params.AddWithValue("@CalendarCount", p_History.CalendarCount);
                        f_Params.AddWithValue("@ContactCount", p_History.ContactCount);
                        f_Params.AddWithValue("@DocumentCount", p_History.DocumentCount);
                        f_Params.AddWithValue("@TasksCount", p_History.TasksCount);
                        f_Params.AddWithValue("@NotesCount", p_History.NotesCount);
                        f_Params.AddWithValue("@ExportType", p_History.ExportType);
                        f_Params.AddWithValue("@LastEmailID", p_History.LastEmailID);
                        f_Params.AddWithValue("@LastCalendarID", p_History.LastCalendarID);
                        f_Params.AddWithValue("@LastContactID", p_History.LastContactID);
                        f_Params.AddWithValue("@LastDocumentID", p_History.LastDocumentID);
                        f_Params.AddWithValue("@LastTaskID", p_History.LastTaskID);
                        f_Params.AddWithValue("@LastNotesID", p_History.LastNotesID);
                        // Booleans are stored as 1 or 0; ReadHistoryRows treats any non-zero value
                        // as true.
                        f_Params.AddWithValue("@IsEmailSelect", p_History.IsEmailSelect ? 1 : 0);
                        f_Params.AddWithValue("@IsCalendarSelect", p_History.IsCalendarSelect ? 1 : 0);
                        f_Params.AddWithValue("@IsContactSelect", p_History.IsContactSelect ? 1 : 0);
                        f_Params.AddWithValue("@IsDocumentSelect", p_History.IsDocumentSelect ? 1 : 0);
                        f_Params.AddWithValue("@IsTaskSelect", p_History.IsTaskSelect ? 1 : 0);
                        f_Params.AddWithValue("@IsNotesSelect", p_History.IsNotesSelect ? 1 : 0);
                        f_Params.AddWithValue("@IncrementVal", p_History.IncrementVal);
                        f_Params.AddWithValue("@IsDeleteAfterDownload", p_History.IsDeleteAfterDownload ? 1 : 0);
                        f_Params.AddWithValue("@IsIncremental", p_History.IsIncremental ? 1 : 0);
                        f_Params.AddWithValue("@DeserializePath", p_strDeserializePath);
                        // True only when exactly one row was inserted; the delete's count does not
                        // affect the result.
                        return f_Command.ExecuteNonQuery() == 1;
                    }
                }
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError(CLASS_NAME, "SaveHistory", ex);
                return false;
            }
        }

        #region Row reading
        /// <summary>
        /// Runs the query on the shared connection and reads every row by column name, so the query
        /// must return every column named below. Exceptions are not caught here; GetRecentHistory
        /// and GetSerialisePath catch and log them.
        /// </summary>
        private List<HistoryDetails> ReadHistoryRows(string p_strQuery)
        {
            List<HistoryDetails> f_LstRows = new List<HistoryDetails>();
            using (SQLiteCommand f_Command = new SQLiteCommand(p_strQuery, m_oSQLiteConnection))
            using (SQLiteDataReader f_Reader = f_Command.ExecuteReader())
            {
                while (f_Reader.Read())
                {
                    HistoryDetails f_Row = new HistoryDetails();
                    f_Row.m_strUserName = ReadString(f_Reader, "Username");
                    f_Row.m_strDestPath = ReadString(f_Reader, "DestinationPath");
                    f_Row.m_strDeserializePath = ReadString(f_Reader, "DeserializePath");
                    // When the text does not match DATE_TIME_FORMAT, TryParseExact sets the field
                    // to DateTime.MinValue instead of throwing. SaveHistory later treats that
                    // value as having no time.
                    DateTime.TryParseExact(ReadString(f_Reader, "DateTime"), DATE_TIME_FORMAT, CultureInfo.InvariantCulture, DateTimeStyles.None, out f_Row.m_DateTime);
                    f_Row.m_iPer = ReadInt(f_Reader, "Percentage");
                    f_Row.m_iEmailCount = ReadInt(f_Reader, "EmailCount");
                    f_Row.m_iCalCount = ReadInt(f_Reader, "CalendarCount");
                    f_Row.m_iContCount = ReadInt(f_Reader, "ContactCount");
                    f_Row.m_iDocCount = ReadInt(f_Reader, "DocumentCount");
                    f_Row.m_iTaskCount = ReadInt(f_Reader, "TasksCount");
                    f_Row.m_iNotesCount = ReadInt(f_Reader, "NotesCount");
                    f_Row.m_ExportType = ReadInt(f_Reader, "ExportType");
                    f_Row.m_LastEmailID = ReadString(f_Reader, "LastEmailID");
                    f_Row.m_LastCalendarId = ReadString(f_Reader, "LastCalendarID");
                    f_Row.m_LastContactId = ReadString(f_Reader, "LastContactID");
                    f_Row.m_LastDocumentId = ReadString(f_Reader, "LastDocumentID");
                    f_Row.m_LastTasksId = ReadString(f_Reader, "LastTaskID");
                    f_Row.m_LastNotesId = ReadString(f_Reader, "LastNotesID");
                    f_Row.m_IsMailSelect = ReadInt(f_Reader, "IsEmailSelect") != 0;
                    f_Row.m_IsCalendarSelect = ReadInt(f_Reader, "IsCalendarSelect") != 0;
                    f_Row.m_IsContactSelect = ReadInt(f_Reader, "IsContactSelect") != 0;
                    f_Row.m_IsDocSelect = ReadInt(f_Reader, "IsDocumentSelect") != 0;
                    f_Row.m_IsTasksSelect = ReadInt(f_Reader, "IsTaskSelect") != 0;
                    f_Row.m_IsNotesSelect = ReadInt(f_Reader, "IsNotesSelect") != 0;
                    // SQLite returns REAL as a double, which is narrowed to float here; a null
                    // becomes 0.
                    f_Row.m_fIncrementVal = f_Reader["IncrementVal"] is DBNull ? 0 : Convert.ToSingle(f_Reader["IncrementVal"], CultureInfo.InvariantCulture);
                    f_Row.IsIncremental = ReadInt(f_Reader, "IsIncremental") != 0;
                    f_LstRows.Add(f_Row);
                }
            }
            return f_LstRows;
        }

        /// <summary>
        /// A database null becomes an empty string, so string fields filled by this helper are
        /// never null. Other values are converted with the invariant culture.
        /// </summary>
        private static string ReadString(IDataRecord p_Record, string p_strColumn)
        {
            object f_Value = p_Record[p_strColumn];
            return f_Value is DBNull ? string.Empty : Convert.ToString(f_Value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A null becomes 0, which reads as false for the flag columns and as none for the counts.
        /// A stored value outside the Int32 range makes Convert.ToInt32 throw, and that exception
        /// passes to the caller's catch.
        /// </summary>
        private static int ReadInt(IDataRecord p_Record, string p_strColumn)
        {
            object f_Value = p_Record[p_strColumn];
            return f_Value is DBNull ? 0 : Convert.ToInt32(f_Value, CultureInfo.InvariantCulture);
        }
        #endregion
    }
}
