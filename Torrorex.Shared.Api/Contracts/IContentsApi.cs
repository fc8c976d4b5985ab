/*
 * Declares POST endpoints that Refit turns into an HTTP client for listing, counting and searching
 * content and for reading subjects. Each method sends its request as the serialized body and
 * yields the reply as an observable.
 */
using System;
using Torrorex.DataAccess.Models;
using Torrorex.Shared.Api.Models;
using Torrorex.Shared.Api.Models.Responses;
using Refit;

namespace Torrorex.Shared.Api.Contracts
{
    /// <summary>
    /// Tcontent sets the item type only for the contents list and search results; the count,
    /// subject and update replies do not depend on it.
    /// </summary>
    public interface IContentsApi<Tcontent> where Tcontent : IContent
    {

        [Post("/MultiMedia/GetContents")]
        IObservable<ContentsResponse<Tcontent>> GetContents([Body(BodySerializationMethod.Default)] ContentsRequest request);

        [Post("/Content/GetContentsCount")]
        IObservable<ContentsCountResponse> GetContentsCount([Body(BodySerializationMethod.Default)] ContentCountRequest request);

        [Post("/Content/GetSubjects")]
        IObservable<SubjectsResponse> GetSubjects([Body(BodySerializationMethod.Default)] SubjectsRequest request);

        [Post("/MultiMedia/Search")]
        IObservable<ContentSearchResult<Tcontent>> SearchInContents([Body(BodySerializationMethod.Default)] ContentSearchRequest request);

        [Post("/Content/GetContentsCount")]
        IObservable<ContentUpdatesInfResponse> FetchContentUpdatesInf([Body(BodySerializationMethod.Default)] ContentUpdatesInfRequest request);

    }
}
