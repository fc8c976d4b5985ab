/*
 * Integer codes for package types: All is zero, Faqs is ten.
 */
namespace Torrorex.Shared.Enums
{
    public enum PackageTypes : int
    {
        All = 0,
        Faqs = 10
    }
}
