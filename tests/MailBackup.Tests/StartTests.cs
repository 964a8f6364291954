/*
 * Opens the startup form and the About screen, then checks their texts by walking the control
 * tree. Other test classes use Descendants for the same purpose.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using MailBackup.Common;
using MailBackup.Presenter;
using MailBackup.View;
using Xunit;

namespace MailBackup.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsTheLoginViewInTheTitledMainForm()
        {
            using (FrmMain main = Program.Start())
            {
                // The main form's title is the product title and the version joined by a space.
                Assert.Equal(AppSettings.ProductTitle + " " + AppSettings.Version, main.Text);
                Assert.Single(Descendants(main).OfType<SysFrmLoginInfo>());
            }
        }

        [Fact]
        public void AboutScreenIsFilledByItsPresenter()
        {
            // ProductName is static and is set before ReadResources fills the screen from it.
            Constants.ProductName = Product.HotMailBackup;
            using (AboutUs about = new AboutUs())
            {
                new AboutUsPresenter(about).ReadResources();
                string[] texts = Descendants(about).Select(c => c.Text).ToArray();
                Assert.Contains(AppSettings.ProductTitle + " " + AppSettings.VersionSequence, texts);
                Assert.Contains(texts, t => t.Contains(DateTime.Now.Year.ToString()));
                Assert.Contains(texts, t => t.StartsWith("http"));
            }
        }

        internal static System.Collections.Generic.IEnumerable<Control> Descendants(Control root)
        {
            foreach (Control c in root.Controls)
            {
                yield return c;
                // Depth-first: each control is yielded before its children, through recursion.
                foreach (Control d in Descendants(c)) yield return d;
            }
        }
    }
}
