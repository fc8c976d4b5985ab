/*
 * Names the kind of change, insert, update or remove, that EntitiyChangedMessage carries.
 */
namespace Syberex.DataAccess.Messages
{
    public enum DbActions
    {
        Insert,
        Update,
        Remove
    }
}
