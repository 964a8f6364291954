using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using MailBackup.Common;
using MailBackup.Presenter;
using MailBackup.View;

namespace MailBackup
{
    internal static class Program
    {
        /// <summary>
        /// Starts the program on the login view.
        /// </summary>
        [STAThread]
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            FrmMain lMainForm = Start();
            Application.Run(lMainForm);

            // Reader and writer threads end with the program.
            Environment.Exit(0);
        }

        /// <summary>
        /// Sets up the logger and product, creates the main form with the Navigator and Manager,
        /// and shows the login view in it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static FrmMain Start()
        {
            // The program's log (MailBackup.log beside it) serves the mail reader too.
            TORTEZA.WebMailReader.CloudMailReader.m_objLogFile = MessageConst.m_ExceptionLogger;
            Constants.ProductName = Product.HotMailBackup;
            Constants.ActiveCheckBoxImage = Constants.CheckBoxCheckedImage = SysFrmBackupOption.DrawCheckBox(true);
            Constants.CheckBoxUncheckedImage = Constants.ProductBtnUncheckedImage = SysFrmBackupOption.DrawCheckBox(false);

            FrmMain lMainForm = new FrmMain();
            Navigator lNavigator = new Navigator(lMainForm);
            Manager lManager = new Manager();
            lMainForm.m_ObjNavigator = lNavigator;
            lMainForm.m_ObjManager = lManager;
            lNavigator.NavigateToView(ViewNames.SysFrmLoginInfo, lManager);
            return lMainForm;
        }
    }
}
