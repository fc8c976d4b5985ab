/*
 * One page of search results suited to UI binding. It holds an observable collection of items, the
 * token and page number echoed back, and a HasContinuation flag. That flag is the only property
 * that raises PropertyChanged.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace Torrorex.Shared.Api.Models.Responses
{
    public class ContentSearchResult<TContent> : INotifyPropertyChanged
    {
        public ContentSearchResult()
        {
            
        }

        public ObservableCollection<TContent> Result { get; set; }

        [JsonProperty("Token")]
        public string RequestToken { get; set; }
        public int PageNumber { get; set; }

        private bool _hasContinuation;
        public bool HasContinuation
        {
            get { return _hasContinuation; }
            // Raises the change even when the new value equals the old one.
            set
            {
                _hasContinuation = value;
                RaisePropertyChanged("HasContinuation");
            }
        }

        /// <summary>
        /// Neither read from nor written to JSON, so SearchTerm must be set locally.
        /// </summary>
        [JsonIgnore]
        public string SearchTerm { get; set; }

        private void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged == null)
                return;
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
