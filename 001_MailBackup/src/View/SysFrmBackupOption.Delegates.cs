/*
 * Declares the delegate types of the backup option control: callbacks taking a folder Hashtable, a
 * button position passed by reference, a float value, or nothing for the start button.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using DevComponents.Tree;
using MailBackup.Common;
using MailBackup.Model;
using MailBackup.Presenter;
using MailBackup.Properties;

namespace MailBackup.View;

public partial class SysFrmBackupOption : UserControl
{
    internal delegate void AddFoldersListView(Hashtable p_Folders);

    internal delegate void AddSelectAllFolder(ref Point p_BtnPoint);

    internal delegate void FolderList(Hashtable p_ObjHTFolderList);

    public delegate void StartBtnClick();

    internal delegate void UpdatePerc(float p_fPerc);
}
