// Namespaces of the program that files name in using lines; each holds one marker type.
namespace MailBackup.SysControls
{
    internal static class SysControlsNamespace { }
}

namespace MailBackup.Event
{
    internal static class EventNamespace { }
}

namespace MailBackup.View.HelpClass
{
    internal static class HelpClassNamespace { }
}

namespace MailBackup.View.Interface
{
    internal static class InterfaceNamespace { }
}
