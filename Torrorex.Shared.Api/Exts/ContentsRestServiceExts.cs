/*
 * Extension methods on IContentsApi<T> that fetch one page of contents or count the contents newer
 * than a given time. The public FetchContents overloads take the app id from the registered app
 * globals (or from the caller in the testing variant) and default the subject to 0. They then all
 * funnel into the private FetchContents. Both request paths check connectivity first, throwing
 * NoConnectionException when offline, and turn a server-reported error into ServerSideException.
 * Every exception reaches the caller.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Torrorex.DataAccess.Models;
using Torrorex.Shared.Api.Contracts;
using Torrorex.Shared.Api.Exceptions;
using Torrorex.Shared.Api.Models;
using Torrorex.Shared.Api.Models.Responses;
using MvvmCross.Platform;
using Torrorex.Shared.Api.Helpers;

namespace Torrorex.Shared.Api.Exts
{
    public static class ContentsRestServiceExts
    {
        /// <summary>
        /// Resolved from the MvvmCross container on every read rather than cached, so an app
        /// globals implementation must be registered before any overload that uses it runs.
        /// </summary>
        private static Peltetix.Cross.Shared.Contracts.IPeltetixAppGlobals AppGlobals
        {
            get { return Mvx.Resolve<Peltetix.Cross.Shared.Contracts.IPeltetixAppGlobals>(); }
        }

        /// <summary>
        /// Fetches the contents.
        /// </summary>
        /// <typeparam name="TContentType">The type of the content type.</typeparam>
        /// <param name="service">The service.</param>
        /// <param name="categoryId">The category identifier.</param>
        /// <param name="count">The count.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns></returns>
        public static Task<IList<TContentType>> FetchContents<TContentType>(this IContentsApi<TContentType> service, int categoryId, int count, int pageNumber,
            CancellationToken cancellationToken) where TContentType : IContent
        {
            // Subject id 0 is passed for callers that don't filter by subject.
            return FetchContents(service, AppGlobals.AppId, categoryId, count, pageNumber, 0, cancellationToken);
        }

        public static Task<IList<TContent>> FetchContents<TContent>(this IContentsApi<TContent> service, int categoryId, int count, int pageNumber,
            int subjectId, CancellationToken cancellationToken) where TContent : IContent
        {
            return FetchContents(service, AppGlobals.AppId, categoryId, count, pageNumber, subjectId, cancellationToken);
        }

        /// <summary>
        /// Same as the overload above, except that the app id comes from the caller instead of the
        /// app globals.
        /// </summary>
        public static Task<IList<TContent>> FetchContentsForTesting<TContent>(this IContentsApi<TContent> service, int appId, int categoryId, int count,
            int pageNumber,
            int subjectId, CancellationToken cancellationToken) where TContent : IContent
        {
            return FetchContents(service, appId, categoryId, count, pageNumber, subjectId, cancellationToken);
        }

        public static Task<int> GetNewContentsCount<TContent>(this IContentsApi<TContent> service, int parentId, DateTime fromDateTime)
            where TContent : IContent
        {
            return GetNewContentsCount(service, AppGlobals.AppId, parentId, fromDateTime);
        }

        /// <summary>
        /// Sends parentId as the request's category id and returns the server's Count once no error
        /// text is present.
        /// </summary>
        public static async Task<int> GetNewContentsCount<TContent>(this IContentsApi<TContent> service, int appId, int parentId,
            DateTime fromDateTime) where TContent : IContent
        {
            try
            {
                ConnectionHelper.ThrowIfNoConnection();

                // An error the server reports is thrown rather than read as a count.
                var response = await service.FetchContentUpdatesInf(new ContentUpdatesInfRequest(appId, parentId, fromDateTime));
                if (!string.IsNullOrEmpty(response.ServerSideException))
                {
                    throw new ServerSideException();
                }

                return response.Count;
            }
            catch (Exception exception)
            {
                //Punt
                throw;
            }
        }

        /// <summary>
        /// Private method that retrieves contents
        /// </summary>
        /// <typeparam name="TContentType">The type of the content type.</typeparam>
        /// <param name="service">The service.</param>
        /// <param name="appId">The application identifier.</param>
        /// <param name="categoryId">The category identifier.</param>
        /// <param name="count">The count.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns></returns>
        private static async Task<IList<TContentType>> FetchContents<TContentType>(this IContentsApi<TContentType> service, int appId,
            int categoryId, int count, int pageNumber, int subjectId, CancellationToken cancellationToken) where TContentType : IContent
        {
            try
            {
                ConnectionHelper.ThrowIfNoConnection();

                // Each attempt is cut off after 8 seconds, and Retry(2) resubscribes once after a
                // failure, so at most two attempts are made. A server that never answers therefore
                // surfaces a TimeoutException after about 16 seconds.
                var contentsResponse = await service.GetContents(new ContentsRequest(appId, categoryId, subjectId, count, pageNumber))
                    .Timeout(TimeSpan.FromSeconds(8))
                    .Retry(2);

                // The token is checked only after the response has arrived, so cancelling doesn't
                // stop the request itself; it discards the result by throwing
                // OperationCanceledException.
                cancellationToken.ThrowIfCancellationRequested();

                // Any nonzero ErrorCode counts as a failure; Contents is returned only when the
                // code is 0.
                if (contentsResponse.ErrorCode != 0)
                {
                    throw new ServerSideException();
                }
                return contentsResponse.Contents;
            }
            catch (NoConnectionException)
            {
                // Both catch blocks rethrow with throw;, so every exception, the offline one
                // included, reaches the caller with its stack trace intact.
                throw;
            }
            catch (Exception exception)
            {
                //Punt for now
                throw;
            }
        }
    }
}
