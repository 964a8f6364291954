using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MailBackup.Common;
using MailBackup.Model;
using MailBackup.Presenter;
using MailBackup.View;
using Xunit;

namespace MailBackup.Tests
{
    /// <summary>
    /// Backup history through the program's views, presenters and Manager against the private IMAP
    /// stand-in: a run paused and closed is stored, listed at the next sign-in of its user only, and
    /// resumed from the history view into the same destination.
    /// </summary>
    public class HistoryTests : IClassFixture<ImapMailbox>
    {
        [Fact]
        public void PausedAndClosedRunIsListedForItsUserOnlyAndResumesIntoTheSameDestination()
        {
            string lDest = TestPaths.NewDir(), lUserDir = Path.Combine(lDest, ImapMailbox.USER);
            Assert.Equal(106, PauseAndClose(lDest, false));

            FrmMain lMain = Start(out Manager lManager, out ViewDTO lDTO);
            ImapMailbox.SignIn(lManager, lDTO, ImapMailbox.PASSWORD);
            Assert.False(Login(lMain).CheckRecentHistory("someone.else@hotmail.com", lDTO));
            Assert.True(Login(lMain).CheckRecentHistory(ImapMailbox.USER, lDTO));
            ListViewItem lRow = Field<ListView>(Single<SysFrmBackupHistory>(lMain), "lvHistory").Items.Cast<ListViewItem>().Single();
            Assert.Equal(lUserDir, lRow.SubItems[0].Text.Replace('\\', '/'));
            Assert.Equal("106", lRow.SubItems[2].Text);
            Assert.NotEqual("100%", lRow.SubItems[3].Text);

            Resume(lMain, lManager, lRow);
            string[] lSubjects = Subjects(lDest);
            Assert.Equal(107, lSubjects.Length);
            Assert.Equal(107, lSubjects.Distinct().Count());
            Assert.Equal(100, SqlLiteDataBase.GetInstance().GetRecentHistory("select * from History").Single().Percentage);
            lMain.Dispose();
        }

        /// <summary>
        /// Without an activation (demo) the resumed run stops at the cap of 100 mails and completes.
        /// </summary>
        [Theory]
        [InlineData(false, 106)]
        [InlineData(true, 100)]
        public void ResumeWritesTheRemainingMailsOfTheChosenFolderOnly(bool p_bIsDemo, int p_iMails)
        {
            string lDest = TestPaths.NewDir();
            int lWritten = PauseAndClose(lDest, true);
            Assert.InRange(lWritten, 10, 99);

            FrmMain lMain = Start(out Manager lManager, out ViewDTO lDTO);
            // A new process: no activation read yet, the reader's demo count at 0.
            Constants.IsDemoVersion = p_bIsDemo;
            TORTEZA.WebMailReader.CloudMailReader.m_DemoMailCount = 0;
            ImapMailbox.SignIn(lManager, lDTO, ImapMailbox.PASSWORD);
            Assert.True(Login(lMain).CheckRecentHistory(ImapMailbox.USER, lDTO));
            Resume(lMain, lManager, Field<ListView>(Single<SysFrmBackupHistory>(lMain), "lvHistory").Items[0]);
            string[] lSubjects = Subjects(lDest);
            Assert.Equal(p_iMails, lSubjects.Length);
            Assert.Equal(p_iMails, lSubjects.Distinct().Count());
            Assert.DoesNotContain("Work message", lSubjects);
            History lRow = SqlLiteDataBase.GetInstance().GetRecentHistory("select * from History").Single();
            Assert.Equal(p_iMails, lRow.EmailCount);
            Assert.Equal(100, lRow.Percentage);
            lMain.Dispose();
        }

        [Fact]
        public void WithoutHistoryOrFromTheHistoryViewTheUserGoesOnToTheBackupOptions()
        {
            ClearHistory();
            FrmMain lMain = Start(out Manager lManager, out ViewDTO lDTO);
            Assert.False(Login(lMain).CheckRecentHistory(ImapMailbox.USER, lDTO));
            SqlLiteDataBase.GetInstance().SaveHistory(new History { UserName = ImapMailbox.USER, DestinationPath = TestPaths.NewDir(), Percentage = 100 }, string.Empty);
            Assert.True(Login(lMain).CheckRecentHistory(ImapMailbox.USER.ToUpper(), lDTO));
            Field<Button>(Single<SysFrmBackupHistory>(lMain), "btnNewBackup").PerformClick();
            Single<SysFrmBackupOption>(lMain);
            lMain.Dispose();
        }

