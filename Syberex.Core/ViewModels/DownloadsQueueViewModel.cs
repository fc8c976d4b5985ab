/*
 * Keeps a bound list of unfinished downloads (pending, running, paused or failed) in step with the
 * download manager. InitAsync and ReloadAsync load the list from the data service, filtered and
 * ordered by DownloadStatusComparer and then by date. Between OnNavigationTo and OnNavigationFrom,
 * status messages and progress events change single items in place or start a new reload. The item
 * click command asks the user by dialog whether to cancel, remove or re-download the clicked item.
 */
using Peltetix.Plugins.Dialogs.Core.Configs;
using Peltetix.Plugins.Dialogs.Core.Contracts;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Peltetix.Cross.Core.Contracts;
using Syberex.Core.Messages;
using Peltetix.Plugins.Dialogs.Core.Enums;
using Syberex.Core.Services;
using Syberex.DataAccess;
using Syberex.DataAccess.Models;
using MvvmCross.Platform;

namespace Syberex.Core.ViewModels
{
    public class DownloadsQueueViewModel : ViewModelBase, IPeltetixCloseable
    {
        /// <summary>
        /// Token from the status-message subscription made in OnNavigationTo; OnNavigationFrom
        /// needs it to unsubscribe.
        /// </summary>
        MvxSubscriptionToken _token;
        readonly IDownloadManager _downloadManager;
        readonly IDataService _dataService;
        readonly IPeltetixDialogService _dialogService;
        string _emptyQueueMassage;
        /// <summary>
        /// Resolved from the MvvmCross container again on each access rather than injected.
        /// </summary>
        IMvxMessenger _messenger => Mvx.Resolve<IMvxMessenger>();
        ObservableCollection<Download> _downloads = new ObservableCollection<Download>();
        /// <summary>
        /// The setter replaces the whole collection and raises a change, which is how ReloadAsync
        /// swaps in freshly loaded items.
        /// </summary>
        public ObservableCollection<Download> Downloads
        {
            get => _downloads;
            set
            {
                _downloads = value;
                RaisePropertyChanged(() => Downloads);
            }
        }
        MvxCommand<Download> _handleItemClickCommand;
        public string EmptyQueueMassage
        {
            get => _emptyQueueMassage;
            set
            {
                _emptyQueueMassage = value;
                RaisePropertyChanged(() => EmptyQueueMassage);
            }
        }
        /// <summary>
        /// Created lazily on first access and reused after that.
        /// </summary>
        public MvxCommand<Download> HandleItemClickCommand => _handleItemClickCommand ?? (_handleItemClickCommand = new MvxCommand<Download>(async item =>
        {
                switch (item.Status)
                {
                    // Unfinished items only offer cancellation; the download is cancelled only if
                    // the user picks the positive action.
                    case DownloadStatus.Running:
                    case DownloadStatus.Pending:
                    case DownloadStatus.Paused:
                        var response = await _dialogService.ShowConfirmDialog("لغو دانلود", "آیا برای لغو دانلود انتخاب شده مطمئنید؟", new ConfirmConfig { PositiveText = "لغو دانلود", NegativeText = "انصراف" });
                        if (response.SelectedAction == DialogActions.Positive)
                        {
                            await _downloadManager.CancelOrRemoveDownloadAsync(item.Id);
                            _dialogService.ShowSnackBar("دانلود مورد نظر لغو گردید .", ToastLenght.Long);
                        }
                        break;
                    // For a failed item, the negative action removes it and the positive action
                    // re-downloads it by MadahiId. Any other result leaves the item unchanged.
                    case DownloadStatus.Failed:
                        var dlgResponse = await _dialogService.ShowConfirmDialog("دانلود مجدد", "دانلود مورد انتخاب شده با خطا مواجه شده است. آیا تمایل دارید مجددا دانلود گردد؟", new ConfirmConfig { PositiveText = "دانلود مجدد", NegativeText = "انصراف" });
                        if (dlgResponse.SelectedAction == DialogActions.Negative)
                        {
                            await _downloadManager.CancelOrRemoveDownloadAsync(item.Id);
                            _dialogService.ShowSnackBar("دانلود مورد نظر لغو گردید .", ToastLenght.Long);
                        }
                        else if (dlgResponse.SelectedAction == DialogActions.Positive)
                        {
                            await _downloadManager.RedownloadAsync(item.MadahiId);

                        }
                        break;
                }

        }));
        /// <summary>
        /// Subscribes on the main thread, so the handlers below may change Downloads and its items
        /// directly.
        /// </summary>
        public void OnNavigationTo()
        {
            _token = _messenger.SubscribeOnMainThread<DownloadStatusChangedMessage>(async x =>
            {
                switch (x.NewStatus)
                {
                    // These statuses mean the item is no longer queued, so it is dropped from the
                    // list if present.
                    case DownloadStatus.NotDownloaded:
                    case DownloadStatus.Indeterminate:
                        var item = GetItemIfExists(x.DownloadId);
                        if (item != null)
                            Downloads.Remove(item);
                        break;
                    case DownloadStatus.Paused:
                        var pausedItem = GetItemIfExists(x.DownloadId);
                        if (pausedItem != null)
                            pausedItem.Status = DownloadStatus.Paused;
                        break;
                    case DownloadStatus.Running:
                        var runningItem = GetItemIfExists(x.DownloadId);
                        // Assigns the status only when it differs, so an item that is already
                        // running is left alone.
                        if (runningItem != null && runningItem.Status != DownloadStatus.Running)
                            runningItem.Status = DownloadStatus.Running;
                        break;
                    // The failed item is marked and moved to the last position, which matches
                    // where the comparer's order puts failed items on a full reload.
                    case DownloadStatus.Failed:
                        var failedItem = GetItemIfExists(x.DownloadId);
                        if (failedItem != null)
                        {
                            failedItem.Status = DownloadStatus.Failed;
                            failedItem.ErrorMessage = x.Reason;
                            // move it to bottom
                            Downloads.Move(Downloads.IndexOf(failedItem), Downloads.Count - 1);
                        }
                        break;
                    // These statuses can add an item to the queue or take one out, so the list is
                    // reloaded. Any reload still in flight is cancelled first, so its older result
                    // cannot overwrite the newer one.
                    case DownloadStatus.Completed:
                    case DownloadStatus.Pending:
                        _currentCts?.Cancel();
                        _currentCts?.Dispose();
                        _currentCts = new CancellationTokenSource();
                        await ReloadAsync(_currentCts.Token);
                        break;
                }

            });
            _downloadManager.ProgressChanged += _downloadManager_ProgressChanged;
        }
        /// <summary>
        /// Progress events can come for downloads that are not in the list; those are ignored.
        /// </summary>
        void _downloadManager_ProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            var item = GetItemIfExists(e.DownloadId);
            if (item != null)
                item.Progress = e.Progress;
        }
        private Download GetItemIfExists(int downloadId)
        {
            return Downloads?.FirstOrDefault(x => x.Id == downloadId);
        }

