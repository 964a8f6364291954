/*
 * Records, per folder path and output format, which mail UIDs have been saved, in a SQLite file. A
 * caller creates the file with CreateDatabase, then calls GetConnection and OpenConnection, then
 * both create-table methods, and only then inserts or queries. Every statement uses the connection
 * from the last GetConnection call and runs under one static lock. Every error is logged and
 * swallowed, so a failed query returns the UIDs read so far.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Runtime.CompilerServices;
using MailBackup.Common;

namespace MailBackup.Model
{
    /// <summary>
    /// SQLite database of the mails already saved, for incremental backups: table FolderPath
    /// (ID, Path) and one table UID_&lt;WriterType&gt; (FolderID, UID) per output format.
    /// </summary>
    internal class IncrementalBKPManager
    {
        private const string CLASS_NAME = "IncrementalBKPManager";
        /// <summary>
        /// Static, so all instances and threads share it, which serializes statements even across
        /// separate connections.
        /// </summary>
        private static readonly object m_objLock = new object();
        private SQLiteConnection m_objConnection = null;

        /// <summary>
        /// Creates the database file p_strName.db in p_strFolder when missing; returns its path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string CreateDatabase(string p_strName, string p_strFolder)
        {
            string f_strPath = Path.Combine(p_strFolder, p_strName + ".db");
            try
            {
                // An existing file is kept with its recorded UIDs; this method only ever creates
                // the file, never clears it.
                if (!File.Exists(f_strPath))
                    SQLiteConnection.CreateFile(f_strPath);
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError(CLASS_NAME, "CreateDatabase", ex);
            }
            return f_strPath;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal SQLiteConnection GetConnection(string p_strPath)
        {
            // Replaces the stored connection without opening it; OpenConnection must follow before
            // any statement runs.
            m_objConnection = new SQLiteConnection("Data Source=" + p_strPath);
            return m_objConnection;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void OpenConnection()
        {
            try
            {
                if (m_objConnection.State != ConnectionState.Open)
                    m_objConnection.Open();
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError(CLASS_NAME, "OpenConnection", ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void createFolderPathTable()
        {
            // Path is UNIQUE, so each folder path gets exactly one ID, which the UID tables refer
            // to.
            Execute("create table if not exists FolderPath(ID INTEGER PRIMARY KEY AUTOINCREMENT, Path TEXT UNIQUE)", null);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void createUIDTables()
        {
            // One table per WriterType value, named by UidTable; the UNIQUE pair lets a UID be
            // recorded once per folder in each format.
            foreach (WriterType f_enmType in Enum.GetValues(typeof(WriterType)))
                Execute("create table if not exists " + UidTable(f_enmType) + "(FolderID INTEGER, UID TEXT, UNIQUE(FolderID, UID))", null);
        }

        /// <summary>
        /// Records each (folder path, UID) pair as saved in the given format.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void InsertFolderTableRecords(Dictionary<string, string> p_DicPathToUid, WriterType p_enmWriterType)
        {
            // The lock is taken per statement, not for the pair; a dictionary keyed by path
            // carries one UID per folder in each call.
            foreach (KeyValuePair<string, string> f_Pair in p_DicPathToUid)
            {
                Dictionary<string, object> f_Params = new Dictionary<string, object>();
                f_Params.Add("@Path", f_Pair.Key);
                f_Params.Add("@UID", f_Pair.Value);
                // For the pair ("Inbox", "42") this adds the path Inbox to FolderPath, say as ID
                // 1; a path already there keeps its row.
                Execute("insert or ignore into FolderPath(Path) values(@Path)", f_Params);
                // The select turns the path into its ID, so the row becomes (1, "42") in UID_T for
                // writer type T. A pair already there is ignored, and if the path row is missing,
                // nothing is inserted.
                Execute("insert or ignore into " + UidTable(p_enmWriterType) + "(FolderID, UID) select ID, @UID from FolderPath where Path=@Path", f_Params);
            }
        }

        /// <summary>
        /// UIDs saved in the given format for the folder path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal List<string> GetGivenFolderPathUIDs(string p_strFolderPath, WriterType p_enmWriterType)
        {
            List<string> f_LstUids = new List<string>();
            try
            {
                lock (m_objLock)
                {
                    // Matches on the exact path text, so a path that was never inserted gives an
                    // empty list.
                    using (SQLiteCommand f_Command = new SQLiteCommand("select u.UID from " + UidTable(p_enmWriterType) + " u join FolderPath f on f.ID=u.FolderID where f.Path=@Path", m_objConnection))
                    {
                        f_Command.Parameters.AddWithValue("@Path", p_strFolderPath);
                        using (SQLiteDataReader f_Reader = f_Command.ExecuteReader())
                        {
                            while (f_Reader.Read())
                                f_LstUids.Add(Convert.ToString(f_Reader[0]));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError(CLASS_NAME, "GetGivenFolderPathUIDs", ex);
            }
            return f_LstUids;
        }

        private static string UidTable(WriterType p_enmWriterType)
        {
            // The enum name becomes part of the table name, so renaming a WriterType value points
            // to a new, empty table.
            return "UID_" + p_enmWriterType.ToString();
        }

        private void Execute(string p_strQuery, Dictionary<string, object> p_Params)
        {
            try
            {
                lock (m_objLock)
                {
                    using (SQLiteCommand f_Command = new SQLiteCommand(p_strQuery, m_objConnection))
                    {
                        // Parameters are bound by name, so the path and UID are never spliced into
                        // the SQL text.
                        if (p_Params != null)
                            foreach (KeyValuePair<string, object> f_Param in p_Params)
                                f_Command.Parameters.AddWithValue(f_Param.Key, f_Param.Value);
                        f_Command.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageConst.m_ExceptionLogger.LogError(CLASS_NAME, "Execute", ex);
            }
        }
    }
}
