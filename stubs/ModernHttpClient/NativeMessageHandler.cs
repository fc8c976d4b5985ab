// Stand-in for ModernHttpClient's NativeMessageHandler: hands each request on to .NET's
// HttpClientHandler. The setting ZAKERAN_SERVER (the stand-in back end's address, such as
// http://127.0.0.1:5080) sends every request there instead, with its path, query and Host kept,
// so the app's own addresses stay as they are.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace ModernHttpClient
{
    public class NativeMessageHandler : HttpClientHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            request.RequestUri = ToServer(request.RequestUri, request);
            return base.SendAsync(request, cancellationToken);
        }

        /// <summary>The address a request for <paramref name="address"/> is sent to under the setting.</summary>
        public static Uri ToServer(Uri address, HttpRequestMessage request = null)
        {
            var server = Environment.GetEnvironmentVariable("ZAKERAN_SERVER");
            if (string.IsNullOrEmpty(server) || address == null)
                return address;
            if (request != null)
                request.Headers.Host = address.Authority;
            return new Uri(new Uri(server), address.PathAndQuery);
        }
    }
}
