/*
 * Refit client that posts user-action reports and device registrations, returning the action reply
 * as a raw string and the device reply as DeviceIdRespons.
 */
using System;
using Torrorex.Shared.Api.Models;
using Torrorex.Shared.Api.Models.Responses;
using Refit;

namespace Torrorex.Shared.Api
{
    public interface IReportingApi
    {
        [Post("/Reports/Actions")]
        IObservable<string> RegisterAction([Body(BodySerializationMethod.Default)] Shared.Api.Models.Action action);

        [Post("/Reports/AddDevice")]
        IObservable<DeviceIdRespons> AddDevice([Body(BodySerializationMethod.Default)] Shared.Api.Models.DeviceInfo deviceInfo);
    }
}
