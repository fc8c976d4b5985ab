using System;

namespace Peltetix.Cross.Core.Presenter
{
    /// <summary>
    /// model data representer interface 
    /// </summary>
    public interface IBrimelorRegionPresenter
    {
        /// <summary>
        /// регистрация хоста
        /// </summary>
        /// <param name="host"></param>
        /// <param name="viewModelType"></param>
        void RegisterRegionHost(IBrimelorRegionHost host, Type viewModelType);

        /// <summary>
        /// анрегистрация хоста
        /// </summary>
        /// <param name="host"></param>
        /// <param name="viewModelType"></param>
        void UnRegisterRegionHost(IBrimelorRegionHost host, Type viewModelType);
    }
}
