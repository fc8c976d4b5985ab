/*
 * Shows a loaded list of Madah items, filters it by search text, and sends a tapped item either to
 * its detail page or, when locked, to a purchase prompt. InitAsync loads the full list once into
 * the shared AppContext.Parents, and Madahan holds a copy that each search clears and refills.
 * While the network is connected and the view is active, a reactive pipeline asks the REST service
 * for each item's new-content count, at most eight requests at a time. It cancels the running
 * token when either condition drops or the view is activated again. A messenger subscription
 * records visits, so later counts start from the new visit time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;

using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.Exceptions;
using MvvmCross.Plugins.Messenger;

using Peltetix.Plugins.Dialogs.Core.Configs;
using Peltetix.Plugins.Dialogs.Core.Contracts;
using Peltetix.Plugin.VersionManager.Core.Contracts;

using Torrorex.Shared.Api.Helpers;
using Torrorex.Shared.Api.Services.Contracts;
using Torrorex.Shared.Helpers;

using Syberex.Common;
using Syberex.DataAccess;
using Syberex.DataAccess.Contracts;
using Syberex.DataAccess.Models;
using Syberex.Core.Exts;
using Syberex.Core.Helpers;
using Syberex.Core.Messages;

namespace Syberex.Core.ViewModels
{
    public class MadahanViewModel : ViewModelBase
    {
        private readonly IDataService _dataService;
        private readonly IRestDataService _restService;
        private readonly IPeltetixDialogService _dialogService;
        private readonly IVersionManager _versionManager;
        private readonly ICommonRestService _commonRest;

        private bool _updated;

        /// <summary>
        /// Shared by all count requests started in one activation; replaced on each activation and
        /// cancelled on deactivation, so results from a stale activation are dropped.
        /// </summary>
        private CancellationTokenSource _currentCTS;

        private IVersionManager VersinManager
        { get { return Mvx.Resolve<IVersionManager>(); } }

        private IMvxMessenger Messenger
        { get { return Mvx.Resolve<IMvxMessenger>(); } }

        private MvxSubscriptionToken _token;

        private string _searchTerm = string.Empty;
        public string SearchTerm
        {
            get { return _searchTerm; }
            set
            {
                if (value == _searchTerm)
                    return;
                _searchTerm = value;
                RaisePropertyChanged(() => SearchTerm);

                DoSearch(value);
            }
        }

        private MvxCommand<Madah> _showMadahCommand;
        public MvxCommand<Madah> ShowMadahCommand
        {
            get { return _showMadahCommand ?? (_showMadahCommand = new MvxCommand<Madah>(ShowMadahExecute, CanShowMadahExecute)); }
        }

        private bool CanShowMadahExecute(Madah arg)
        {
            return true;
        }

        /// <summary>
        /// Locked items never open; a positive answer in the confirm dialog navigates to billing
        /// and any other answer does nothing.
        /// </summary>
        private async void ShowMadahExecute(Madah arg)
        {
            if (arg.Locked)
            {
                var response = await _dialogService.ShowConfirmDialog("غیر فعال", "مورد انتخاب شده تنها در نسخه کامل برنامه قابل دسترس می باشد.", new ConfirmConfig() { PositiveText = "ارتقاء به نسخه کامل", NegativeText = "انصراف" });
                if (response.SelectedAction == Peltetix.Plugins.Dialogs.Core.Enums.DialogActions.Positive)
                {
                    ShowViewModel<BillingViewModel>();
                }
            }
            else
            {
                // The stored color is prefixed with '#' before being handed to the detail view.
                ShowViewModel<MadahViewModel>(new MadahViewModel.NavObject { MadahId = arg.Id, ExtractedColor = "#" + arg.ExtractedColor });
            }
        }

        public MvxCommand DoPurchaseAppCommand
        {
            get
            {
                // A new command is built on every read of this property.
                return new MvxCommand(() => { ShowViewModel<ContentSearchViewModel>(new ContentSearchViewModel.NavObject { MadahId = 0 }); });
            }
        }

        /// <summary>
        /// Reads the shared full list, so a search always filters every loaded item rather than the
        /// current filtered result.
        /// </summary>
        private IList<Madah> _all { get { return AppContext.Parents; } }

        public MadahanViewModel(IDataService dataService, IRestDataService restService, IPeltetixDialogService dialogService,
            IVersionManager versionManager, ICommonRestService commonRest)
        {
            // With this set to false, property change notifications fire on whatever thread sets
            // the property instead of being marshalled to the UI thread.
            ShouldAlwaysRaiseInpcOnUserInterfaceThread(false);

            _versionManager = versionManager;
            _commonRest = commonRest;
            _dataService = dataService;
            _restService = restService;
            _dialogService = dialogService;

            // Emits only after both the connection stream and _activated have produced a value,
            // then on every change of either; true means connected and active.
            var isActiveOb = ConnectionHelper.ConnectionObservable.CombineLatest(_activated, (connected, activated) => connected && activated);

            isActiveOb.Where(x => !x).Subscribe(x =>
            {
                // Losing the connection or pausing cancels the token, so in-flight counts throw
                // once their requests return and are discarded.
                _currentCTS?.Cancel();
            });

            // Each activation cancels the previous token, waits two seconds, then queries every
            // item whose update check passes. Cancellation maps to -1, which is never written. Any
            // other error maps to null, which is written. For example, a request cancelled by a
            // pause leaves the old count in place, while a server failure clears it to null. The
            // check is repeated before writing because an earlier result may already have updated
            // the item.
            isActiveOb
                .Where(x => x).Do(x =>
                {
                    _currentCTS?.Cancel();
                    _currentCTS = new CancellationTokenSource();
                })
                // Delayed onto the main thread, where searches change the list, so it is read
                // whole there; before the first load there is nothing to count.
                .Delay(TimeSpan.FromSeconds(2), ReactiveUI.RxApp.MainThreadScheduler)
                .SelectMany(_ => (Madahan ?? new ObservableCollection<Madah>()).Where(x => x.CheckIfNewContentsCountNeedsUpdate()))
                .Select(x => new { Item = x, cancellation = _currentCTS })
                .ObserveOn(ReactiveUI.RxApp.MainThreadScheduler)
                .Select(x => Observable.Defer(() =>
                       GetNewContentsCount(x.Item, x.cancellation.Token).ToObservable()
                       .Catch<int?, OperationCanceledException>(ex => Observable.Return<int?>(-1))
                       .Catch<int?, Exception>(ex => Observable.Return(default(int?))))
                    .Select(y => new Tuple<Madah, int?>(x.Item, y)))
                .Merge(8)
                .Subscribe(result => { if ((result.Item2 != -1 || result.Item2 == null) && result.Item1.CheckIfNewContentsCountNeedsUpdate()) { result.Item1.NewContentsCount = result.Item2; } });

            // The token is kept in a field because the MvvmCross messenger holds subscribers
            // weakly by default and would drop the handler once the token was collected.
            _token = Messenger.Subscribe<CategoryVisitedMessage>(async m =>
            {
                // Only the item in the displayed list is updated, so a visit to an item hidden by
                // the current search is not recorded here.
                var cachedItem = Madahan?.FirstOrDefault(x => x.Id == m.CategoryId);
                cachedItem?.UpdateLastVisitDateTime();
                if (cachedItem != null)
                    await cachedItem.SaveChanges();
            });
        }

        ObservableCollection<Madah> _madahan;
        public ObservableCollection<Madah> Madahan
        {
            get { return _madahan; }
            set
            {
                _madahan = value;
                RaisePropertyChanged(() => Madahan);
            }
        }

        protected override async Task InitAsync()
        {
            try
            {
                IsBusy = true;

                var parents = (await _dataService.GetMadahanAsync()).ToList();
                var lockedIds = Mvx.Resolve<IAppSpecificValues>().GetLockedIds().ToList();
                // An item is locked when its Id appears in the app-specific locked list; unlocking
                // for purchased licences is applied next, and the result is sorted by Priority.
                parents.ForEach(x => x.Locked = lockedIds.Contains(x.Id));
                AppContext.Parents = parents.UnLockedMadahiesIfPurchased().OrderBy(x => x.Priority).ToList();

                IsBusy = false;
            }
            catch (Exception ex)
            {
                Mvx.TaggedError("Brimelor", "an exception occured when loading the madahan", ex.ToLongString());
                // A list that failed to load shows empty.
                AppContext.Parents = AppContext.Parents ?? new List<Madah>();
                IsBusy = false;
            }

            // The collection copies the items, so the Clear in DoSearch empties only the displayed
            // list and leaves AppContext.Parents intact.
            Madahan = new ObservableCollection<Madah>(AppContext.Parents);
        }

        protected override void OnLicenseUpdated()
        {
            base.OnLicenseUpdated();
            AppContext.Parents?.UnLockedMadahiesIfPurchased();
        }

        private void DoSearch(string term)
        {
            IsBusy = true;
            // Matching is a substring test on Name with string.Contains, which is ordinal and
            // case-sensitive.
            var filtered = _all.Where(x => x.Name.Contains(term.ApplyPersianYeKe()));
            Madahan.Clear();
            foreach (var madah in filtered)
                Madahan.Add(madah);
            IsBusy = false;
        }

        /// <summary>
        /// Pushes true on navigation to the view and false on pause; combined with connectivity in
        /// the constructor.
        /// </summary>
        Subject<bool> _activated = new Subject<bool>();

        public override void OnNavigationTo()
        {
            base.OnNavigationTo();
            _activated.OnNext(true);
        }

        public override void OnPause()
        {
            base.OnPause();
            _activated.OnNext(false);
        }

        async Task<int?> GetNewContentsCount(Madah madah, CancellationToken currentCtsToken)
        {
            // Checked before and after the request, so a cancellation that arrives while the call
            // is running still discards its result.
            currentCtsToken.ThrowIfCancellationRequested();
            // An item never visited is counted from the first of January 2008. Because of
            // ConfigureAwait(false), the rest of this method may run off the main thread.
            var result = await _restService.GetNewContentsCount(madah.Id, madah.LastVisitDateTime ?? new DateTime(2008, 1, 1)).ConfigureAwait(false);
            currentCtsToken.ThrowIfCancellationRequested();
            return result;
        }
    }
}
