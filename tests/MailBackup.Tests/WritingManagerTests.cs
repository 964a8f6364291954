/*
 * Exports single Mail objects as EML through WritingManager and checks the files written.
 * CreateBackupFile is called with the destination before AddItem. AddItem then writes the file
 * under the mail's folder path below that destination.
 */
using System;
using System.IO;
using MailBackup.Common;
using MailBackup.Model;
using TORTEZA.SysMessagingItems;
using Xunit;

namespace MailBackup.Tests
{
    public class WritingManagerTests
    {
        [Fact]
        public void EmlExportWritesTheMailIntoItsFolderAndItReadsBack()
        {
            string dir = TestPaths.NewDir();
            string source = Path.Combine(dir, "source.eml");
            File.WriteAllText(source, "From: A <a@example.com>\r\nTo: b@example.com\r\nSubject: Quarterly report\r\n" +
                "Date: Mon, 01 Jan 2024 10:00:00 +0000\r\nMIME-Version: 1.0\r\nContent-Type: text/plain\r\n\r\nThe numbers.\r\n");
            // The source file is plain text while Body is HTML; the check on HtmlBody below shows
            // the written file takes its body from Body.
            Mail mail = new Mail { m_strEMLFilePath = source, m_strFolderPath = "\\Inbox", Subject = "Quarterly report", Body = "<p>The numbers.</p>", SenderEmailAddress = "a@example.com" };
            string dest = Path.Combine(dir, "out");

            WritingManager writer = new WritingManager();
            writer.CreateBackupFile(ExportType.EML, dest);
            writer.AddItem(mail, dest);

            // The file is named after the subject, inside the folder path with its leading
            // backslash dropped.
            string written = Path.Combine(dest, "Inbox", "Quarterly report.eml");
            Assert.True(File.Exists(written), "expected " + written);
            MimeKit.MimeMessage back = MimeKit.MimeMessage.Load(written);
            Assert.Equal("Quarterly report", back.Subject);
            Assert.Contains("The numbers.", back.HtmlBody);
        }

        [Fact]
        public void EmlExportOfAShortSubjectInADeeplyNestedFolderIsWritten()
        {
            string dir = TestPaths.NewDir();
            string source = Path.Combine(dir, "source.eml");
            File.WriteAllText(source, "From: a@example.com\r\nSubject: Hi\r\n\r\nHello.\r\n");
            string dest = Path.Combine(dir, "out");
            // The segment lengths depend on dest: dest.Length + 1 + 5 + 1 + (200 − dest.Length) +
            // 1 + 30 gives 238 characters of folder path before the file name, whatever dest's
            // length.
            string folder = "\\Inbox\\" + new string('a', 200 - dest.Length) + "\\" + new string('b', 30);
            Mail mail = new Mail { m_strEMLFilePath = source, m_strFolderPath = folder, Subject = "Hi", Body = "Hello.", SenderEmailAddress = "a@example.com", SentOn = new DateTime(2024, 1, 1) };

            // Naming_Convention is static, so it is set for this export only and reset in finally.
            Common.Common.Naming_Convention = 1;
            try
            {
                WritingManager writer = new WritingManager();
                writer.CreateBackupFile(ExportType.EML, dest);
                writer.AddItem(mail, dest);
            }
            finally
            {
                Common.Common.Naming_Convention = 0;
            }

            // Exactly one EML must exist anywhere below dest, whatever folder or file name was
            // used.
            Assert.Single(Directory.GetFiles(dest, "*.eml", SearchOption.AllDirectories));
        }
    }
}
