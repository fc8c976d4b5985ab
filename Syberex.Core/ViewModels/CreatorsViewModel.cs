/*
 * Feeds a credits screen. InitAsync sets fixed header strings for the producer title, name and
 * creation date. It then awaits the data service's creator list and wraps it in an
 * ObservableCollection. Each property setter raises change notification so bound views refresh.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Syberex.DataAccess;
using Syberex.DataAccess.Models;

namespace Syberex.Core.ViewModels
{
    public class CreatorsViewModel : ViewModelBase
    {
        private readonly IDataService _dataService;

        public CreatorsViewModel(IDataService dataService)
        {
            _dataService = dataService;
        }

        private string _creatorCoName;
        public string CreatorCoName
        {
            get { return _creatorCoName; }
            set
            {
                _creatorCoName = value;
                RaisePropertyChanged(() => CreatorCoName);
            }
        }

        private string _creatorCoTitle;
        public string CreatorCoTitle
        {
            get { return _creatorCoTitle; }
            set
            {
                _creatorCoTitle = value;
                RaisePropertyChanged(() => CreatorCoTitle);
            }
        }

        private ObservableCollection<Creator> _creators;
        /// <summary>
        /// The whole collection is replaced rather than changed item by item; the setter's
        /// notification tells bindings to switch to the new instance.
        /// </summary>
        public ObservableCollection<Creator> Creators
        {
            get { return _creators; }
            set
            {
                _creators = value;
                RaisePropertyChanged(() => Creators);
            }
        }

        /// <summary>
        /// The header strings are assigned before the await, so they show while the list loads. If
        /// GetCreatorsAsync throws, Creators keeps its earlier value, which is null unless set
        /// before.
        /// </summary>
        protected override async Task InitAsync()
        {
            CreatorCoTitle = "تولید کننده";
            CreatorCoName = "شرکت نمونه";
            CreationDate = "زمستان 1394";
            Creators = new ObservableCollection<Creator>(await _dataService.GetCreatorsAsync());
        }

        private string _creationDate;
        public string CreationDate
        {
            get { return _creationDate; }
            set
            {
                _creationDate = value;
                RaisePropertyChanged(() => CreationDate);
            }
        }
    }
}
