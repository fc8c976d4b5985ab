/*
 * Three values with explicit numbers; NotSet, at 0, is the default.
 */
namespace Syberex.DataAccess.Enums
{
    public enum MTypes
    {
        NotSet = 0,
        Marsieh = 1,
        Moludi = 2
    }
}
