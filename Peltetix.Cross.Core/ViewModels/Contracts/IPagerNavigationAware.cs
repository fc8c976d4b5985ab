/*
 * Declares parameterless callbacks for navigating to and from an implementer.
 */
namespace Peltetix.Cross.Core.ViewModels.Contracts
{
    public interface IPagerNavigationAware
    {
        void OnNavigationFrom();
        void OnNavigationTo();
    }
}
