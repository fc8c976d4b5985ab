/*
 * Lists the places a divider can take: top, bottom, or none.
 */
namespace Peltetix.Cross.Core.Enums
{
    public enum DividerPosition
    {
        Top,
        Bottom,
        None
    }
}