        /// <summary>
        /// Uses the initial token source created with the field, so this first load can be
        /// cancelled if a status message starts a reload.
        /// </summary>
        protected async override Task InitAsync()
        {
            await ReloadAsync(_currentCts.Token);

        }
        /// <summary>
        /// Keeps only the four queue statuses, which are the only ones the comparer accepts.
        /// Sorting descending by the comparer gives Paused, then Running, then Pending, then
        /// Failed; items with the same status are ordered by ascending Date.
        /// </summary>
        async Task<IEnumerable<Download>> FetchDownloadsWithOrder()
        {
            var downloads = await _dataService.GetAllDownloadsAsync();
            var queueItems = downloads.Where(x=> x.Status == DownloadStatus.Pending || x.Status == DownloadStatus.Running || x.Status == DownloadStatus.Failed || x.Status == DownloadStatus.Paused);
            var sortedItems = queueItems
                .OrderByDescending(x => x.Status, new DownloadStatusComparer())
                .ThenBy(x => x.Date);
            return sortedItems;
        }

        /// <summary>
        /// Removes the subscription and the event handler added in OnNavigationTo.
        /// </summary>
        public void OnNavigationFrom()
        {
            _messenger.Unsubscribe<DownloadStatusChangedMessage>(_token);
            _downloadManager.ProgressChanged -= _downloadManager_ProgressChanged;
        }

        CancellationTokenSource _currentCts = new CancellationTokenSource();
        /// <summary>
        /// Checks cancellation both before the fetch and after it. A reload that was superseded
        /// while waiting therefore never assigns Downloads. The continuation runs on the
        /// synchronization context captured at call time, so Downloads is replaced on that context.
        /// </summary>
        private async Task ReloadAsync(CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }
            await this.FetchDownloadsWithOrder().ContinueWith(t1 =>
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    return;
                }
                Downloads = new ObservableCollection<Download>(t1.Result);
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public DownloadsQueueViewModel(IDownloadManager downloadManager, IDataService dataService, IPeltetixDialogService dialogService)
        {
            _downloadManager = downloadManager;
            _dataService = dataService;
            _dialogService = dialogService;
        }
    }
    /// <summary>
    /// Ranks the statuses from highest to lowest as Paused, Running, Pending, Failed. For example,
    /// Compare(Running, Pending) reaches the Running case with y not Paused and returns 1.
    /// Compare(Pending, Running) returns -1.
    /// </summary>
    class DownloadStatusComparer : IComparer<DownloadStatus>
    {
        public int Compare(DownloadStatus x, DownloadStatus y)
        {
            // Equal statuses return 0 before the switch, so even unsupported statuses compare as
            // equal to themselves.
            if(x == y)
                return 0;
            switch (x)
            {
                case DownloadStatus.Paused:
                    return 1;
                case DownloadStatus.Running:
                    return y == DownloadStatus.Paused ? -1 : 1;

                case DownloadStatus.Pending:
                    return y == DownloadStatus.Running || y == DownloadStatus.Paused ? -1 : 1;

                case DownloadStatus.Failed:
                    return y == DownloadStatus.Running || y == DownloadStatus.Paused || y == DownloadStatus.Pending ? -1 : 1;
                // Any status other than the four queue statuses throws when compared with a
                // different status.
                default:
                    throw new System.ArgumentException("Not Supported DowlaodStatus");
            }
        }
    }
}
