using System;
using System.Net.Http;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Akavache;
using ModernHttpClient;
using Peltetix.Cross.Shared.Contracts;
using Plugin.DeviceInfo;
using Refit;
using Torrorex.Shared.Api.Contracts;
using Torrorex.Shared.Api.Models;
using Torrorex.Shared.Api.Services.Contracts;
using Torrorex.Shared.Enums;

namespace Torrorex.Shared.Api.Services
{
	/// <summary>
	/// A concerete implementation that can reports any event or user action to be saved in the central database
	/// to enable TorrorexEnglish teams to better serve general needs before they happen. 
	/// </summary>
	public class TorrorexReportingRestServiceImpl : ITorrorexReportingRestService
	{
		private readonly int _appVersionNumber;
		private readonly IPeltetixAppGlobals _globals;

		/// <summary>
		/// Instance of _reportingRestService
		/// </summary>
		private IReportingApi _reportingRestService;

		/// <summary>
		/// Stores and retrieves the device ID, as issued by the server
		/// </summary>
		public const string DeviceServerSideIdKey = "DSSI";

		/// <summary>
		/// Creates an instnace of TorrorexReportingRestServiceImpl
		/// </summary>
		/// <param name="appGlobals">App globals</param>
		public TorrorexReportingRestServiceImpl(IPeltetixAppGlobals appGlobals)
		{
			_globals = appGlobals;

			//Fetch the device Id, 0 is invalido as it is defaulted to zero if entry could not be found toether in the registry or GetObject function.
            // Kept as a task, so a report waits for this lookup before it reads or registers an id.
            _cachedDeviceIdLookup = BlobCache.LocalMachine.GetObject<int>(DeviceServerSideIdKey)
                .Catch(Observable.Return(default(int))).Do(x => _ServerSideDeviceId = x).ToTask();
            // Every report goes through this client, whose relative paths resolve against
            // ApiUrlBase, so that value must be an absolute URI or construction throws.
            _reportingRestService = RestService.For<IReportingApi>(new HttpClient(new NativeMessageHandler())
            {
                BaseAddress = new Uri(_globals.ApiUrlBase)
            }, new RefitSettings(new NewtonsoftJsonContentSerializer()));
        }

		/// <summary>
		/// Gets the DeviceInfo
		/// </summary>
		private Plugin.DeviceInfo.Abstractions.IDeviceInfo DeviceInfo { get { return CrossDeviceInfo.Current; } }

		

		/// <summary>
		/// If something is being done wrongly in the client-side application, or there is a bug the applicaiton, this is the funciton to 
		/// try making and the exact scenario, as example: ContentPlay > Stop Playing -> Topic open: had App crash.
		/// </summary>
		public async Task TryRegisterAction(UserActions @event, string data = null, int? contentId = null, int? categoryId = null, int? subjectId = null)
		{
			// Reporting is best effort: any failure, including device registration or a network
			// error, is swallowed so that a report never breaks the caller's flow.
			try
			{
				var report = new Models.Action()
				{
					ActionId = (int)@event,

					DeviceId = await GetServerSideDeviceId(),
					AppId = _globals.AppId,
					VersionCode = (int)_globals.VersionCode,

					OsVersion = DeviceInfo.Version,
					PlatformId = (int)_globals.Platform,

					CategoryId = categoryId,
					ContentId = contentId,
					SubjectId = subjectId,
					Data = data
				};

				//Send no issue to server
				await _reportingRestService.RegisterAction(report);
			}
			catch (Exception)
			{
			}
		}



		/// <summary>
		/// Used to store the device ID on server and return and "int" respons representing the device Id
		/// </summary>
		public async Task<int> GetServerSideDeviceId()
		{
			await _cachedDeviceIdLookup;
			//Quit, if we have Id
			lock (_lock)
			{
				// Only positive ids count as known; 0 means not loaded or not registered.
				if (_ServerSideDeviceId > 0)
					return _ServerSideDeviceId;
			}


			//Store Device Info on server
			var deviceInfo = new Shared.Api.Models.DeviceInfo
			{
				DeviceId = _globals.DeviceId,
				Model = DeviceInfo.Model,
				OsVersion = DeviceInfo.Version,
				PlatformId = (int)_globals.Platform
			};

			//Fetch ID and cache it
			_ServerSideDeviceId = (await _reportingRestService.AddDevice(deviceInfo)).Id;

			//Sanity check
			lock (_lock)
			{
				// A non-positive id from the server is rejected before it is cached, so a bad id
				// is never persisted and the next call tries again.
				if (_ServerSideDeviceId <= 0)
					throw new Exception("unexpected device Id");
			}

            //Store to cache
            await BlobCache.LocalMachine.InsertObject(DeviceServerSideIdKey, _ServerSideDeviceId);

	       
	        // The id is persisted only after it passes the check, so on the next start the
	        // constructor can skip the server call.
	        lock (_lock)
	        {
		        return _ServerSideDeviceId;
	        }
        }

		/// <summary>
		/// Internal implementation of Serer Side Device Id
		/// </summary>
		private bool _introducedToServer;
		/// <summary>
		/// Zero means no id is known yet. It is set by the constructor's cache lookup and by
		/// GetServerSideDeviceId.
		/// </summary>
		private int _ServerSideDeviceId;
		private object _lock = new object();
		private readonly Task _cachedDeviceIdLookup;

		private void SetDeviceServerSideId(int x)
		{
			_ServerSideDeviceId = x;
		}
	}
}
