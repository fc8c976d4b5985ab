/*
 * Refit client for a single GET that asks the server for its current date and time.
 */
using System;
using Refit;
using Torrorex.Shared.Api.Models.Responses;

namespace Torrorex.Shared.Api
{
    public interface ICommonApi
    {
        [Get("/general/GetCurrentDateTime")]
        IObservable<CurrentDateTimeResponse> GetCurrentDateTime();
    }
}
