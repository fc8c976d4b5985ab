/*
 * Account states with explicit values; Indeterminate sits below zero at -1.
 */
namespace Syberex.DataAccess.Api
{
    public enum TorrorexAccountStatus
    {
        Indeterminate = -1,
        InValid = 0,
        Activated = 1,
        Valid = 2
    }
}
