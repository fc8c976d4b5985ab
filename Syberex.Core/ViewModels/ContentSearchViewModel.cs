/*
 * Runs a content search as the user types or on command, pages in further results as the list
 * nears its end, and shows the hits filtered to known parents. The typed-term stream and the
 * search command feed one pipeline. It calls Reset to clear state and cancel earlier work, fetches
 * page one, and keeps only the newest reply. The load-more command reuses the request token and
 * page counter that Reset set up, and appends to the same list. Both paths send failures to
 * HandleSearchEx, which turns them into toasts or ignores them.
 */
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Syberex.Core.Messages;
using System.Reactive.Linq;
using Syberex.Common;
using Torrorex.Shared.Helpers;
using Syberex.DataAccess;
using Syberex.DataAccess.Models;
using Syberex.Core.Services;
using Torrorex.DataAccess.Models;
using Syberex.DataAccess.Contracts;
using Torrorex.Shared.Api;
using Torrorex.Shared.Api.Exceptions;
using Syberex.Core.Exceptions;
using ReactiveUI;
using System.Threading;
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using Torrorex.Shared.Api.Models.Responses;
using System.Linq;
using System.Threading.Tasks;
using Torrorex.Cross.Core.PModels;
using Peltetix.Cross.Core.Contracts;
using Peltetix.Plugins.Dialogs.Core.Contracts;
using Peltetix.Plugins.Dialogs.Core.Enums;

namespace Syberex.Core.ViewModels
{
    public class ContentSearchViewModel : PlayerOwnerViewModel, IPeltetixCloseable
    {
        /// <summary>
        /// Page size sent with every request, for both the first page and load-more pages.
        /// </summary>
        const byte MaxResultCountPerRequers = 40;
        #region fields
        int _lastVisibleItem;
        /// <summary>
        /// A fresh GUID string is generated on each Reset and sent only with load-more requests;
        /// first-page requests send null.
        /// </summary>
        string _nextSearchRequestToken;
        ReactiveCommand<object> _doSearchCommand;
        ReactiveCommand<ContentSearchResult<MediaContent>> _loadMoreCommand;
        string _searchTerm = string.Empty;
        readonly IRestDataService _RestService;
        /// <summary>
        /// Replaced on every Reset, so a fetch holding the old token ends with
        /// OperationCanceledException once its REST call returns.
        /// </summary>
        CancellationTokenSource _currentCTS = new CancellationTokenSource();
        int _parentId;
        ContentSearchResult<MediaContent> _searchResult;
        bool _isLoadingMore;
        ReactiveList<MediaContent> _result;
        bool _hasContinuation;
        int _currentPageNumber;
        #endregion fields

