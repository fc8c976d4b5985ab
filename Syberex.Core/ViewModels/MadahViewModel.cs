/*
 * Shows the media contents of one parent item (a madah) as a paged list, with a row of subjects
 * that filter it. Init stores the navigation values and subscribes to favorite changes. InitAsync
 * fills both lists with placeholders, loads the madah, then loads the first page of contents and
 * the subject list. Scrolling sets LastVisibleItem, which fetches further pages through
 * LoadMoreAsync until a short page sets _allFetched. _requestNumber, _allFetched,
 * _currentSubjectId and _currentCts are shared by every loading path, and Items may end with one
 * ProgressModel or NoConnectionModel row that these paths add and remove.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using Torrorex.Cross.Core.PModels;
using Torrorex.DataAccess.Models;
using Torrorex.Shared.Api.Helpers;
using Torrorex.Shared.Api.Services.Contracts;
using Torrorex.Shared.Enums;
using Torrorex.Shared.Helpers;
using Syberex.Core.Messages;
using Syberex.Core.PModels;
using Syberex.Core.Services;
using Peltetix.Cross.Core.Contracts;
using Peltetix.Plugins.Dialogs.Core.Contracts;
using MvvmCross.Platform.Exceptions;
using MvvmCross.Plugins.Messenger;
using Syberex.DataAccess;
using Syberex.DataAccess.Contracts;
using Syberex.DataAccess.Messages;
using Syberex.DataAccess.Models;
using Subject = Syberex.DataAccess.Models.Subject;

namespace Syberex.Core.ViewModels
{
    public class MadahViewModel : PlayerOwnerViewModel, IPeltetixCloseable
    {
        private readonly IAudioService _audioService;
        private readonly IDownloadManager _downloadManager;
        private readonly IPeltetixDialogService _dialogService;
        private readonly IRestDataService _restDataService;
        /// <summary>
        /// Token for content loads. Changing the subject filter cancels it and replaces it, so a
        /// fetch still running for the old subject stops at its ThrowIfCancellationRequested check
        /// instead of appending rows.
        /// </summary>
        private CancellationTokenSource _currentCts = new CancellationTokenSource();
        private CancellationTokenSource _currentSubjectsCts = new CancellationTokenSource();
        /// <summary>
        /// Next page number to request, starting at 1. It only advances after a page loads, so a
        /// retry asks for the same page, and refresh or a filter change set it back to 1.
        /// </summary>
        private int _requestNumber = 1;
        private int _madahId;
        /// <summary>
        /// Page size sent to the REST service. A page with fewer items marks the list as complete:
        /// for example, 25 items returned sets _allFetched.
        /// </summary>
        private const int _loadingCount = 40;
        private MvxSubscriptionToken _entitychangesSubscription;

        public MadahViewModel(IDataService dataService, IAudioService audioService,
            IDownloadManager downloadManager, IPeltetixDialogService dialogService, IRestDataService restDataService)
            : base(audioService, downloadManager, dialogService, dataService)
        {
            _downloadManager = downloadManager;
            _dialogService = dialogService;
            _restDataService = restDataService;
        }

        protected override bool NeedsInternetConnection => true;

        public bool CanRefresh
        {
            get { return _canRefresh; }
            set
            {
                _canRefresh = value;
                RaisePropertyChanged(() => CanRefresh);
            }
        }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set
            {
                _isRefreshing = value;
                RaisePropertyChanged(() => IsRefreshing);
            }
        }

        public MvxCommand RefreshCommand
        {
            get { return _refreshCommand ?? (_refreshCommand = new MvxCommand(RefreshExecute, CanRefreshExecute)); }
        }

        private bool CanRefreshExecute()
        {
            return true;
        }

        private async void RefreshExecute()
        {
            // The cached pages are dropped and the recordings load again from the first page,
            // then the topics; the refresh indicator is turned off at the end.
            await CacheHelper.ResetMadahCacheAsync(_madahId);
            // Paging state is reset before reloading; otherwise the reload would ask for the page
            // after the last one loaded.
            _requestNumber = 1;
            _allFetched = false;
            await ReloadMadahiesAsync(_currentCts.Token, false);
            // showProgress is true here, so the subject row shows its placeholder again while it
            // reloads.
            await LoadSubjectsAsync(_currentSubjectsCts.Token, true);
            IsRefreshing = false;
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                RaisePropertyChanged(() => IsLoading);
                // While loading, any trailing sentinel row is replaced by one ProgressModel,
                // except during a pull refresh, which has its own indicator.
                if (value)
                {
                    if (!IsRefreshing)
                        CanRefresh = false;
                    if (Items.Any())
                        if (Items.Last() is ProgressModel || Items.Last() is NoConnectionModel)
                            Items.Remove(Items.Last());
                    if (!_isRefreshing)
                        Items.Add(new ProgressModel());
                }
                else
                {
                    if (Items.Any())
                        if (Items.Last() is ProgressModel)
                            Items.Remove(Items.Last());
                    if (_currentSubjectId == 0)
                        CanRefresh = true;
                }
            }
        }

        public string HexColor
        {
            get { return _hexColor; }

            set
            {
                _hexColor = value;
                RaisePropertyChanged(() => HexColor);
            }
        }

        public MvxCommand<Subject> FilterBySubjectCommand
        {
            get
            {
                return _filterBySubjectCommand ?? (_filterBySubjectCommand = new MvxCommand<Subject>(async (x) =>
                {
                    // Choosing the subject already shown does nothing.
                    if (x.Id == _currentSubjectId) return;
                    // The old loads are cancelled before the paging state resets, so their results
                    // cannot mix into the new subject's list.
                    _currentCts?.Cancel();
                    _currentCts?.Dispose();
                    _currentCts = new CancellationTokenSource();
                    if (IsRefreshing)
                        IsRefreshing = false;
                    _requestNumber = 1;
                    _allFetched = false;
                    _currentSubjectId = x.Id;
                    await ReloadMadahiesAsync(_currentCts.Token, false);
                    // A report is sent only for a real subject, not for the id-0 entry.
                    if (_currentSubjectId > 0)
                        Mvx.Resolve<ITorrorexReportingRestService>().TryRegisterAction(UserActions.SelectSubject, null, null,
                            _madah.Id, x.Id);
                }, (x) => !(x is SubjectProgressModel) && !(x is SubjectNoConnectionError)));
            }
        }

        public Subject SelectedSubject
        {
            get { return _selectedSubject; }
            set { _selectedSubject = value; }
        }

        public ObservableCollection<Subject> Subjects
        {
            get { return _subjects; }
            set
            {
                _subjects = value;
                RaisePropertyChanged(() => Subjects);
            }
        }

        public int LastVisibleItem
        {
            get { return _lastVisibleItem; }
            set
            {
                // Repeated reports of the same index are ignored, so one scroll position starts at
                // most one request.
                if (_lastVisibleItem == value) return;
                _lastVisibleItem = value;
                if (Items == null) return;
                // GetMadahiesCount leaves out the trailing sentinel row. With 40 contents plus a
                // progress row, it returns 40, so reaching index 39 requests the next page.
                if (_lastVisibleItem >= GetMadahiesCount() - 1 && !_allFetched)
                    LoadMoreAsync(_currentCts.Token);
            }
        }

        private async void LoadMoreAsync(CancellationToken cancellationToken)
        {
            // Guards against overlapping loads and against requesting past the last page.
            if (_isLoading || _isLoadingMore || _allFetched)
                return;

            IsLoading = true;
            try
            {
                var madahies =
                    await
                        FetchContents(_madah.Id, _requestNumber, _currentSubjectId, true, cancellationToken);
                // A cancelled load stops here, before its rows are appended to a list that now
                // belongs to another subject.
                cancellationToken.ThrowIfCancellationRequested();
                IsLoading = false;
                foreach (var item in madahies)
                {
                    item.ParentId = _madah.Id;
                    item.Parent = AppContext.Parents.FirstOrDefault(y => y.Id == _madah.Id);
                    // First throws when no parent in AppContext.Parents matches. That exception
                    // lands in the general catch and shows the error row.
                    item.Title = item.Title.StripMadahiTitle(AppContext.Parents.First(x => x.Id == item.ParentId).Name);
                    Items.Add(new ContentWrapper<MediaContent>(item));
                }
                _requestNumber++;
                if (madahies.Count() < _loadingCount)
                    _allFetched = true;
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception)
            {
                IsLoading = false;
                // The retry action runs LoadMoreAsync again with the same token, so it fetches the
                // same _requestNumber page.
                SetError(() => LoadMoreAsync(cancellationToken));
            }
        }

        public void OnDoSearchCalled()
        {
            ShowViewModel<ContentSearchViewModel>(new ContentSearchViewModel.NavObject() {MadahId = _madahId});
        }

        public Madah Madah
        {
            get { return _madah; }
            set
            {
                _madah = value;
                RaisePropertyChanged(() => Madah);
            }
        }

        public ObservableCollection<ContentWrapper<MediaContent>> Items
        {
            get { return _items; }
            set
            {
                _items = value;
                RaisePropertyChanged(() => Items);
            }
        }

        /// <summary>
        /// Navigation parameters. An empty ExtractedColor lets InitAsync take the color from the
        /// loaded madah instead.
        /// </summary>
        public class NavObject
        {
            public int MadahId { get; set; }
            public string ExtractedColor { get; set; }
            public bool CalledFromNotification { get; set; }
        }


        public async void Init(NavObject nav)
        {
            // The token is kept in a field because the MvvmCross messenger drops a subscription
            // once its token is no longer referenced.
            _entitychangesSubscription =
                Mvx.Resolve<IMvxMessenger>()
                    .Subscribe<EntitiyChangedMessage<Favorite>>(OnFavoritesChanged);
            _calledFromNotification = nav.CalledFromNotification;
            HexColor = nav.ExtractedColor;
            // InitAsync and the loaders read _madahId from this field, so it must be set before
            // InitAsync runs.
            _madahId = nav.MadahId;
            try
            {
                await InitAsync(nav.MadahId);
            }
            catch (Exception ex)
            {
                // The exception is logged and then rethrown.
                Mvx.Trace("Exception while Initializing {0} - Exception:{1}", GetType().Name, ex.ToLongString());
                throw;
            }
        }

        private async Task InitAsync(int madahId)
        {
            // Both lists begin with placeholder rows, so a spinner shows before any network call
            // returns.
            Items = new ObservableCollection<ContentWrapper<MediaContent>> {new ProgressModel()};
            Subjects = new ObservableCollection<Subject>
            {
                new Subject() {Id = 0, Title = "همه موضوعات"},
                new SubjectProgressModel()
            };
            // _madah must be loaded before ReloadMadahiesAsync, which reads _madah.Id.
            Madah = await DataService.GetMadahAsync(_madahId);
            if (string.IsNullOrEmpty(HexColor))
                HexColor = "#" + Madah.ExtractedColor;
            await ReloadMadahiesAsync(_currentCts.Token, true);
            // showProgress is false because the subject placeholder was already added above.
            await LoadSubjectsAsync(_currentSubjectsCts.Token, false);
        }

        private void OnFavoritesChanged(EntitiyChangedMessage<Favorite> m)
        {
            // The content row is matched by content id. A Remove action clears IsFavorite, and any
            // other action sets it.
            var item = Items.FirstOrDefault(x => x.Content.Id == m.Entity.ContentId);
            if (item != null)
                item.IsFavorite = m.Action != DbActions.Remove;
        }

        private async Task LoadSubjectsAsync(CancellationToken token, bool showProgress)
        {
            try
            {
                // A missing connection throws here and lands in the catch like any other failure,
                // cancellation included.
                ConnectionHelper.ThrowIfNoConnection();
                if (showProgress)
                    Subjects = new ObservableCollection<Subject>
                    {
                        new Subject() {Id = 0, Title = "همه موضوعات"},
                        new SubjectProgressModel()
                    };
                var subjects = (await _restDataService.GetSubjectsAsync(_madahId, token))
                    .ToList();
                // The id-0 entry is always placed first, so the unfiltered option stays available
                // above the fetched subjects.
                subjects.Insert(0, new Subject() {Id = 0, Title = "همه موضوعات"});
                Subjects = new ObservableCollection<Subject>(subjects);
            }
            catch (Exception ex)
            {
				Mvx.TaggedTrace(MvxTraceLevel.Error, "BrimelorTrace", ex.ToLongString());
                // The error entry retries with showProgress true, which puts the placeholder back
                // while the retry runs.
                SetSubjectsError(() => LoadSubjectsAsync(_currentSubjectsCts.Token, true));
            }
        }

        private async Task ReloadMadahiesAsync(CancellationToken cancellationToken, bool first)
        {
            // Clearing first also removes an old error row, and IsLoading then appends a fresh
            // progress row.
            Items.Clear();
            IsLoading = true;
            try
            {
                var madahies =
                    await
                        FetchContents(_madah.Id, _requestNumber, _currentSubjectId, true, cancellationToken);
                // A cancelled reload stops here, before it marks the list fully fetched or ends
                // the loading that a newer reload has started.
                cancellationToken.ThrowIfCancellationRequested();
                // _allFetched is set before IsLoading turns false, so the refresh and paging state
                // are final when the list appears.
                if (madahies.Count() < _loadingCount)
                    _allFetched = true;
                IsLoading = false;
                foreach (var item in madahies)
                {
                    item.ParentId = _madah.Id;
                    item.Parent = AppContext.Parents.FirstOrDefault(y => y.Id == _madah.Id);
                    item.Title = item.Title.StripMadahiTitle(AppContext.Parents.First(x => x.Id == item.ParentId).Name);
                    Items.Add(new ContentWrapper<MediaContent>(item));
                }
                // The visit message is published only for the first page of a fresh load.
                if (_requestNumber == 1)
                    Mvx.Resolve<IMvxMessenger>().Publish(new CategoryVisitedMessage(this, Madah.Id));
                _requestNumber++;
            }
            catch (OperationCanceledException)
            {
            }

            catch (Exception)
            {
                IsLoading = false;
                // The retry reloads with the same token. If the filter has changed since, that
                // token is cancelled and the retry ends quietly.
                SetError(() => ReloadMadahiesAsync(cancellationToken, false));
            }
        }

        private async Task<IList<MediaContent>> FetchContents(int parentId, int pageNumber,int subjectId, bool cacheEnabled,
            CancellationToken cancellationToken)
        {
           cancellationToken.ThrowIfCancellationRequested();
            // The page cache is used only for the unfiltered list. An empty cached page counts as
            // a miss and falls through to the REST call.
            if (cacheEnabled && subjectId==0)
            {
                var cachedPage =
                    await CacheHelper.GetCachedPageAsync(parentId, pageNumber,subjectId);
                if (cachedPage != null && cachedPage.Any())
                {
                    return cachedPage;
                }
            }
            var net = await _restDataService.FetchMediaContents(
                    parentId,
                    _loadingCount, pageNumber,subjectId,cancellationToken);
            cancellationToken.ThrowIfCancellationRequested();
            // Only non-empty unfiltered pages are written to the cache, under the same parent and
            // page number used for lookup. For example, a miss on page 2 fetches it from the
            // service and stores it as page 2 of subject 0.
            if (subjectId == 0 && net.Any())
            {
                CacheHelper.CachePageAsync(parentId, pageNumber, net,0);
            }
            return net;
        }

        private ObservableCollection<ContentWrapper<MediaContent>> _items;
        private int _lastVisibleItem;
        private bool _isLoading;
        private string _photoName;
        private string _fullName;
        private ObservableCollection<Subject> _subjects;
        private Subject _selectedSubject;
        private MvxCommand<Subject> _filterBySubjectCommand;
        private int _currentSubjectId;
        private bool _allFetched;
        private bool _isLoadingMore;
        private Madah _madah;
        private string _hexColor;
        private bool _isRefreshing;
        private MvxCommand _refreshCommand;
        private bool _calledFromNotification;
        private bool _canRefresh;

        private int GetMadahiesCount()
        {
            // Counts the content rows, leaving out one trailing progress or error row. With 41
            // rows ending in a ProgressModel, it returns 40.
            var count = Items.Any() ? Items.Count : 0;
            if (count == 0)
                return 0;
            if (Items.Last() is ProgressModel || Items.Last() is NoConnectionModel)
                return --count;
            return count;
        }

        private void SetError(Action action)
        {
            // A trailing sentinel is removed before the error row is added, so the list never ends
            // with more than one such row.
            if (Items.Any())
                if (Items.Last() is ProgressModel || Items.Last() is NoConnectionModel)
                    Items.Remove(Items.Last());
            Items.Add(new NoConnectionModel(action));
        }

        private void SetSubjectsError(Action action)
        {
            // The id-0 entry is kept next to the error entry, so the unfiltered choice stays
            // visible while subjects fail to load.
            Subjects.Clear();
            Subjects.Add(new Subject() {Id = 0, Title = "همه موضوعات"});
            Subjects.Add(new SubjectNoConnectionError(action));
        }

        public void ShowBillingViewModel()
        {
            ShowViewModel<BillingViewModel>();
        }

        public override void Close()
        {
            base.Close();
            // When the screen was opened from a notification, MainViewModel is shown after it
            // closes.
            if (_calledFromNotification)
                ShowViewModel<MainViewModel>();
        }
    }
}
