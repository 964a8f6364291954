/*
 * Tests the calendar, contact, task, note and document backups. xUnit creates a new instance for
 * each test, so the constructor writes the account folder every time: two calendar items, two
 * contacts, one task, one note and two documents under Drive/Reports. Dispose deletes that folder
 * and turns vCard merging off again. Run signs in, authenticates for Exchange and Graph through
 * the login presenter, and selects all five categories with no mail folders. It then runs
 * ScanFolderList on a pool thread and keeps the last count reported for each DOWNLOAD_TYPE. Each
 * OnDownloadFolder event is passed on as a step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MailBackup.Common;
using MailBackup.Model;
using MailBackup.Presenter;
using MailBackup.View;
using Xunit;

namespace MailBackup.Tests
{
    /// <summary>
    /// Calendar, contacts, tasks, notes and documents through Manager and ReadingManager, after
    /// the sign-in that sets the Exchange and Graph services; the account's data is the folder
    /// the ACCOUNT_DATA_FOLDER setting names.
    /// </summary>
    public class CategoryTests : IClassFixture<ImapMailbox>, IDisposable
    {
        /// <summary>
        /// The folder sits under the test assembly's directory and is deleted whole in Dispose.
        /// </summary>
        private static readonly string ACCOUNT = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AccountData");

        public CategoryTests()
        {
            Item("Calendar", "Team meeting.ics", "BEGIN:VCALENDAR\r\nBEGIN:VEVENT\r\nSUMMARY:Team meeting\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n");
            Item("Calendar", "Dentist.ics", "BEGIN:VCALENDAR\r\nBEGIN:VEVENT\r\nSUMMARY:Dentist\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n");
            Item("Contacts", "Ann Lee.vcf", "BEGIN:VCARD\r\nVERSION:3.0\r\nFN:Ann Lee\r\nEND:VCARD\r\n");
            // Unlike the other items, this card has no line break after END:VCARD.
            Item("Contacts", "Bob Roe.vcf", "BEGIN:VCARD\r\nVERSION:3.0\r\nFN:Bob Roe\r\nEND:VCARD");
            Item("Tasks", "Pay bills.eml", "Subject: Pay bills\r\n\r\nBefore Friday.\r\n");
            Item("Notes", "Ideas.eml", "Subject: Ideas\r\n\r\nA note.\r\n");
            // Files under Drive are expected under Documents at the destination, as the assertion
            // on Documents/Reports shows.
            Item("Drive/Reports", "q1.txt", "first quarter");
            Item("Drive/Reports", "q2.txt", "second quarter");
        }

        public void Dispose()
        {
            Directory.Delete(ACCOUNT, true);
            // isVcardMerge is static, so it is reset here and a merge set by one test cannot
            // change the next one.
            Common.Common.isVcardMerge = false;
        }

        [Fact]
        public void EachCategoryIsWrittenUnderTheDestinationAndCounted()
        {
            Dictionary<DOWNLOAD_TYPE, int> counts = new Dictionary<DOWNLOAD_TYPE, int>();
            int steps = 0;
            string dest = Run(false, counts, () => steps++);

            Assert.Equal(new[] { "Dentist.ics", "Team meeting.ics" }, Names(dest, "Calendar"));
            Assert.Contains("SUMMARY:Dentist", File.ReadAllText(Path.Combine(dest, "Calendar", "Dentist.ics")));
            Assert.Equal(new[] { "Ann Lee.vcf", "Bob Roe.vcf" }, Names(dest, "Contacts"));
            Assert.Equal("Before Friday.", MimeKit.MimeMessage.Load(Path.Combine(dest, "Tasks", "Pay bills.eml")).TextBody.Trim());
            Assert.Equal(new[] { "Ideas.eml" }, Names(dest, "Notes"));
            // The subfolder Reports is kept under Documents; only Drive is renamed.
            Assert.Equal(new[] { "q1.txt", "q2.txt" }, Names(dest, "Documents/Reports"));
            Assert.Equal("second quarter", File.ReadAllText(Path.Combine(dest, "Documents", "Reports", "q2.txt")));
            // Because each OnItemFound event overwrites its type's entry, these are the last
            // counts reported, for example CALENDER 2 for the two .ics files.
            Assert.Equal(new Dictionary<DOWNLOAD_TYPE, int> { { DOWNLOAD_TYPE.CALENDER, 2 }, { DOWNLOAD_TYPE.CONTACT, 2 }, { DOWNLOAD_TYPE.TASK, 1 },
                { DOWNLOAD_TYPE.NOTES, 1 }, { DOWNLOAD_TYPE.DOCUMENT, 2 } }, counts);
            // Calendar, contacts and documents are the steps the progress counts.
            Assert.Equal(3, steps);
        }

        [Fact]
        public void MergedContactsGoToOneFileWithEachCard()
        {
            // Set before Run so the writer sees it; Dispose resets it.
            Common.Common.isVcardMerge = true;
            Dictionary<DOWNLOAD_TYPE, int> counts = new Dictionary<DOWNLOAD_TYPE, int>();
            string dest = Run(false, counts, () => { });
            Assert.Equal(new[] { "Contacts.vcf" }, Names(dest, "Contacts"));
            string[] lines = File.ReadAllLines(Path.Combine(dest, "Contacts", "Contacts.vcf"));
            // The FN lines must appear in the file in this order, Ann Lee before Bob Roe, so each
            // card's content must be present in the merged file.
            Assert.Equal(new[] { "FN:Ann Lee", "FN:Bob Roe" }, lines.Where(l => l.StartsWith("FN:")).ToArray());
            // Two END:VCARD lines mean both cards were closed in the merged file, including Bob
            // Roe's card, which had no final line break.
            Assert.Equal(2, lines.Count(l => l == "END:VCARD"));
            Assert.Equal(2, counts[DOWNLOAD_TYPE.CONTACT]);
        }

        [Fact]
        public void AWriterFormatOrAnEmptyAccountWritesNothingAndTheRunCompletes()
        {
            // PDF hands the items to the writer, which stops at the protected writer list (the
            // tasks through dest/user.pdf/Task, removed afterwards); the documents are copied as
            // they are.
            Dictionary<DOWNLOAD_TYPE, int> counts = new Dictionary<DOWNLOAD_TYPE, int>();
            string dest = Run(true, counts, () => { });
            // The user.pdf folder that the tasks pass through must be gone after the run.
            Assert.False(Directory.Exists(Path.Combine(dest, ImapMailbox.USER + ".pdf")));
            Assert.Equal(new[] { "Reports" }, Directory.GetDirectories(Path.Combine(dest, "Documents")).Select(Path.GetFileName));
            // Apart from the report CSV, only the two copied documents remain.
            Assert.Equal(2, Directory.GetFiles(dest, "*", SearchOption.AllDirectories).Count(f => !f.EndsWith(".csv")));
            Assert.Equal(0, counts[DOWNLOAD_TYPE.CALENDER] + counts[DOWNLOAD_TYPE.CONTACT] + counts[DOWNLOAD_TYPE.TASK] + counts[DOWNLOAD_TYPE.NOTES]);
            // Documents are still counted in PDF mode because they are copied without going
            // through the writer.
            Assert.Equal(2, counts[DOWNLOAD_TYPE.DOCUMENT]);

            Directory.Delete(ACCOUNT, true);
            // The folder is emptied but kept, so the reader finds no items instead of no folder.
            Directory.CreateDirectory(ACCOUNT);
            counts.Clear();
            dest = Run(false, counts, () => { });
            Assert.DoesNotContain(Directory.GetFiles(dest, "*", SearchOption.AllDirectories), f => !f.EndsWith(".csv"));
            Assert.All(counts.Values, c => Assert.Equal(0, c));
            // Five entries with value 0 show that each type still reports a count when it has no
            // items.
            Assert.Equal(5, counts.Count);
        }

        private static void Item(string p_strFolder, string p_strName, string p_strContent)
        {
            string dir = Path.Combine(ACCOUNT, p_strFolder);
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, p_strName), p_strContent);
        }

        private static string[] Names(string p_strDest, string p_strFolder)
        {
            // An ordinal sort keeps the order the same across cultures, for example "Ann Lee.vcf"
            // before "Bob Roe.vcf" and "Dentist.ics" before "Team meeting.ics".
            return Directory.GetFiles(Path.Combine(p_strDest, p_strFolder)).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }

        /// <summary>
        /// Signs in as the login does, then runs a backup of every category but mail (EML or PDF)
        /// on the worker's body; records the last count of each type; returns the run's folder.
        /// </summary>
        private static string Run(bool p_bIsPdf, Dictionary<DOWNLOAD_TYPE, int> p_Counts, Action p_OnStep)
        {
            Manager manager = new Manager();
            ViewDTO dto = new ViewDTO();
            ImapMailbox.SignIn(manager, dto, ImapMailbox.PASSWORD);
            // The presenter needs a Navigator built on a main form; the form is disposed once the
            // sign-in is done.
            using (FrmMain main = new FrmMain())
            {
                SysFrmLoginInfoPresenter presenter = new SysFrmLoginInfoPresenter(new Navigator(main), manager, new SysFrmLoginInfo(), dto);
                // This call must return true before the Graph step, because the categories depend
                // on both services being set.
                Assert.True(presenter.AuthenticateSingleUserForBackUp(ImapMailbox.USER, ImapMailbox.PASSWORD));
                // A token already held for the user: the token request (whose HttpUtility loads
                // System.Web, which on Mono swaps the test host's settings for empty ones) is skipped.
                AuthenticationHelper.TokenForUser = "local token";
                presenter.AuthenticateGraphApiForBackup(ImapMailbox.USER, ImapMailbox.PASSWORD);
            }
            ViewDTO.SysFrmBackupOptionDTO options = dto.m_ObjSysFrmBackupOptionDTO;
            // The folder list is empty, so the run backs up only the selected categories and no
            // mail.
            options.m_LstSelectedFolders = new List<TORTEZA.SysMessagingItems.Folder>();
            options.m_strDestPath = TestPaths.NewDir();
            options.m_bisCalendarSelect = options.m_bisContactSelect = options.m_bisTaskSelect = options.m_bisNotesSelect = options.m_bisDocSelect = true;
            options.m_bisRBEML = !p_bIsPdf;
            options.m_bisRBPDF = p_bIsPdf;
            // The lock keeps the dictionary consistent if OnItemFound is raised from more than one
            // thread; the last event for each type wins.
            manager.OnItemFound += e => { lock (p_Counts) p_Counts[((EntryFound)e).m_enmDownloadType] = ((EntryFound)e).m_iCount; };
            manager.OnDownloadFolder += () => p_OnStep();
            Constants.IsExporting = true;
            // IsPause is also cleared, so a value left by another test class cannot affect this
            // run.
            Constants.IsComplete = Constants.IsLogOut = Constants.IsPause = false;
            bool completed = false;
            manager.OnDownloadCompleted += () => completed = true;
            // If the run is still going after two minutes, the test fails instead of blocking.
            Assert.True(System.Threading.Tasks.Task.Run(() => manager.ScanFolderList(options.m_LstSelectedFolders, dto)).Wait(TimeSpan.FromMinutes(2)), "the run did not end");
            Assert.True(completed);
            return options.m_strDestPath.Replace('\\', '/');
        }
    }
}
