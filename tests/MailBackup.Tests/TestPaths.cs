/*
 * Gives each test a new empty directory under mailbackup-tests in the temp path, named by a fresh
 * GUID.
 */
using System;
using System.IO;

namespace MailBackup.Tests
{
    internal static class TestPaths
    {
        internal static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "mailbackup-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
