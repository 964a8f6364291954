/*
 * Checks how activation and demo mode limit the program, using the real Windows Forms views: a key
 * refused in the activation window, a stored code the server refuses when Start is pressed, and
 * the incremental button pressed in demo mode. NewOptionsView and ClickClosingMessages are shared
 * with BackupRunTests. The first builds an options view. The second calls one of the view's
 * private handlers by reflection while a timer reads and closes each message box the handler
 * opens. The activation file and the Constants flags are static and shared, so each test deletes
 * the file before or after it uses it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LicenseModule.Classes;
using LicenseModule.View;
using MailBackup.Common;
using MailBackup.Presenter;
using MailBackup.View;
using TORTEZA.SysMessagingItems;
using Xunit;

namespace MailBackup.Tests
{
    public class ActivationTests
    {
        [Fact]
        public void KeyRefusedInTheActivationWindowIsNotStoredAndStartStaysDemo()
        {
            // Removing the file first means no earlier activation remains, so the File.Exists
            // check below shows that the refused key wrote nothing.
            File.Delete(Activate.ActivationFilePath);
            using (ActivationWindow window = new ActivationWindow())
            {
                // The window is shown so that its controls exist and can be found by name.
                window.Show();
                window.Controls["txtActivationKey"].Text = "ABCD-EFGH-1234";
                ((Button)window.Controls["btnActivate"]).PerformClick();
                Assert.Equal(LicenseServer.LicenseServerClient.REFUSAL_MESSAGE, window.Controls["lblMessage"].Text);
            }
            Assert.False(File.Exists(Activate.ActivationFilePath));

            // The flag is cleared first, so if it is true afterwards, the Start handler must have
            // set it when it found no activation.
            Constants.IsDemoVersion = false;
            ClickClosingMessages(NewOptionsView(false), "btnStart_Click");
            Assert.True(Constants.IsDemoVersion);
        }

        [Fact]
        public void StoredCodeTheServerRefusesStartsNoLicensedRun()
        {
            // An activation file in the stored form, claiming a code the server will refuse.
            string stored = "{\"ActivationCode\":\"OLD-CODE\",\"ActivationStatus\":\"Activated\"}";
            File.WriteAllText(Activate.ActivationFilePath, stored);
            bool started = false;
            SysFrmBackupOption.StartBtnClick onStart = () => started = true;
            // EStartBtnClick is a static event, so the handler is removed in finally and cannot
            // fire during other tests.
            SysFrmBackupOption.EStartBtnClick += onStart;
            try
            {
                ClickClosingMessages(NewOptionsView(true), "btnStart_Click");
                // A run that does not start passes, and so does a run that starts in demo mode;
                // only a licensed start after a refusal fails.
                Assert.False(started && !Constants.IsDemoVersion, "a refused code started a licensed run");
                // The refused code must leave the stored file exactly as it was written.
                Assert.Equal(stored, File.ReadAllText(Activate.ActivationFilePath));
            }
            finally
            {
                SysFrmBackupOption.EStartBtnClick -= onStart;
                File.Delete(Activate.ActivationFilePath);
                // Reset in case Start set it, because BackupRunTests and CategoryTests also read
                // this static flag.
                Constants.IsExporting = false;
            }
        }

        [Fact]
        public void IncrementalButtonInDemoShowsThePurchasePromptAndStaysOff()
        {
            File.Delete(Activate.ActivationFilePath);
            SysFrmBackupOption view = NewOptionsView(false);
            Button button = HistoryTests.Field<Button>(view, "btn_IncreBackup");
            // The button is passed as the sender so that the handler can set its Tag.
            List<string> shown = ClickClosingMessages(view, "btn_IncreBackup_Click", button);
            Assert.Single(shown);
            Assert.Contains(Common.Common.MESSAGE_PURCHASE_TO_USE_FEATURE, shown[0]);
            Assert.Contains(AppSettings.BuyWebsite, shown[0]);
            // A Tag of false means the handler left incremental backup switched off.
            Assert.Equal(false, button.Tag);
        }

        /// <summary>The options view; with p_bValid its fields pass validation (mail, one folder, an existing destination).</summary>
        internal static SysFrmBackupOption NewOptionsView(bool p_bValid)
        {
            ViewDTO dto = new ViewDTO();
            // The view keeps this same dto, so the fields set on it below reach the view.
            SysFrmBackupOption view = new SysFrmBackupOption(new Navigator(null), dto, new Manager());
            dto.m_ObjSysFrmBackupOptionDTO.m_bisEmailSelect = p_bValid;
            dto.m_ObjSysFrmBackupOptionDTO.m_LstSelectedFolders = new List<Folder> { new Folder(null, "tester@hotmail.com", null, "INBOX") };
            HistoryTests.Field<TextBox>(view, "txtDestinationPath").Text = TestPaths.NewDir();
            return view;
        }

        /// <summary>Runs the view's handler; every message box it opens is read and closed. Returns their texts.</summary>
        internal static List<string> ClickClosingMessages(SysFrmBackupOption p_View, string p_strHandler, object p_Sender = null)
        {
            List<string> shown = new List<string>();
            // A Windows Forms timer ticks on the UI thread, and a modal message box runs its own
            // message loop, so ticks keep arriving while the handler waits for the box.
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    // The open forms are copied to a list first because closing a form changes
                    // Application.OpenForms while it is being enumerated.
                    foreach (Form form in new List<Form>(Application.OpenForms.Cast<Form>()))
                    {
                        // Mono's MessageBoxForm keeps its text in msgbox_text.
                        FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        // When the form has no such field, its caption is recorded instead.
                        shown.Add(text == null ? form.Text : (string)text.GetValue(form));
                        form.Close();
                    }
                };
                timer.Start();
                // The handler runs on this thread and returns only after each box it opened has
                // been closed; disposing the timer then stops the ticks.
                typeof(SysFrmBackupOption).GetMethod(p_strHandler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(p_View, new object[] { p_Sender, EventArgs.Empty });
            }
            return shown;
        }
    }
}
