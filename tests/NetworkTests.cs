/*
 * Calls the network services and typed Refit clients against the server started for the run. Each
 * test checks the returned values and what the server's store recorded. The constructor makes sure
 * the server has started and gives every test an empty in-memory LocalMachine cache. Some tests
 * switch connectivity off or redirect to a listener that never answers; they restore that setting
 * in finally or on dispose so later tests still reach the server.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Akavache;
using ModernHttpClient;
using Plugin.Connectivity;
using Refit;
using Torrorex.DataAccess.Models;
using Torrorex.Shared.Api;
using Torrorex.Shared.Api.Contracts;
using Torrorex.Shared.Api.Exceptions;
using Torrorex.Shared.Api.Exts;
using Torrorex.Shared.Api.Services;
using Torrorex.Shared.Enums;
using Torrorex.Shared.Models.Account;
using Xunit;

namespace Zakeran.Tests
{
    public class NetworkTests
    {
        private const string ApiBase = "http://api.media-service.example";

        public NetworkTests()
        {
            // Only the side effect matters: the first read starts the server and sets
            // ZAKERAN_SERVER before any service is constructed.
            TestServer.Address.ToString();
            BlobCache.LocalMachine = new InMemoryBlobCache();
        }

        /// <summary>
        /// Each call builds a new HttpClient on the native handler with Newtonsoft serialisation,
        /// so clients share no state between tests.
        /// </summary>
        private static T Client<T>() => RestService.For<T>(new HttpClient(new NativeMessageHandler()) { BaseAddress = new Uri(ApiBase) },
            new RefitSettings(new NewtonsoftJsonContentSerializer()));

        [Fact]
        public async Task CommonServiceReadsTheServerClock()
        {
            var now = await new CommonRestServiceImpl(ApiBase).GetServerPreferedDateTime();
            // A window of five seconds either way allows for the round trip and small clock
            // differences.
            Assert.InRange(now, DateTime.Now.AddSeconds(-5), DateTime.Now.AddSeconds(5));
            Assert.InRange(await Client<ICommonApi>().GetServerDateTime(), DateTime.Now.AddSeconds(-5), DateTime.Now.AddSeconds(5));
        }

        [Fact]
        public async Task SharedServiceAuthenticatesValidatesAndScoresAgainstTheServersAccounts()
        {
            var service = new SharedRestService(ApiBase);
            Assert.Equal(AccountValidationStatus.Valid, await service.AuthenticateUserAsync("user1", "pass1"));
            Assert.Equal(AccountValidationStatus.InValid, await service.AuthenticateUserAsync("user1", "wrong"));

            var code = await service.RequestActivationCodeAsync("user1", "pass1", "09121234567");
            // The tuple's first item is 1 on success and its second is the code. The server is
            // expected to have sent that code as the SMS text to the number given.
            Assert.Equal(1, code.Item1);
            Assert.Equal(Tuple.Create("09121234567", "activation code: " + code.Item2), TestServer.Store.SentSms.Last());
            // A wrong password makes the server answer with an error, which surfaces as
            // ServerSideException.
            await Assert.ThrowsAsync<ServerSideException>(() => service.RequestActivationCodeAsync("user1", "wrong", "09121234567"));
            await service.ReqeustUpdatingVerifiedMobileNumber("user1", "pass1", "09121234567");
            Assert.Equal("09121234567", TestServer.Store.Accounts.Single(a => a.UserName == "user1").MobileNumber);

            var before = TestServer.Store.Accounts.Single(a => a.UserName == "user1").Score;
            Assert.Equal(before + 7, await service.AddScoreAsync("user1", "pass1", 7));
        }

        [Fact]
        public async Task ReportingServiceRegistersTheDeviceOnceAndReportsActionsUnderItsId()
        {
            // A fresh container makes the reporting service resolve this test's values.
            // LocalMachine holds no device id yet, so the first call must register with the
            // server.
            TestIoC.Reset();
            var values = new TestZakeranValues(System.IO.Path.GetTempPath());
            var reporting = new TorrorexReportingRestServiceImpl(values);
            var id = await reporting.GetServerSideDeviceId();
            Assert.Equal(id, TestServer.Store.Devices.Single(d => d.DeviceId == "test-device").Id);
            Assert.Equal(id, await BlobCache.LocalMachine.GetObject<int>(TorrorexReportingRestServiceImpl.DeviceServerSideIdKey));

            await reporting.TryRegisterAction(UserActions.VisitContent_Audio, "x", contentId: 1001, categoryId: 101);
            var report = TestServer.Store.Actions.Last();
            // The stored report holds raw values. ActionId 3 is what VisitContent_Audio sends, and
            // AppId 3 comes from the default appId of TestZakeranValues.
            Assert.Equal(3, (int)report["ActionId"]);
            Assert.Equal(id, (int)report["DeviceId"]);
            Assert.Equal(101, (int)report["CategoryId"]);
            Assert.Equal(3, (int)report["AppId"]);
        }

        [Fact]
        public async Task ContentsComeFromTheServerPagedAndAServerErrorCodeThrows()
        {
            var api = Client<IContentsApi<MediaContent>>();
            // Madah 101 has 45 contents, so page 2 at 40 per page holds the remaining 5.
            var page2 = await api.FetchContentsForTesting(3, 101, 40, 2, 0, CancellationToken.None);
            Assert.Equal(5, page2.Count);
            Assert.All(page2, c => Assert.Equal(101, c.ParentId));
            Assert.Equal("نمونه یک - شب اول محرم 1", page2.Last().Title);
            Assert.Equal("01:00", page2.Last().Duration);
            // Page 0 is expected to make the server return an error code, which the client turns
            // into ServerSideException.
            await Assert.ThrowsAsync<ServerSideException>(() => api.FetchContentsForTesting(3, 101, 40, 0, 0, CancellationToken.None));
            Assert.Equal(45, await api.GetNewContentsCount(3, 101, new DateTime(2008, 1, 1)));
        }

        [Fact]
        public async Task NoConnectionIsRefusedBeforeAnyRequest()
        {
            // With airplane mode on, the connectivity check fails and the service throws
            // NoConnectionException before sending anything. The finally block switches it back so
            // later tests can connect.
            CrossConnectivity.Current.AirplaneMode = true;
            try
            {
                await Assert.ThrowsAsync<NoConnectionException>(() => new SharedRestService(ApiBase).AuthenticateUserAsync("user1", "pass1"));
            }
            finally
            {
                CrossConnectivity.Current.AirplaneMode = false;
            }
        }

        [Fact]
        public async Task AServerThatNeverAnswersTimesOut()
        {
            // Port 0 lets the system pick a free port. The listener accepts connections but never
            // replies, so the client waits until its timeout.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            try
            {
                // The using block restores the previous ZAKERAN_SERVER value even when the
                // assertion fails.
                using (TestServer.Redirect("http://" + silent.LocalEndpoint))
                    await Assert.ThrowsAsync<TimeoutException>(() => Client<ICommonApi>().GetServerDateTime());
            }
            finally
            {
                silent.Stop();
            }
        }

        [Fact]
        public async Task VersionCheckComparesTheInstalledBuildWithTheServersNewest()
        {
            // Installed code 12 against a newest code of 14 reads as not updated; after setting 14
            // it reads as updated.
            var manager = new TestVersionManager { VersionCode = 12 };
            var info = await manager.CheckVersion();
            Assert.False(info.IsUpdated);
            Assert.Equal("2.0", info.CurrentVersionName);
            Assert.Equal("2.1", info.NewestVersionName);
            Assert.Equal(14, info.NewestVersionCode);
            Assert.Equal("http://api.selneto.example/files/zakeran-2.1.apk", info.DownloadUrl);
            manager.VersionCode = 14;
            Assert.True((await manager.CheckVersion()).IsUpdated);
        }
    }
}
