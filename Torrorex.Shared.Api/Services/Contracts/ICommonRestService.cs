/*
 * Async service contract for obtaining a server-provided date and time.
 */
using System;
using System.Threading.Tasks;

namespace Torrorex.Shared.Api.Services.Contracts
{
    public interface ICommonRestService
    {
        Task<DateTime> GetServerPreferedDateTime();
    }
}
