/*
 * Lists the categories and opens the contents of whichever one the user picks. InitAsync loads the
 * categories from the data service into Titles. ShowContentCommand, given a RahnemoodCategory,
 * navigates to RahnemoodContentViewModel and passes that category's Id and Title in a NavObject.
 * PhotoName and the fixed Title feed the header.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Peltetix.Cross.Core.Contracts;
using MvvmCross.Core.ViewModels;
using Syberex.DataAccess;
using Syberex.DataAccess.Models;

namespace Syberex.Core.ViewModels
{
    public class RahnemoodViewModel : ViewModelBase,IPeltetixCloseable
    {
        private readonly IDataService _dataService;
        
        private ObservableCollection<RahnemoodCategory> _titles;
        private string _photoName;
        /// <summary>
        /// Title is an auto-property with a fixed initial value and raises no change notification,
        /// so later assignments will not reach an already bound view.
        /// </summary>
        public string Title { get; set; } = "رهنمودهای رهبر معظم به ذاکران اهل‌بیت (ع)";
        private MvxCommand<RahnemoodCategory> _showContentCommand;

        public RahnemoodViewModel(IDataService dataService)
        {
            _dataService = dataService;
            // Set through the property rather than the field, so the change notification is raised
            // as well.
            PhotoName = "rahbar2";
        }

        public MvxCommand<RahnemoodCategory> ShowContentCommand
        {
            // The command is created on first access and cached, so every binding gets the same
            // instance.
            get { return _showContentCommand ?? (_showContentCommand = new MvxCommand<RahnemoodCategory>(ShowContentExecute)); }
        }

        private void ShowContentExecute(RahnemoodCategory arg)
        {
            // The navigation parameters carry only Id and Title, and the target view model reloads
            // the contents itself using that Id.
            ShowViewModel<RahnemoodContentViewModel>(new RahnemoodContentViewModel.NavObject
            {
                Id = arg.Id,
                Title = arg.Title
            });
        }

        public string PhotoName
        {
            get { return _photoName; }
            set
            {
                _photoName = value;
                RaisePropertyChanged(()=>PhotoName);
            }
        }

        public ObservableCollection<RahnemoodCategory> Titles
        {
            get { return _titles; }
            set
            {
                _titles = value;
                RaisePropertyChanged(()=>Titles);
            }
        }

        /// <summary>
        /// The category list is loaded on initialization and assigned as a new collection, which
        /// notifies the bound list once.
        /// </summary>
        protected override async Task InitAsync()
        {
            var titles = await _dataService.GetRahnemoodTitles();
            Titles = new ObservableCollection<RahnemoodCategory>(titles);
        }

    }
}
