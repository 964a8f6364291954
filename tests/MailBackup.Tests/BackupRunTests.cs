/*
 * Runs backups from start to finish against the IMAP mailbox fixture. The counts asserted below
 * show an INBOX of 106 mails and a Work folder of one. Run does what Start does: it signs in,
 * selects every folder found, sets the static Constants flags, and runs Manager.ScanFolderList on
 * a pool thread with a three-minute limit. Run returns the run's folder, and the tests then check
 * the .eml files, the ExportReport.csv rows, and what a demo cap, a date range or the PST format
 * changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MailBackup.Common;
using MailBackup.Model;
using MailBackup.Presenter;
using MailBackup.View;
using TORTEZA.SysMessagingItems;
using Xunit;

namespace MailBackup.Tests
{
    /// <summary>
    /// Sign-in scan and backup runs through Manager against the private IMAP stand-in.
    /// </summary>
    public class BackupRunTests : IClassFixture<ImapMailbox>
    {
        [Fact]
        public void ScanFindsTheMailboxFoldersAndAWrongPasswordNone()
        {
            // Each password gets a new ReadingManager, so the refused sign-in does not see state
            // left by the successful one.
            foreach (string lPassword in new[] { ImapMailbox.PASSWORD, "wrong" })
            {
                List<Folder> lFolders = new List<Folder>();
                ReadingManager lReader = new ReadingManager(new ViewDTO());
                lReader.OnFolderObjectFound += f => lFolders.Add((Folder)f);
                lReader.InitializeReader(ImapMailbox.USER, lPassword, true);
                lReader.Scan(ImapMailbox.USER);
                if (lPassword == ImapMailbox.PASSWORD)
                    Assert.Equal(new[] { "INBOX", "Work" }, lFolders.Select(f => f.m_strFolderName).OrderBy(n => n).ToArray());
                else
                {
                    Assert.Empty(lFolders);
                    Assert.Equal(4, lReader.GetLastErrorCode());
                }
            }
        }

        [Fact]
        public void EmlRunWritesEachMailOfTheChosenFoldersAndTheReport()
        {
            string lDest = TestPaths.NewDir();
            string lUserDir = Run(lDest, false, null, false);

            // The reader's folder paths start with the mailbox (the user), as the folder tree shows.
            Assert.Equal(Path.Combine(lDest, ImapMailbox.USER), lUserDir);
            // The path holds the user twice: once for the run's own folder (dest/user) and once as
            // the first part of each folder path (user/INBOX).
            string lInbox = Path.Combine(lUserDir, ImapMailbox.USER, "INBOX");
            Assert.Equal(106, Directory.GetFiles(lInbox, "*.eml").Length);
            Assert.Equal("Work message", MimeKit.MimeMessage.Load(Directory.GetFiles(Path.Combine(lUserDir, ImapMailbox.USER, "Work")).Single()).Subject);
            // Exactly one INBOX mail has a file name starting with "Gr"; its subject checks that
            // the non-ASCII header is decoded.
            MimeKit.MimeMessage lMail = MimeKit.MimeMessage.Load(Directory.GetFiles(lInbox, "Gr*.eml").Single());
            Assert.Equal("Gr\u00fc\u00dfe aus K\u00f6ln", lMail.Subject);
            // Either a text or an HTML body is accepted, since the check only needs the body text
            // to appear.
            Assert.Contains("Body with attachment.", lMail.TextBody ?? lMail.HtmlBody);
            MimeKit.MimePart lAttachment = (MimeKit.MimePart)lMail.Attachments.Single();
            Assert.Equal("note.txt", lAttachment.FileName);
            Assert.Equal("Attached note text.\n", new StreamReader(lAttachment.Content.Open()).ReadToEnd());
            // Skip(1) drops the header row. In each row, the first number counts mails written and
            // the second counts mails not written, as the PST test's "0,106" row shows.
            Assert.Equal(new[] { ImapMailbox.USER + "\\INBOX\\,106,0", ImapMailbox.USER + "\\Work\\,1,0" },
                File.ReadAllLines(Path.Combine(lUserDir, "ExportReport.csv")).Skip(1).OrderBy(l => l).ToArray());

            // A second run into the same destination does not reuse the user's folder; it writes
            // to a new folder named with a "(2)" suffix.
            Assert.Equal(lUserDir + "(2)", Run(lDest, false, null, false));
        }

        [Fact]
        public void DateRangeLeavesOutTheMailsOutsideIt()
        {
            // A range from 31 January to 2 February 2024 lets exactly one of the 107 mails
            // through, and the check below shows it is the Work mail.
            string lUserDir = Run(TestPaths.NewDir(), false, new[] { new DateTime(2024, 1, 31), new DateTime(2024, 2, 2) }, false);
            Assert.Single(Directory.GetFiles(lUserDir, "*.eml", SearchOption.AllDirectories));
            Assert.Single(Directory.GetFiles(Path.Combine(lUserDir, ImapMailbox.USER, "Work"), "*.eml"));
        }

        [Fact]
        public void TheFromDayChosenInTheOptionsViewIsIncluded()
        {
            SysFrmBackupOption lView = ActivationTests.NewOptionsView(true);
            ViewDTO.SysFrmBackupOptionDTO lOptions = HistoryTests.Field<ViewDTO>(lView, "m_ObjViewDTO").m_ObjSysFrmBackupOptionDTO;
            lOptions.m_bIsApplyFilter = lOptions.m_bIsTimeIntervals = true;
            // A day picked in the calendar keeps the picker's time of day.
            DateTimePicker lFrom = HistoryTests.Field<DateTimePicker>(lView, "dateTimeFrom");
            // Only the date is changed, so the test keeps whatever time of day the picker already
            // had.
            lFrom.Value = new DateTime(2024, 2, 1) + lFrom.Value.TimeOfDay;
            // Start copies the picker values into m_DtFromDate and m_DtToDate. Run is given those
            // copies, so the test checks the handler's conversion rather than the picker values.
            ActivationTests.ClickClosingMessages(lView, "btnStart_Click");
            string lUserDir = Run(TestPaths.NewDir(), false, new[] { lOptions.m_DtFromDate, lOptions.m_DtToDate }, false);
            Assert.Equal("Work message", MimeKit.MimeMessage.Load(Directory.GetFiles(lUserDir, "*.eml", SearchOption.AllDirectories).Single()).Subject);
        }

        [Fact]
        public void DemoRunStopsAtOneHundredMails()
        {
            // Of the 107 mails, the demo run writes 100 and then stops.
            string lUserDir = Run(TestPaths.NewDir(), true, null, false);
            Assert.Equal(100, Directory.GetFiles(lUserDir, "*.eml", SearchOption.AllDirectories).Length);
        }

        [Fact]
        public void ProtectedFormatRunEndsAndReportsNoMailWritten()
        {
            // FileProtection.DecryptXMLFile returns null for the writer list, so no PST writer is
            // found and each INBOX mail is reported as not written.
            string lUserDir = Run(TestPaths.NewDir(), false, null, true);
            Assert.Empty(Directory.GetFiles(lUserDir, "*.eml", SearchOption.AllDirectories));
            Assert.Contains(ImapMailbox.USER + "\\INBOX\\,0,106", File.ReadAllLines(Path.Combine(lUserDir, "ExportReport.csv")));
        }

        /// <summary>
        /// A backup as Start runs it (every folder found selected, EML or PST) on the worker's body;
        /// returns the run's destination folder.
        /// </summary>
        private static string Run(string p_strDest, bool p_bIsDemo, DateTime[] p_DateRange, bool p_bIsPst)
        {
            // Each run as in a freshly started program: the reader's demo count is kept per process.
            TORTEZA.WebMailReader.CloudMailReader.m_DemoMailCount = 0;
            // This static flag decides whether the demo cap applies, so each run sets it.
            Constants.IsDemoVersion = p_bIsDemo;
            Manager lManager = new Manager();
            ViewDTO lDTO = new ViewDTO();
            ViewDTO.SysFrmBackupOptionDTO lOptions = lDTO.m_ObjSysFrmBackupOptionDTO;
            // SignIn returns every folder it found, and all of them are selected.
            lOptions.m_LstSelectedFolders = ImapMailbox.SignIn(lManager, lDTO, ImapMailbox.PASSWORD);
            lOptions.m_strDestPath = p_strDest;
            lOptions.m_bisEmailSelect = true;
            lOptions.m_bisRBEML = !p_bIsPst;
            // Exactly one output format is chosen; PST goes through a writer, while EML does not.
            lOptions.m_bisRBPST = p_bIsPst;
            if (p_DateRange != null)
            {
                // The filter is applied only when both flags are set.
                lOptions.m_bIsApplyFilter = lOptions.m_bIsTimeIntervals = true;
                lOptions.m_DtFromDate = p_DateRange[0];
                lOptions.m_DtToDate = p_DateRange[1];
            }
            Constants.IsExporting = true;
            // These flags are static and the worker reads them, so values left by an earlier run
            // are cleared before this one starts.
            Constants.IsComplete = Constants.IsLogOut = false;
            bool lCompleted = false;
            // The event is raised on the worker's thread; lCompleted is read only after Wait has
            // returned.
            lManager.OnDownloadCompleted += () => lCompleted = true;
            // The worker's body; a run that never ends fails the test instead of holding it.
            Assert.True(System.Threading.Tasks.Task.Run(() => lManager.ScanFolderList(lOptions.m_LstSelectedFolders, lDTO)).Wait(TimeSpan.FromMinutes(3)), "the run did not end");
            Assert.True(lCompleted);
            return lOptions.m_strDestPath.Replace('\\', '/');
        }
    }
}
