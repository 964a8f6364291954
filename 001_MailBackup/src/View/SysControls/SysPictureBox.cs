/*
 * A PictureBox subclass that adds nothing; its constructor only calls the base constructor.
 */
using MailBackup.Common;
using MailBackup.Model;
using System.Web;
using System.Windows.Forms;
using SYSLocalLibrary;

namespace MailBackup.View.SysControls
{
    internal class SysPictureBox : PictureBox
    {
        public SysPictureBox() : base()
        {
        }
    }
}
