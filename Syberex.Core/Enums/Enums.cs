/*
 * Declares three small enums: dialog button roles, toast colors, and a three-way favorite state.
 */
using Syberex.DataAccess.Models;

namespace Syberex.Core.Enums
{
    public enum DialogButtons
    {
        Positive,
        Negative,
        Nuteral
    }

    public enum ToastColors
    {
        Red,
        Nuteral,
        Green
    }

    public enum FavoriteStates
    {
        Is,
        IsNot,
        Inditerminate
    }
}
