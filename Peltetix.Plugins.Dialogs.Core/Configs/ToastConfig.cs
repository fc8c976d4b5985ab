/*
 * Settings class for toasts; it declares no members at all.
 */
namespace Peltetix.Plugins.Dialogs.Core.Configs
{
    public class ToastConfig
    {
    }
}