        /// <summary>
        /// A first start: sign in, back up every folder (held as the second begins) or INBOX only
        /// (held at its tenth mail read), press Pause meanwhile, let the writer finish what was
        /// read, close the program. Returns the mails written.
        /// </summary>
        private static int PauseAndClose(string p_strDest, bool p_bInboxOnly)
        {
            ClearHistory();
            FrmMain lMain = Start(out Manager lManager, out ViewDTO lDTO);
            ViewDTO.SysFrmBackupOptionDTO lOptions = lDTO.m_ObjSysFrmBackupOptionDTO;
            lOptions.m_LstSelectedFolders = ImapMailbox.SignIn(lManager, lDTO, ImapMailbox.PASSWORD)
                .Where(f => !p_bInboxOnly || f.m_strFolderName == "INBOX").ToList();
            lOptions.m_strDestPath = p_strDest;
            lOptions.m_bisEmailSelect = lOptions.m_bisRBEML = true;
            int lCount = 0;
            ManualResetEvent lHeld = new ManualResetEvent(false), lPaused = new ManualResetEvent(false);
            Action lHold = () => { lHeld.Set(); lPaused.WaitOne(); };
            if (p_bInboxOnly)
                Field<ReadingManager>(lManager, "m_ObjReaderMang").OnItemFound += m => { if (Interlocked.Increment(ref lCount) == 10) lHold(); };
            else
                lManager.OnCurrentFolder += f => { if (++lCount == 2) lHold(); };
            SysFrmBackupOptionPresenter lPresenter = new SysFrmBackupOptionPresenter(null, lMain.m_ObjNavigator, lDTO, lManager);
            lPresenter.LoadBackupProgressView();
            Assert.True(lHeld.WaitOne(60000));
            Field<Button>(Single<SysFrmBackupProgress>(lMain), "btnPause").PerformClick();
            Thread.Sleep(500);
            lPaused.Set();
            int lWritten;
            do { lWritten = Mails(Path.Combine(p_strDest, ImapMailbox.USER)).Length; Thread.Sleep(2000); }
            while (lWritten != Mails(Path.Combine(p_strDest, ImapMailbox.USER)).Length);
            lMain.Close();
            // The paused run's worker and writer see the program end and return before the next
            // start clears the flags they wait on (a new process would not have them).
            AbortableBackgroundWorker lWorker = Field<AbortableBackgroundWorker>(lPresenter, "m_objBackWorker");
            Thread lWriter = Field<Thread>(lManager, "m_objDeqThread");
            for (int i = 0; i < 1200 && (lWorker.IsBusy || (lWriter != null && lWriter.IsAlive)); i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            Assert.False(lWorker.IsBusy);
            return lWritten;
        }

        /// <summary>
        /// Chooses the row in the history view and resumes it; waits for the end of the run.
        /// </summary>
        private static void Resume(FrmMain p_Main, Manager p_ObjManager, ListViewItem p_Row)
        {
            ManualResetEvent lCompleted = new ManualResetEvent(false);
            // Subscribed once the progress view is shown, so it runs after the view has stored the run.
            Field<Panel>(p_Main, "pnlView").ControlAdded += (s, e) => { if (e.Control is SysFrmBackupProgress) p_ObjManager.OnDownloadCompleted += () => lCompleted.Set(); };
            p_Row.Selected = true;
            Field<Button>(Single<SysFrmBackupHistory>(p_Main), "btnResume").PerformClick();
            Assert.True(lCompleted.WaitOne(120000));
        }

        /// <summary>
        /// Subjects of the mails under the one folder the runs wrote to in p_strDest.
        /// </summary>
        private static string[] Subjects(string p_strDest)
        {
            return Mails(Directory.GetDirectories(p_strDest).Single()).Select(f => MimeKit.MimeMessage.Load(f).Subject).ToArray();
        }

        private static void ClearHistory()
        {
            SqlLiteDataBase lDataBase = SqlLiteDataBase.GetInstance();
            lDataBase.ExecuteQuery(lDataBase.m_CreateHistoryTable, lDataBase.m_oSQLiteConnection);
            lDataBase.ExecuteQuery("delete from History", lDataBase.m_oSQLiteConnection);
        }

        /// <summary>
        /// The program's start, shown (so that the views load) with no message loop.
        /// </summary>
        private static FrmMain Start(out Manager p_ObjManager, out ViewDTO p_ObjViewDTO)
        {
            Constants.IsDemoVersion = Constants.IsIncremental = false;
            Constants.IsPause = Constants.IsComplete = Constants.IsLogOut = false;
            FrmMain lMain = Program.Start();
            lMain.Show();
            p_ObjManager = lMain.m_ObjManager;
            p_ObjViewDTO = Field<ViewDTO>(lMain.m_ObjNavigator, "m_ObjViewDTO");
            return lMain;
        }

        private static SysFrmLoginInfoPresenter Login(FrmMain p_Main)
        {
            return Field<SysFrmLoginInfoPresenter>(Single<SysFrmLoginInfo>(p_Main), "m_ObjPresenter");
        }

        private static string[] Mails(string p_strDir)
        {
            return Directory.GetFiles(p_strDir, "*.eml", SearchOption.AllDirectories);
        }

        private static T Single<T>(Control p_Root)
        {
            return StartTests.Descendants(p_Root).OfType<T>().Single();
        }

        internal static T Field<T>(object p_Obj, string p_strName)
        {
            return (T)p_Obj.GetType().GetField(p_strName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(p_Obj);
        }
    }
}
