using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using MailBackup.Common;
using MailBackup.Presenter;
using TORTEZA.SysMessagingItems;
using Xunit;

// The program keeps its run state in static flags (Constants), so its tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MailBackup.Tests
{
    /// <summary>
    /// A private IMAP stand-in (stubs/imap-server.sh on a free port and its own directory, one per
    /// test process) seeded with 105 mails plus one with a non-ASCII subject and an attachment in
    /// INBOX, and one in Work. The program is pointed at it while a test class uses it.
    /// </summary>
    public sealed class ImapMailbox : IDisposable
    {
        // The password holds a space: every login command must quote it.
        internal const string USER = "tester@hotmail.com", PASSWORD = "my secret";
        private static readonly string PORT = FreePort();
        internal static readonly string DIR = "/tmp/mailbackup-tests-imap-" + PORT;
        private readonly string m_strOldPort = AppSettings.PortNumber, m_strOldHost = AppSettings.ImapServerName;

        public ImapMailbox()
        {
            Script("start", "IMAP_SEED_COUNT=105 IMAP_SEED_EXTRA=1 IMAP_PASS='" + PASSWORD + "'");
            AppSettings.ImapServerName = "localhost";
            AppSettings.PortNumber = PORT;
        }

        public void Dispose()
        {
            AppSettings.PortNumber = m_strOldPort;
            AppSettings.ImapServerName = m_strOldHost;
            Script("stop", string.Empty);
            try { Directory.Delete(DIR, true); } catch (Exception) { }
        }

        private static void Script(string p_strVerb, string p_strEnv)
        {
            string lDir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(lDir, "stubs", "imap-server.sh")))
                lDir = Path.GetDirectoryName(lDir.TrimEnd('/'));
            ProcessStartInfo lStart = new ProcessStartInfo("bash", "-c \"" + p_strEnv + " IMAP_DIR=" + DIR + " IMAP_PORT=" + PORT +
                " bash stubs/imap-server.sh " + p_strVerb + " >/dev/null 2>&1\"") { WorkingDirectory = lDir, UseShellExecute = false };
            using (Process lProcess = Process.Start(lStart))
                lProcess.WaitForExit();
            for (int i = 0; i < 50 && IsListening() != (p_strVerb == "start"); i++)
                System.Threading.Thread.Sleep(200);
        }

        private static string FreePort()
        {
            System.Net.Sockets.TcpListener lListener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            lListener.Start();
            string lPort = ((System.Net.IPEndPoint)lListener.LocalEndpoint).Port.ToString();
            lListener.Stop();
            return lPort;
        }

        private static bool IsListening()
        {
            try
            {
                using (new System.Net.Sockets.TcpClient("127.0.0.1", int.Parse(PORT)))
                    return true;
            }
            catch (System.Net.Sockets.SocketException)
            {
                return false;
            }
        }

        /// <summary>
        /// Signs in through Manager as the login presenter does and returns the folders found.
        /// </summary>
        internal static List<Folder> SignIn(Manager p_ObjManager, ViewDTO p_ObjViewDTO, string p_strPassword)
        {
            List<Folder> lFolders = new List<Folder>();
            p_ObjManager.OnFolderFound += f => lFolders.Add((Folder)f);
            p_ObjViewDTO.m_ObjSysFrmLoginInfoDTO.m_strUserName = USER;
            p_ObjViewDTO.m_ObjSysFrmLoginInfoDTO.m_strPassword = p_strPassword;
            Assert.True(System.Threading.Tasks.Task.Run(() => p_ObjManager.ReadUserMailBox(p_ObjViewDTO)).Wait(TimeSpan.FromMinutes(2)), "the sign-in did not end");
            return lFolders;
        }
    }
}
