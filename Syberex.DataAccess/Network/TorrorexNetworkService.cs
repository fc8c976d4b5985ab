/*
 * Implements the connectivity checks on top of the cross-platform connectivity plugin and adds a
 * JSON POST helper that stamps each request with the app id and returns the response body as text.
 */
namespace Syberex.DataAccess.Network
{
    using System;
    using System.Net.Http;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;

    using ModernHttpClient;

    using MvvmCross.Platform.Exceptions;

    using Newtonsoft.Json;

    using Plugin.Connectivity;

    using MvvmCross.Platform;

    using Syberex.DataAccess.Api;

    [Android.Runtime.Preserve(AllMembers = true)]
    public class TorrorexNetworkService : ITorrorexNetworkService
    {
        public TorrorexNetworkService()
        {
        }

        public async Task<bool> IsConnectedAsync()
        {
            try
            {
                return await Task.Run(() => CrossConnectivity.Current.IsConnected).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // The exception is logged and the method falls through to return false, so callers
                // treat an error as offline.
                Mvx.TaggedError("Brimelor", "an exceptin occured when trying to chech connectivity :", ex.ToLongString());
            }

            return false;
        }

        public async Task<bool> IsReachable()
        {
            // Probes a fixed external host with a 7000 ms timeout; plugin exceptions reach the
            // caller uncaught.
            return await CrossConnectivity.Current.IsReachable("www.google.com", 7000);
        }

        public Task<bool> IsHostReachableAsync()
        {
            throw new NotSupportedException();
        }

        public async Task<string> MakeJsonPostRequestAsync(string path, dynamic request, CancellationToken cancellationToken)
        {
            using (var httpClient = new HttpClient(new NativeMessageHandler()))
            {
                // The caller's dynamic object is modified, so it needs a settable AppId member or
                // the runtime binder throws.
                request.AppId = Constants.AppId;
                httpClient.Timeout = TimeSpan.FromSeconds(9);
                var content = await
                              Task.Run(
                                  () =>
                                  new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json")).ConfigureAwait(false);

                using (var postResponse = await httpClient.PostAsync(path, content, cancellationToken).ConfigureAwait(false))
                {
                    // A non-success status throws HttpRequestException before the body is read.
                    postResponse.EnsureSuccessStatusCode();
                    cancellationToken.ThrowIfCancellationRequested();

                    return await postResponse.Content.ReadAsStringAsync().ConfigureAwait(false);
                }
            }
        }
    }
}
