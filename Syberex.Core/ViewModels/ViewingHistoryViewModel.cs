/*
 * Shows the viewing history as a list of at most twenty playable media items, newest first. The
 * initial load and a delayed reload after each track-change message both refill a reactive list. A
 * filtered, mapped collection of content wrappers is derived from that list for the view. Clearing
 * asks for confirmation before deleting every stored entry, and leaving the view trims the
 * database to the same twenty newest entries. IsBusy and whether the list has items decide when
 * the clear command can run.
 */
using MvvmCross.Core.ViewModels;
using Peltetix.Cross.Core.Contracts;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Platform;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syberex.Core.Messages;
using Syberex.Core.Services;
using Peltetix.Plugins.Dialogs.Core.Enums;
using Peltetix.Plugins.Dialogs.Core.Contracts;
using Peltetix.Plugins.Dialogs.Core.Configs;
using Syberex.DataAccess;
using Syberex.DataAccess.Models;
using ReactiveUI;
using Torrorex.Cross.Core.PModels;
using Torrorex.DataAccess.Models;

namespace Syberex.Core.ViewModels
{
    public class ViewingHistoryViewModel : PlayerOwnerViewModel, IPeltetixCloseable
    {
        private const int _historyItemsCount = 20;
        /// <summary>
        /// Token source of the reload started by the latest track-change message. It is replaced on
        /// each message, so an older pending reload sees cancellation.
        /// </summary>
        private CancellationTokenSource _reloadCts;
        private IMvxMessenger Messenger => Mvx.Resolve<IMvxMessenger>();
        private MvxSubscriptionToken _msgSubscription;
        
        private ReactiveList<ViewHistory> _list;

        public ViewingHistoryViewModel(IAudioService audioService, IDownloadManager downloadManager, IPeltetixDialogService dialogService, IDataService dataService) : base(audioService, downloadManager, dialogService, dataService)
        {
            _list = new ReactiveList<ViewHistory>();
            // Only entries whose ParentId matches a known parent pass the filter, so First in the
            // mapping always finds a parent and does not throw.
            Contents = _list.CreateDerivedCollection(x => new ContentWrapper<MediaContent>(new MediaContent
                {
                    Id = x.ContentId,
                    Title = x.Title,
                    Duration = x.Duration,
                    RealDuration = x.RealDuration,
                    FileName = x.Url,
                    ParentId = x.ParentId,
                    Parent = AppContext.Parents.First(p => p.Id == x.ParentId)
                }), arg => AppContext.Parents.Any(x => x.Id == arg.ParentId));
        }

        protected override bool NeedsInternetConnection => true;

        private IMvxAsyncCommand _clearAllCommand;
        public IMvxAsyncCommand ClearAllCommand => _clearAllCommand ?? (_clearAllCommand = new MvxAsyncCommand(ClearAllExecute, CanClearAllExecute));

        private bool CanClearAllExecute()
        {
            // The command is disabled while busy or when nothing is listed. OnIsBusyChanged
            // re-raises CanExecuteChanged so the view picks this up.
            return !IsBusy && _list.Any();
        }

        private async Task ClearAllExecute()
        {
            var response = await DialogService.ShowConfirmDialog(
                    "حذف همه موارد",
                    "آیا تاریخچه مشاهدات به طور کامل پاک شود ؟",
                    new ConfirmConfig
                    {
                        NegativeText = "انصراف",
                        PositiveText = "تایید"
                    });

            // Any choice other than the positive action leaves the history untouched.
            if (response.SelectedAction != DialogActions.Positive) return;
            IsBusy = true;
                await DataService.RemoveAllViewingHistoryItemsAsync();
                _list.Clear();
            IsBusy = false;
            // The list is empty now, so this re-evaluation disables the command.
            ClearAllCommand.RaiseCanExecuteChanged();
        }

        protected async override Task InitAsync()
        {
            await ReloadAsync();
        }

        private async Task ReloadAsync(int delay = 0, CancellationToken cancellationToken = default(CancellationToken))
        {
            IsBusy = true;
            // With the default delay of zero this continues without waiting. The track-change path
            // passes 500 ms.
            await Task.Delay(delay);
            _list.Clear();
                var historyItems = await DataService.GetAllViewingHistoryItems();
                // The twenty most recent entries, newest first.
                var latestItems = historyItems.OrderByDescending(x => x.DateTime).Take(_historyItemsCount);
            // A newer reload cancels this token. Skipping AddRange here means the items of a
            // superseded reload are not added to the list after the newer reload has cleared it.
            if (cancellationToken.IsCancellationRequested) return;
            _list.AddRange(latestItems);
            IsBusy = false;
        }

        protected override void OnIsBusyChanged()
        {
            base.OnIsBusyChanged();
            PlaySelectedItemCommand.RaiseCanExecuteChanged();
            ClearAllCommand.RaiseCanExecuteChanged();
        }

        public override void OnNavigationFrom()
        {
            base.OnNavigationFrom();

            // This is called without await, so navigation does not wait for the trimming to
            // finish.
            TryRemoveExpiredItemsFromDb();
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ClearAllCommand.RaiseCanExecuteChanged();
        }

        private async Task TryRemoveExpiredItemsFromDb()
        {
            try
            {
                // Every id after the twenty most recent is passed for removal, matching the twenty
                // entries Take keeps on reload.
                var ids = (await DataService.GetAllViewingHistoryItems()).OrderByDescending(x => x.DateTime).Select(x => x.ContentId).Skip(_historyItemsCount);
                // For example, with 25 stored entries the ids of the 5 oldest are passed for
                // removal. Any failure here is caught and ignored.
                await DataService.RemoveViewingHistoryItems(ids);
            }
            catch (Exception)
            {
            }
        }

        protected override void InitialiseMessenger()
        {
            _msgSubscription = Messenger.SubscribeOnMainThread<CurrentTrackChangedMessage>(async m =>
            {
                // Messages whose PreContentId is null are ignored and do not reload the list.
                if (m.PreContentId != null)
                {
                    _reloadCts?.Cancel();
                    _reloadCts = new CancellationTokenSource();
                    // Cancellation is checked only after the delay and the fetch. A superseded
                    // reload therefore still waits and queries, but it adds nothing to the list.
                    await ReloadAsync(500, _reloadCts.Token);
                }
            });
        }
    }
}
