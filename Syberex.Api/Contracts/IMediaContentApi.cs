/*
 * Declares a Refit HTTP contract with three POST calls. Each call sends a request model as the
 * body and returns an observable of the deserialized response.
 */
using System;
using System.Net.Http;
using Refit;
using Syberex.Api.Models;

namespace Syberex.Api.Contracts
{
    public interface IMediaContentApi
    {
        [Post("/MultiMedia/GetContents")]
        IObservable<MediaContentResponse> GetMediaContents([Body]ContentsRequest request);

        [Post("/MultiMedia/GetContentsCount")]
        IObservable<ContentsCountResponse> GetMediaContentsCount([Body]ContentCountRequest request);

        [Post("/MultiMedia/GetSubjects")]
        IObservable<SubjectsResponse> GetSubjects([Body]SubjectsRequest request);
    }
}