        public ContentSearchViewModel(
            IRestDataService restService,
            IAudioService audioService,
            IDownloadManager downloadManager,
            IPeltetixDialogService dialogService, IDataService dataService)
            : base(audioService, downloadManager, dialogService, dataService)
        {
            _RestService = restService;

            // The 1000 ms throttle waits for typing to pause. The select then reads the field, not
            // the emitted value, and DistinctUntilChanged drops repeats of an already-normalized
            // term.
            IObservable<string> typedSearchTerms = this.WhenAnyValue(x => x.SearchTerm).Where(x => x != null)
                .Throttle(TimeSpan.FromMilliseconds(1000))
                .Select(x => _searchTerm.Trim().ApplyPersianYeKe())
                .DistinctUntilChanged();

            _doSearchCommand = ReactiveCommand.Create();
            _result = new ReactiveList<MediaContent>();

            // Only items whose ParentId matches a known parent get through the filter. The
            // selector fills in Parent and strips the parent's name from the title. This relies on
            // the filter having found a match.
            Contents =
                _result.CreateDerivedCollection<MediaContent, ContentWrapper<MediaContent>>(
                x =>
                {
                    x.Parent = AppContext.Parents.FirstOrDefault(y => y.Id == x.ParentId);
                    x.Title = x.Title.StripMadahiTitle(AppContext.Parents.SingleOrDefault(y => y.Id == x.ParentId).Name);
                    return new ContentWrapper<MediaContent>(x);
                },
                x => AppContext.Parents.Any(y => y.Id == x.ParentId));

            _loadMoreCommand = ReactiveCommand.CreateAsyncTask<ContentSearchResult<MediaContent>>(async x =>
            {
                // Requests the page after CurrentPageNumber. Right after Reset sets it to 1, this
                // asks for page 2.
                return await FetchSearchResult(_searchTerm.Trim().ApplyPersianYeKe(), _parentId, MaxResultCountPerRequers, CurrentPageNumber + 1, _nextSearchRequestToken, _currentCTS.Token);
            });

            _loadMoreCommand.IsExecuting.Subscribe(x => IsLoadingMore = x);

            // Auto-paging: with 40 items shown, scrolling to index 39 fires LoadMoreCommand, but
            // only when nothing is loading or busy and the server reported more results.
            this.WhenAnyValue(x => x.LastVisibleItem).Where(x => !IsLoadingMore && !IsBusy && x >= Contents.Count - 1 && HasContinuation).InvokeCommand(LoadMoreCommand);

            #region search
            // The manual command skips the 1000 ms typing delay, but both sources share the 300 ms
            // throttle. This also collapses a typed term and a button press that arrive close
            // together.
            typedSearchTerms
                .Merge(DoSearchCommand.Select(x => _searchTerm.Trim().ApplyPersianYeKe()))
                .Throttle(TimeSpan.FromMilliseconds(300), RxApp.MainThreadScheduler)
                .Do(x =>
                {
                    // Reset runs before the fetch starts, so the list is already empty even if the
                    // fetch then fails validation.
                    Reset();
                    IsBusy = true;
                })
                .Select(
                    x => Observable.StartAsync(() => FetchSearchResult(x, _parentId, MaxResultCountPerRequers, 1, null, _currentCTS.Token))
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Catch((Exception ex) => { HandleSearchEx(ex); return Observable.Return((ContentSearchResult<MediaContent>)null); })
                ).Switch() //Switch will swtich to most recent one. SelectMany not guranteed to return observeable in correct order
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(x => IsBusy = false)
                .Where(x => x != null)
                .Subscribe(result =>
                {
                    // An empty first page shows an informational toast with the searched term,
                    // taken from the result.
                    if (!result.Result.Any())
                    {
                        var msg = $"موردی برای جستجوی '{ result.SearchTerm}' یافت نشد ...";
                        DialogService.ShowToast(msg, ToastLenght.Long, PeltetixDialogStyles.Info);
                    }

                    _result.AddRange(result.Result);
                    HasContinuation = result.HasContinuation;
                });
            #endregion search

            LoadMoreCommand.Where(x => x != null)
                .Subscribe(x =>
                {
                    _result.AddRange(x.Result);
                    HasContinuation = x.HasContinuation;
                    // The page counter moves forward only after a page is appended, so a failed
                    // load-more retries the same page.
                    CurrentPageNumber++;
                });

            _loadMoreCommand.ThrownExceptions.Subscribe(HandleSearchEx);
        }

        protected override bool NeedsInternetConnection { get { return true; } }
        public string Title { get; set; }

        public bool HasContinuation
        {
            get { return _hasContinuation; }
            set
            {
                _hasContinuation = value;
                RaisePropertyChanged(() => HasContinuation);
            }
        }
        public int CurrentPageNumber
        {
            get { return _currentPageNumber; }
            set
            {
                _currentPageNumber = value;
                RaisePropertyChanged(() => CurrentPageNumber);
            }
        }

        public bool IsLoadingMore
        {
            get { return _isLoadingMore; }
            set
            {
                _isLoadingMore = value;
                RaisePropertyChanged(() => IsLoadingMore);
            }
        }

        public int LastVisibleItem
        {
            get { return _lastVisibleItem; }
            set
            {
                _lastVisibleItem = value;
                RaisePropertyChanged(() => LastVisibleItem);
            }
        }

