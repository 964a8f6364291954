/*
 * Drives the login presenter on a real SysFrmLoginInfo inside an FrmMain and reads its messages
 * back from the texts of all controls through StartTests.Descendants. One test writes encrypted
 * rows straight into the SQLite Login table and expects the presenter to return them decrypted.
 * Another points the settings file at a temporary directory and then switches the language. Each
 * static setting that a test changes is restored in a finally block.
 */
using System.Collections.Generic;
using System.Data.SQLite;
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
    /// The login presenter on its view: field checks, the remembered login, the language switch.
    /// </summary>
    public class LoginTests
    {
        [Fact]
        public void LoginButtonChecksShowTheirMessagesOnTheView()
        {
            using (FrmMain main = new FrmMain())
            {
                SysFrmLoginInfo view = new SysFrmLoginInfo();
                SysFrmLoginInfoPresenter presenter = new SysFrmLoginInfoPresenter(new Navigator(main), new Manager(), view, new ViewDTO());
                // An empty user name and an empty password each give the credentials message
                // before any other check.
                Assert.Contains(Common.Common.MESSAGE_ENTER_CREDENTIALS, Validate(presenter, view, "", "secret"));
                Assert.Contains(Common.Common.MESSAGE_ENTER_CREDENTIALS, Validate(presenter, view, "tester", ""));
                // A user name with a space is rejected as invalid before the connection check
                // runs.
                Assert.Contains("Invalid user name.", Validate(presenter, view, "a b@x.com", "secret"));
                string host = AppSettings.InternetCheckHost;
                // The .invalid top-level domain never resolves, so the internet check fails and
                // the no-connection message appears; the real host is restored afterwards.
                AppSettings.InternetCheckHost = "nowhere.invalid";
                try { Assert.Contains(Common.Common.MESSAGE_NO_INTERNET_CONNECTION, Validate(presenter, view, "tester", "secret")); }
                finally { AppSettings.InternetCheckHost = host; }
            }
        }

        [Fact]
        public void RememberedLoginIsStoredEncryptedAndReadBackDecrypted()
        {
            SqlLiteDataBase db = SqlLiteDataBase.GetInstance();
            db.ExecuteQuery(db.m_CreateLoginTable, db.m_oSQLiteConnection);
            // The table is emptied first, so the presenter's read can only find the row inserted
            // below.
            db.ExecuteQuery(db.m_DeleteFromLogin, db.m_oSQLiteConnection);
            try
            {
                using (SQLiteCommand insert = new SQLiteCommand("insert into Login(Username,Password) values(@u,@p)", db.m_oSQLiteConnection))
                {
                    // Both values are encrypted with SqlLiteDataBase.CIPHER_KEY, so
                    // GetUserNamePass can decrypt them.
                    insert.Parameters.AddWithValue("@u", StringCipher.Encrypt("tester@hotmail.com", SqlLiteDataBase.CIPHER_KEY));
                    insert.Parameters.AddWithValue("@p", StringCipher.Encrypt("secret", SqlLiteDataBase.CIPHER_KEY));
                    insert.ExecuteNonQuery();
                }
                // Joining both columns lets a single check show that neither of them holds the
                // plain password.
                using (SQLiteCommand select = new SQLiteCommand("select Username || Password from Login", db.m_oSQLiteConnection))
                    Assert.DoesNotContain("secret", (string)select.ExecuteScalar());

                using (FrmMain main = new FrmMain())
                {
                    SysFrmLoginInfo view = new SysFrmLoginInfo();
                    // GetUserNamePass returns the user name first and the password second.
                    List<string> login = new SysFrmLoginInfoPresenter(new Navigator(main), new Manager(), view, new ViewDTO()).GetUserNamePass();
                    Assert.Equal(new[] { "tester@hotmail.com", "secret" }, login);
                }
            }
            finally { db.ExecuteQuery(db.m_DeleteFromLogin, db.m_oSQLiteConnection); }
        }

        [Fact]
        public void ChosenLanguageRelocalisesTheLoginViewAndIsKeptForTheNextStart()
        {
            string settingsFile = Settings.m_strSettingsFilePath;
            // The language choice is saved to a temporary settings file, which keeps the real file
            // unchanged.
            Settings.m_strSettingsFilePath = Path.Combine(TestPaths.NewDir(), "Settings.xml");
            try
            {
                using (FrmMain main = new FrmMain())
                {
                    SysFrmLoginInfo view = new SysFrmLoginInfo();
                    SysFrmLoginInfoPresenter presenter = new SysFrmLoginInfoPresenter(new Navigator(main), new Manager(), view, new ViewDTO());
                    AppSettings.AppLanguage = "de-De";
                    // ChangeResourceFile both relocalises the view's texts and writes AppLanguage,
                    // which the next two asserts check.
                    presenter.ChangeResourceFile();
                    string[] texts = StartTests.Descendants(view).Select(c => c.Text).ToArray();
                    Assert.Contains("Kennwort", texts);
                    Assert.Contains("Anmelden", texts);
                    Assert.Equal("Klick hier", view.lnkLbl_auth.Text);
                    Assert.Equal("de-De", Settings.GetSettingValue("AppLanguage"));
                    Assert.Equal("Deutsch", presenter.GetComboBoxText());
                }
            }
            finally
            {
                // The language is set back to en-US rather than to the earlier value.
                AppSettings.AppLanguage = "en-US";
                Settings.m_strSettingsFilePath = settingsFile;
            }
        }

        private static string[] Validate(SysFrmLoginInfoPresenter presenter, SysFrmLoginInfo view, string user, string password)
        {
            object worker = null;
            // ValidateUser returns false on each failed check; the worker is only passed by ref
            // here.
            Assert.False(presenter.ValidateUser(user, password, false, ref worker));
            return StartTests.Descendants(view).Select(c => c.Text).ToArray();
        }
    }
}
