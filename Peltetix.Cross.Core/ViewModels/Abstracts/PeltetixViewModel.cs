using MvvmCross.Core.ViewModels;

namespace Peltetix.Cross.Core.ViewModels.Abstracts
{
    /// <summary>
    /// base view model for all sub projects 
    /// </summary>
    public abstract class PeltetixViewModel : MvxViewModel
    {
        private string title;

        /// <summary>
        /// title 
        /// </summary>
        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
                // Raising the change after storing the value lets bound views read the new title.
                RaisePropertyChanged(nameof(Title));
            }
        }
    }
}