        public string SearchTerm
        {
            get { return _searchTerm; }
            // Assigning an equal string does nothing, which keeps WhenAnyValue from emitting
            // again.
            set
            {
                if (Equals(value, _searchTerm))
                    return;

                _searchTerm = value;
                RaisePropertyChanged(() => SearchTerm);
            }
        }

        public ReactiveCommand<object> DoSearchCommand { get { return _doSearchCommand; } }

        public ReactiveCommand<ContentSearchResult<MediaContent>> LoadMoreCommand { get { return _loadMoreCommand; } }

        #region search
        /// <summary>
        /// Validates the term, calls the REST search and tags the result with the term.
        /// Cancellation is checked only after the call completes, because the request itself gets
        /// CancellationToken.None.
        /// </summary>
        async Task<ContentSearchResult<MediaContent>> FetchSearchResult(string searchQuery,
            int madahId, int count, int pageNumnber, string requestToken, CancellationToken cancellationToken)
        {
            // A blank term (for example, after the box is cleared) throws ArgumentNullException.
            // HandleSearchEx ignores it silently, so the list simply stays empty after Reset.
            if (string.IsNullOrWhiteSpace(searchQuery))
                throw new ArgumentNullException("search term could not be null or empty.");

            // A term such as "ab" (length 2) is rejected before any network call, and the user
            // sees a short error toast.
            if (searchQuery.Length < 3)
                throw new UnExpectedSearchTermLenghException();

            ContentSearchResult<MediaContent> result =
                await _RestService.SearchInContentsAsync(searchQuery, madahId: madahId, count: count, PageNumber: pageNumnber, subjectId: 0, categoryId: 0, requestToken: requestToken, cancellationToken: CancellationToken.None);

            result.SearchTerm = searchQuery;
            cancellationToken.ThrowIfCancellationRequested();

            return result;
        }

        /// <summary>
        /// Clears paging state and results, and cancels the previous token source before creating a
        /// new one. Any in-flight first-page or load-more result is then discarded as cancelled.
        /// </summary>
        void Reset()
        {
            HasContinuation = false;
            CurrentPageNumber = 1;
            _result.Clear();
            _nextSearchRequestToken = Guid.NewGuid().ToString();
            _currentCTS?.Cancel();
            _currentCTS = new CancellationTokenSource();
            IsLoadingMore = false;
        }
        #endregion search

        public void Init(NavObject nav)
        {
            if (nav == null)
                throw new ArgumentNullException(nameof(nav));

            // A MadahId of 0 means no parent was chosen. The search then runs under the app's
            // media root category and uses a fixed title. Any other value must exist in
            // AppContext.Parents, or First throws.
            _parentId = nav.MadahId == 0 ? Mvx.Resolve<IAppSpecificValues>().MediaRootCategoryId : nav.MadahId;
            Title = nav.MadahId == 0 ? "کل محتوا" : AppContext.Parents.First(x => x.Id == nav.MadahId).Name;
        }

        void HandleSearchEx(Exception ex)
        {
            // Cancellations from Reset and blank-term rejections produce no toast.
            if (ex is OperationCanceledException || ex is ArgumentNullException)
                return;

            if (ex is UnExpectedSearchTermLenghException)
                DialogService.ShowToast("لطفا حداقل سه حرف را جهت جستجو وارد نمائید.", ToastLenght.Short, PeltetixDialogStyles.Error);
            else if (ex is NoConnectionException)
                DialogService.ShowToast("خطا در اتصال به اینترنت", ToastLenght.Long, PeltetixDialogStyles.Error);
            else DialogService.ShowToast("خطا در برقراری ارتباط با سرور.", ToastLenght.Long, PeltetixDialogStyles.Error);
        }


        /// <summary>
        /// Navigation parameter passed to Init. It carries only the parent id that scopes the
        /// search.
        /// </summary>
        public class NavObject
        {
            public int MadahId { get; set; }
        }
    }
}
