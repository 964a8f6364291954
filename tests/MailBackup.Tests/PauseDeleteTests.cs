/*
 * Runs real backups through Manager against the IMAP server that the class fixture ImapMailbox
 * starts for this class. Each Run signs in, keeps one folder and calls ScanFolderList on a
 * background thread. Progress comes through OnItemFound, whose EMAIL entries set Written, and the
 * end of the run comes through OnDownloadCompleted. Results are counted as .eml files in the run's
 * own destination and as maildir files on the server. Run resets the static Constants flags,
 * because they carry over from earlier runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using MailBackup.Common;
using MailBackup.Presenter;
using Xunit;

namespace MailBackup.Tests
{
    /// <summary>
    /// Backup runs through Manager against the private IMAP stand-in: pause and resume as the
    /// progress view calls them, and delete after download.
    /// </summary>
    public class PauseDeleteTests : IClassFixture<ImapMailbox>
    {
        [Fact]
        public void PauseStopsTheCountAndResumeWritesEveryMailOnce()
        {
            Run run = new Run("INBOX", false);
            run.Start();
            // Waits up to 60 s until at least 5 mails are queued or written, so that the pause
            // lands in the middle of the folder.
            Assert.True(SpinWait.SpinUntil(() => run.Manager.GetQue(ImapMailbox.USER).Count + run.Written >= 5, 60000));

            run.Manager.PauseDownloadProcess(true);
            History record = run.Dto.m_ObjCurrentRecord;
            run.Manager.getSerializePath(ImapMailbox.USER, ref record);
            // Waiting for the count to settle lets in-flight writes finish; the extra 2 s then
            // show that nothing more is written while paused.
            int paused = run.WaitUntilSteady();
            Thread.Sleep(2000);
            Assert.Equal(paused, run.Written);
            Assert.Equal(paused, run.EmlSubjects().Count);
            // With the 106 seeded INBOX mails, the paused count must lie between 1 and 105.
            Assert.InRange(paused, 1, ServerMails("INBOX") - 1);

            // IsExporting is set again before resuming, as it is at the start of a Run.
            Constants.IsExporting = true;
            run.Manager.PauseDownloadProcess(false);
            Assert.True(run.Completed.WaitOne(120000));
            run.WaitUntilSteady();
            List<string> subjects = run.EmlSubjects();
            Assert.Equal(ServerMails("INBOX"), subjects.Count);
            // Relies on every seeded subject being distinct; a repeated subject would mean a mail
            // was written twice after resuming.
            Assert.Equal(subjects.Count, subjects.Distinct().Count());
        }

        [Fact]
        public void DeleteAfterDownloadEmptiesTheServerFolderAndWithoutItTheMailsStay()
        {
            Assert.Equal(1, new Run("Work", false).StartAndWait());
            Assert.Equal(1, ServerMails("Work"));

            // A second run on the same folder with delete selected still writes the one mail and
            // then leaves the server folder empty.
            Assert.Equal(1, new Run("Work", true).StartAndWait());
            Assert.Equal(0, ServerMails("Work"));
        }

        /// <summary>
        /// Mails of a folder in the stand-in's maildir.
        /// </summary>
        private static int ServerMails(string p_strFolder)
        {
            // In this maildir layout INBOX is the user's root directory and other folders are
            // dot-prefixed subdirectories; both cur and new are counted.
            string dir = Path.Combine(ImapMailbox.DIR, "mail", ImapMailbox.USER, p_strFolder == "INBOX" ? "" : "." + p_strFolder);
            return Directory.GetFiles(Path.Combine(dir, "cur")).Length + Directory.GetFiles(Path.Combine(dir, "new")).Length;
        }

        /// <summary>
        /// One run as the login, options and progress views join Manager: sign in and scan, then
        /// ScanFolderList on a worker thread for one folder, EML to a new destination.
        /// </summary>
        private class Run
        {
            internal readonly Manager Manager = new Manager();
            internal readonly ViewDTO Dto = new ViewDTO();
            internal readonly ManualResetEvent Completed = new ManualResetEvent(false);
            /// <summary>
            /// Written is set on the thread that raises the event and read on the test thread,
            /// hence volatile.
            /// </summary>
            internal volatile int Written;
            private readonly string m_strDest = TestPaths.NewDir();

            internal Run(string p_strFolder, bool p_bDelete)
            {
                Constants.IsPause = Constants.IsComplete = Constants.IsLogOut = Constants.IsDemoVersion = false;
                Constants.IsExporting = true;
                Manager.OnItemFound += e =>
                {
                    EntryFound entry = e as EntryFound;
                    // m_iCount is a running total, so it is assigned rather than added.
                    if (entry != null && entry.m_enmDownloadType == DOWNLOAD_TYPE.EMAIL) Written = entry.m_iCount;
                };
                Manager.OnDownloadCompleted += () => Completed.Set();
                ViewDTO.SysFrmBackupOptionDTO options = Dto.m_ObjSysFrmBackupOptionDTO;
                // SignIn blocks until the folder scan ends; exactly one folder must match the
                // requested name.
                options.m_LstSelectedFolders = ImapMailbox.SignIn(Manager, Dto, ImapMailbox.PASSWORD).Where(f => f.m_strFolderName == p_strFolder).ToList();
                Assert.Single(options.m_LstSelectedFolders);
                options.m_strDestPath = m_strDest;
                options.m_bisEmailSelect = options.m_bisRBEML = true;
                options.m_bIsDeleteAfterDownload = p_bDelete;
            }

            internal void Start()
            {
                // The thread is a background thread, so a run that hangs does not keep the test
                // process alive.
                new Thread(() => Manager.ScanFolderList(Dto.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders, Dto)) { IsBackground = true }.Start();
            }

            internal int StartAndWait()
            {
                Start();
                Assert.True(Completed.WaitOne(120000));
                WaitUntilSteady();
                return EmlSubjects().Count;
            }

            /// <summary>
            /// Waits until no mail has been written for three seconds; returns the count.
            /// </summary>
            internal int WaitUntilSteady()
            {
                int last;
                // For example, if Written goes 10 → 12 during the sleep, the loop runs again; it
                // returns once the count stays the same for 3 s.
                do { last = Written; Thread.Sleep(3000); } while (last != Written);
                return last;
            }

            internal List<string> EmlSubjects()
            {
                // Reads the subject of every EML file in any subdirectory of the destination.
                return Directory.GetFiles(m_strDest, "*.eml", SearchOption.AllDirectories).Select(f => MimeKit.MimeMessage.Load(f).Subject).ToList();
            }
        }
    }
}
