/*
 * Three colors that ShowMessage in the older contract can use.
 */
namespace Peltetix.Plugins.Dialogs.Core.Enums
{
    public enum PeltetixMessageColors
    {
        Red,
        Green,
        Nuteral
    }
}
