using MvvmCross.Core.ViewModels;

namespace Peltetix.Cross.Core.Presenter
{
    public interface IBrimelorRegionHost
    {
        /// <summary>
        /// показывает вьюху по реквесту
        /// </summary>
        /// <param name="request"></param>
        bool Show(MvxViewModelRequest request);
        /// <summary>
        /// сообщает о том, что текущую вью надо закрыть
        /// </summary>
        bool Close();
    }
}
