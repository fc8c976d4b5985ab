/*
 * A media item's kind, numbered explicitly from 0 to 3.
 */
namespace Torrorex.DataAccess.Models.Enums
{
    public enum MediaTypes
    {
        Audio = 0,
        Video = 1,
        UnKnown =2,
        NotSet=3
    }
}
