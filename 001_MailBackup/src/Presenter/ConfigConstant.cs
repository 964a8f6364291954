/*
 * Holds activation and order values in mutable static fields shared across the assembly, starting
 * empty or zero.
 */
namespace MailBackup.Presenter
{
    public static class ConfigConstant
    {
        internal static string ActivationCode = "";
        internal static string OrderNumber = "";
        internal static long certserialnumber = 0;
        internal static long OrderId = 0;
        internal static string ProductId = "";
    }
}
