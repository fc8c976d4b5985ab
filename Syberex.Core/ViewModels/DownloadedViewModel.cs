/*
 * Shows completed downloads as a list of playable media content. InitAsync loads every download,
 * keeps the completed ones newest first and fills a reactive source list. A derived collection
 * turns each one into a ContentWrapper of MediaContent and skips downloads whose MadahId matches
 * no parent in AppContext.Parents. While the view is navigated to, a messenger subscription adds
 * newly completed downloads at the top and drops ones reported as Indeterminate. Removing an item
 * asks for confirmation, stops playback if that item is the current track, and then hands the
 * download id to the download manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Peltetix.Cross.Core.Contracts;
using Peltetix.Plugins.Dialogs.Core.Configs;
using Peltetix.Plugins.Dialogs.Core.Contracts;
using MvvmCross.Plugins.Messenger;
using ReactiveUI;
using Torrorex.Cross.Core.PModels;
using Torrorex.DataAccess.Models;
using Syberex.Core.Messages;
using Syberex.Core.PModels;
using Syberex.Core.Services;
using Syberex.DataAccess;
using Syberex.DataAccess.Models;

namespace Syberex.Core.ViewModels
{
    public class DownloadedViewModel : PlayerOwnerViewModel,IPeltetixCloseable
    {
        private readonly IDataService _dataService;

        /// <summary>
        /// Kept so OnNavigationFrom can unsubscribe; because the subscription is weak, this token
        /// is also what keeps the handler alive.
        /// </summary>
        private MvxSubscriptionToken _token;

        /// <summary>
        /// Holds Download records in newest-first order; Contents follows its inserts, removals and
        /// clears.
        /// </summary>
        private ReactiveList<Download> _source;

        private IMvxMessenger _messenger => Mvx.Resolve<IMvxMessenger>();

        public DownloadedViewModel(IAudioService audioService,
            IDownloadManager downloadManager, 
            IPeltetixDialogService dialogService,
            IDataService dataService)
            : base(audioService,downloadManager,dialogService,dataService)
        {
            _dataService = dataService;

            PlayingWithNoLicenseIsAllowed = true;

            _source = new ReactiveList<Download>();

            // The filter runs before the selector, so the First call in the selector always finds
            // the parent that the Any check already matched.
            Contents = _source.CreateDerivedCollection(d =>
            {
                var content = new MediaContent
                {
                    Id =d.MadahiId,
                    Title = d.Title,
                    Duration = d.Duration,
                    FileName =d.Url,
                    ParentId=d.MadahId,
                    Parent=AppContext.Parents.First(x=>x.Id==d.MadahId)
                };

                return new ContentWrapper<MediaContent>(content);
            }, arg => AppContext.Parents.Any(x => x.Id == arg.MadahId));
        }

        private MvxCommand<Download> _removeSelectedCommand;
        public MvxCommand<Download> RemoveSelectedCommand => _removeSelectedCommand ?? (_removeSelectedCommand =
                                                              new MvxCommand<Download>(RemoveSelectedExecute,
                                                                  CanRemoveSelectedExecute));

        /// <summary>
        /// Leaves the remove command unavailable while the view model is busy.
        /// </summary>
        private bool CanRemoveSelectedExecute(Download arg)
        {
            return !IsBusy;
        }

        private async void RemoveSelectedExecute(Download arg)
        {
            var result =
              await
                  DialogService.ShowConfirmDialog("حذف فایل دانلود شده", "آیا برای حذف مورد انتخاب شده مطمئنید ؟",
                      new ConfirmConfig()
                      {
                          PositiveText = "حذف",
                          NegativeText = "انصراف"
                      });
            if (result.SelectedAction == Peltetix.Plugins.Dialogs.Core.Enums.DialogActions.Positive)
            {
                // MadahiId is the value used as MediaContent.Id above, so this detects that the
                // item being removed is the one playing.
                if (CurrentTrack?.ContentWrapper.Content.Id == arg.MadahiId)
                {
                    AudioService.Stop();
                }

                // Uses the download record's own Id, not the content id compared above.
                await DownloadManager.CancelOrRemoveDownloadAsync(arg.Id);
            }
        }

        private async Task AddToListAsync(int downloadId)
        {
            var download=await _dataService.GetDownloadByIdAsync(downloadId);

            // Putting it at index 0 keeps the list in the same newest-first order that InitAsync
            // builds.
            _source.Insert(0, download);
        }

        protected override async Task InitAsync()
        {
            var downloads = await _dataService.GetAllDownloadsAsync();

            // Only completed downloads are listed; pending or failed ones stay out of the source.
            var completedDownloads = downloads.Where(x => x.Status == DownloadStatus.Completed);

            var orderedResults = completedDownloads.OrderByDescending(x => x.Date);

            _source.AddRange(orderedResults);
        }

        public override void OnNavigationTo()
        {
            base.OnNavigationTo();

            // Completed re-reads the record by id and adds it; Indeterminate removes the matching
            // record if it is present.
            _token = _messenger.Subscribe<DownloadStatusChangedMessage>(async x =>
            {
                if (x.NewStatus == DownloadStatus.Completed)
                {
                    await AddToListAsync(x.DownloadId);
                }

                if (x.NewStatus == DownloadStatus.Indeterminate)
                {
                    var item = _source?.FirstOrDefault(d => d.Id == x.DownloadId);

                    if (item != null)
                    {
                        _source.Remove(item);
                    }
                }

            }, MvxReference.Weak);
        }

        public override void OnNavigationFrom()
        {
            base.OnNavigationFrom();

            _messenger.Unsubscribe<DownloadStatusChangedMessage>(_token);
        }

        private async Task ReloadAsync()
        {
            var downloads = (await _dataService.GetAllDownloadsAsync())
               .Where(x => x.Status == DownloadStatus.Completed);

            var orderedResults = downloads.OrderByDescending(x => x.Date);

            // Clearing first rebuilds the list from storage instead of adding duplicates to it.
            _source.Clear();
            _source.AddRange(orderedResults);

        }

    }
}
