/*
 * Shows the contents of one category picked on the previous screen. Init receives a NavObject,
 * sets the heading from it, then asks the data service for the contents of that id. The result is
 * published through Items, which the view binds to.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Peltetix.Cross.Core.Contracts;
using MvvmCross.Platform;
using Syberex.DataAccess;
using Syberex.DataAccess.Models;

namespace Syberex.Core.ViewModels
{
    public class RahnemoodContentViewModel : ViewModelBase,IPeltetixCloseable
    {
        private readonly IDataService _dataService;
        private ObservableCollection<RahnemoodContent> _items;
        private string _title;

        public RahnemoodContentViewModel(IDataService dataService)
        {
            _dataService = dataService;
        }

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                RaisePropertyChanged(()=>Title);
            }
        }

        public ObservableCollection<RahnemoodContent> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                RaisePropertyChanged(()=>Items);
            }
        }

        /// <summary>
        /// Called with the NavObject built by RahnemoodViewModel.ShowContentExecute, so Id and
        /// Title come from the chosen RahnemoodCategory.
        /// </summary>
        public async void Init(NavObject nav)
        {
            await InitAsync(nav.Id, nav.Title);
        }

        private async Task InitAsync(int id, string title)
        {
            // Title is set before the await, so the heading can show while the contents are still
            // loading.
            Title = title;
            var items = await _dataService.GetRahnemoodContents(id);
            // A new collection is assigned instead of filling the old one, so the Items setter
            // raises a single change notification for the whole list.
            Items = new ObservableCollection<RahnemoodContent>(items);
        }

        public class NavObject
        {
            public int Id { get; set; }
            public string Title { get; set; }
        }
    }
}
