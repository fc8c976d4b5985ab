/*
 * Implements ICommonRestService by building a Refit client for ICommonApi in the constructor,
 * using a native message handler and Newtonsoft JSON. The date-time call is forwarded to the
 * GetServierPreferedDateTime extension, which falls back to local time instead of throwing.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Plugin.Connectivity;
using Refit;
using Torrorex.Shared.Api.Exceptions;
using Torrorex.Shared.Api.Models;
using Torrorex.Shared.Api.Services.Contracts;
using Torrorex.Shared.Api.Exts;
using ModernHttpClient;

namespace Torrorex.Shared.Api.Services
{
    public class CommonRestServiceImpl : ICommonRestService
    {
        private ICommonApi _commonRestService;

        public CommonRestServiceImpl(string apiBaseUrl)
        {            
            // new Uri throws when apiBaseUrl is null or not an absolute URI, so construction fails
            // before any call is made.
            _commonRestService = RestService.For<ICommonApi>(new HttpClient(new NativeMessageHandler())
            {
                BaseAddress = new Uri(apiBaseUrl)
            }, new RefitSettings(new NewtonsoftJsonContentSerializer()));
        }

        public async Task<DateTime> GetServerPreferedDateTime()
        {
            return await _commonRestService.GetServierPreferedDateTime().ConfigureAwait(false);
        }
    }
}
