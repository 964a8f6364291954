/*
 * Constructing MainClass creates an ActivationWindow and calls its ShowDialog method inside the
 * constructor.
 */
using System.Security;
using System.Timers;
using LicenseModule.View;
namespace LicenseModule
{
    public class MainClass
    {
        public MainClass()
        {
            ActivationWindow actWindow = new ActivationWindow();
            actWindow.ShowDialog();
        }
    }
}
