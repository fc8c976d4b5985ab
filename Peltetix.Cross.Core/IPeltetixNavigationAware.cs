namespace Peltetix.Cross.Core
{
    /// <summary>
    /// navigation interface for view models
    /// </summary>
    public interface IPeltetixNavigationAware
    {
        /// <summary>
        /// navigation is to the view model
        /// </summary>
        void OnNavigationTo();

        /// <summary>
        /// on pause is page
        /// </summary>
        void OnPause();

        /// <summary>
        /// on navigation from the page
        /// </summary>
        void OnNavigationFrom();
    }
}
