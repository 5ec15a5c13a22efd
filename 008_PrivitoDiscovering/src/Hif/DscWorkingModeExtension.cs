/*
 * IsDisabled returns true for Customer mode as well as for Disabled.
 */
namespace Privito.Discovering.Hif
{
    public static class DscWorkingModeExtension
    {
        public static bool IsDisabled(this DscWorkingMode mode)
        {
            return mode == DscWorkingMode.Disabled || mode == DscWorkingMode.Customer;
        }
    }
}
