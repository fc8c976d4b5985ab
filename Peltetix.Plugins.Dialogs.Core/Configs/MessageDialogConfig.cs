/*
 * Settings class for message dialogs; it declares no members at all.
 */
namespace Peltetix.Plugins.Dialogs.Core.Configs
{
    public class MessageDialogConfig
    {
    }
}
