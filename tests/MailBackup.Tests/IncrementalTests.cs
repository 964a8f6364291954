/*
 * Tests Manager's incremental record by calling its private methods through reflection, the same
 * way an EML export success and the next run's folder lookup reach them. Each step builds a new
 * Manager with EML selected. The test then expects records written through one instance to be
 * found through a later one. A GUID in each folder name keeps the keys of different tests and runs
 * apart.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using MailBackup.Common;
using MailBackup.Presenter;
using TORTEZA.SysMessagingItems;
using TORTEZA.Writer;
using Xunit;

namespace MailBackup.Tests
{
    /// <summary>
    /// Manager's incremental record (an EML export success, as WritingManager raises it) and the
    /// lookup FolderwiseDownload makes with the folder key "mailbox\folder" (no leading or trailing "\").
    /// </summary>
    public class IncrementalTests
    {
        [Fact]
        public void ExportedUidsAreFoundByTheNextRunUnderTheFolderKey()
        {
            string folder = "Work" + Guid.NewGuid().ToString("N");
            Record(NewEmlManager(), "\\\\tester@hotmail.com\\" + folder + "\\", "57-READ");
            Record(NewEmlManager(), "\\\\tester@hotmail.com\\" + folder + "\\", "58-UNREAD");

            Assert.Equal(new[] { "57-READ", "58-UNREAD" }, Lookup(NewEmlManager(), "tester@hotmail.com\\" + folder));
            // A different folder key still gets an entry in the returned dictionary, but its list
            // is empty.
            Assert.Empty(Lookup(NewEmlManager(), "tester@hotmail.com\\INBOX" + folder));
        }

        [Fact]
        public void PathWithOneLeadingBackslashIsStoredUnderTheKeyTheLookupUses()
        {
            string folder = "Inbox" + Guid.NewGuid().ToString("N");
            // One leading backslash, "\Inbox…", must also end up under the bare key "Inbox…".
            Record(NewEmlManager(), "\\" + folder, "7-READ");
            Assert.Equal(new[] { "7-READ" }, Lookup(NewEmlManager(), folder));
        }

        private static Manager NewEmlManager()
        {
            Manager manager = new Manager();
            // The EML option is switched on before InitIncrementalManager runs, so the record is
            // set up as for an EML export.
            HistoryTests.Field<Filter>(manager, "m_ObjFilter").f_bisRBEML = true;
            Invoke(manager, "InitIncrementalManager");
            return manager;
        }

        private static void Record(Manager p_Manager, string p_strFolderPath, string p_strMailId)
        {
            // The lookup returns the last part of the MailID, such as "57-READ", not the full
            // unique id.
            ItemInfo item = new ItemInfo { FolderPath = p_strFolderPath, Subject = "s", Type = ItemType.Mail, ReaderID = "IMAP",
                ExportedEntryID = new MailID("IMAP", "tester@hotmail.com", "1", p_strMailId).GetUniqueID() };
            Invoke(p_Manager, "AddCompletedRecordinDataBase", item);
        }

        private static List<string> Lookup(Manager p_Manager, string p_strKey)
        {
            // IsIncremental is static, so it is saved here and put back in the finally block.
            bool wasIncremental = Constants.IsIncremental;
            Constants.IsIncremental = true;
            try
            {
                // The dictionary indexer throws KeyNotFoundException if the method returned no
                // entry for the key.
                return ((Dictionary<string, List<string>>)Invoke(p_Manager, "M_ObjReaderMang_eGetDownloadedUIDListForFolder", p_strKey))[p_strKey];
            }
            finally
            {
                Constants.IsIncremental = wasIncremental;
            }
        }

        private static object Invoke(Manager p_Manager, string p_strMethod, params object[] p_Args)
        {
            // A wrong method name makes GetMethod return null, and the test then fails with
            // NullReferenceException; exceptions thrown inside the method arrive wrapped in
            // TargetInvocationException.
            return typeof(Manager).GetMethod(p_strMethod, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(p_Manager, p_Args);
        }
    }
}
