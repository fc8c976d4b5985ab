/*
 * Two toast lengths, each with an explicit integer value assigned.
 */
namespace Peltetix.Plugins.Dialogs.Core.Enums
{
    public enum ToastLenght
    {
        Short=2500,
        Long=4000
    }
}
