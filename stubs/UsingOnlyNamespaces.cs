// Stand-in for outside namespaces the program and the reader only name in `using` lines: nothing of
// theirs is used. A namespace exists in metadata only with a type in it, hence one empty internal class each.
namespace TORTEZA.SysLocalLibrary { internal static class NamespaceAnchor { } }

namespace SysTools.Web.CustomerManagement.Client.Models { internal static class NamespaceAnchor { } }

namespace Google.GData.Contacts { internal static class NamespaceAnchor { } }

namespace CCustomerLib { internal static class NamespaceAnchor { } }

namespace LicenseModuleNew { internal static class NamespaceAnchor { } }

namespace MailExaminer.Application.Utility { internal static class NamespaceAnchor { } }

namespace Logger { internal static class NamespaceAnchor { } }

namespace MessagingHelper { internal static class NamespaceAnchor { } }

namespace MailExaminerCommon { internal static class NamespaceAnchor { } }

namespace MailExaminer.Password { internal static class NamespaceAnchor { } }
