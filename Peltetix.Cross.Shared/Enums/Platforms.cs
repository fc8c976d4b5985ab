/*
 * Platform identifiers numbered explicitly from 1, so zero matches no named member.
 */
namespace Peltetix.Cross.Shared.Enums
{
    public enum Platforms { Android = 1, Ios = 2, Windows = 3, WindowsPhone = 4 }
}
