/*
 * Runs the app's content queries through a Refit client for the contents API. The constructor
 * resolves the app globals from MvvmCross, then builds the client on ModernHttpClient's native
 * handler, with ApiUrlBase as the base address and Newtonsoft for JSON. The count, subjects and
 * search calls each check the connection first, send the app id, apply an 8-second timeout and
 * Retry(2), and check the cancellation token only after the reply arrives. The token therefore
 * cancels none of those requests while they run; it only stops their result from being used.
 * FetchMediaContents and GetNewContentsCount are passed straight to the API.
 */
namespace Syberex.DataAccess.Network
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net.Http;
    using System.Reactive.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using ModernHttpClient;

    using MvvmCross.Platform;

    using Peltetix.Cross.Shared.Contracts;

    using Refit;

    using Syberex.DataAccess.Contracts;

    using Torrorex.DataAccess.Models;
    using Torrorex.Shared.Api.Contracts;
    using Torrorex.Shared.Api.Exceptions;
    using Torrorex.Shared.Api.Exts;
    using Torrorex.Shared.Api.Helpers;
    using Torrorex.Shared.Api.Models;
    using Torrorex.Shared.Api.Models.Responses;

    /// <summary>
    /// The app's remote content queries, over the contents API at the app's API address.
    /// </summary>
    public class RestDataService : IRestDataService
    {
        /// <summary>
        /// Supplies the API address and the app id sent with requests.
        /// </summary>
        private readonly IPeltetixAppGlobals _globals;
        private readonly IContentsApi<MediaContent> _contentsApi;

        /// <summary>
        /// Resolving from MvvmCross requires IPeltetixAppGlobals to be registered before this
        /// service is created.
        /// </summary>
        public RestDataService()
        {
            _globals = Mvx.Resolve<IPeltetixAppGlobals>();
            _contentsApi = RestService.For<IContentsApi<MediaContent>>(new HttpClient(new NativeMessageHandler())
            {
                BaseAddress = new Uri(_globals.ApiUrlBase)
            }, new RefitSettings(new NewtonsoftJsonContentSerializer()));
        }

        /// <summary>
        /// This call passes the token to the API call itself, with no connection check, timeout or
        /// retry.
        /// </summary>
        public Task<IList<MediaContent>> FetchMediaContents(int categoryId, int count, int pageNumber, int subjectId,
            CancellationToken cancellationToken)
        {
            return _contentsApi.FetchContents(categoryId, count, pageNumber, subjectId, cancellationToken);
        }

        public async Task<int> GetMediaContentsCountAsync(int categoryId, int subjectId, CancellationToken cancellationToken)
        {
            // Throws before any request is built when there is no connection.
            ConnectionHelper.ThrowIfNoConnection();
            var response = await _contentsApi.GetContentsCount(new ContentCountRequest
            {
                AppId = _globals.AppId,
                CategoryId = categoryId,
                SubjectId = subjectId
            }).Timeout(TimeSpan.FromSeconds(8)).Retry(2);
            // Checked after the reply, so a cancelled call throws here instead of returning the
            // count.
            cancellationToken.ThrowIfCancellationRequested();
            return response.Count;
        }

        public async Task<IEnumerable<Syberex.DataAccess.Models.Subject>> GetSubjectsAsync(int categoryId, CancellationToken cancellationToken)
        {
            ConnectionHelper.ThrowIfNoConnection();
            var response = await _contentsApi.GetSubjects(new SubjectsRequest { AppId = _globals.AppId, CategoryId = categoryId })
                .Timeout(TimeSpan.FromSeconds(8)).Retry(2);
            cancellationToken.ThrowIfCancellationRequested();
            // Any error code other than zero becomes ServerSideException; this is the only call
            // here that checks the code.
            if (response.ErrorCode != 0)
            {
                throw new ServerSideException();
            }

            // Maps the result to the app's own Subject model with only Id and Title, copied into a
            // list.
            return response.Subjects.Select(x => new Syberex.DataAccess.Models.Subject { Id = x.Id, Title = x.Title }).ToList();
        }

        /// <summary>
        /// Searches titles under madahId, the performer's category or the app's root category.
        /// </summary>
        public async Task<ContentSearchResult<MediaContent>> SearchInContentsAsync(string searchQuery, int madahId, int subjectId,
            int categoryId, int count, int PageNumber, string requestToken, CancellationToken cancellationToken)
        {
            ConnectionHelper.ThrowIfNoConnection();
            // madahId is sent as the request's CategoryId. The request token and paging are passed
            // through unchanged.
            var result = await _contentsApi.SearchInContents(new ContentSearchRequest
            {
                SearchQuery = searchQuery,
                RequestToken = requestToken,
                CategoryId = madahId,
                AppId = _globals.AppId,
                Count = count,
                PageNumber = PageNumber
            }).Timeout(TimeSpan.FromSeconds(8)).Retry(2);
            // As in the other calls, cancellation is checked only once the search has returned.
            cancellationToken.ThrowIfCancellationRequested();
            return result;
        }

        /// <summary>
        /// No connection check, timeout or cancellation here; the API's exceptions reach the caller
        /// as they are.
        /// </summary>
        public Task<int> GetNewContentsCount(int parentId, DateTime fromDateTime)
        {
            return _contentsApi.GetNewContentsCount(parentId, fromDateTime);
        }
    }
}
