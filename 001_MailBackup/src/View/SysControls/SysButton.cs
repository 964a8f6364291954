using System.Windows.Forms;

namespace MailBackup.View.SysControls
{
    /// <summary>
    /// The program's flat button (browse, start, login, about).
    /// </summary>
    public class SysButton : Button
    {
        public SysButton()
        {
            FlatStyle = FlatStyle.Flat;
            BackgroundImageLayout = ImageLayout.Stretch;
        }
    }
}

