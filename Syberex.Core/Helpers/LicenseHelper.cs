/*
 * Exposes purchase and trial state to the core and unlocks content for buyers. The billing service
 * and messenger are resolved from the Mvx container on every access. The static constructor runs
 * on first use of the class and hooks the purchases collection, so IBillingService must be
 * registered before the class is first touched.
 */
namespace Syberex.Core.Helpers
{
	using System.Collections.Generic;
	using global::InAppBilling.Core.Abstracts;
	using MvvmCross.Core.ViewModels;
	using MvvmCross.Plugins.Messenger;
	using Syberex.Core.Messages;
	using Syberex.DataAccess.Models;
    using Syberex.Common;
    using MvvmCross.Platform;
	using Syberex.Core.PModels;

	public static class LicenseHelper
	{
		/// <summary>
		/// The billing service.
		/// </summary>
		static IBillingService BillingService => MvvmCross.Platform.Mvx.Resolve<IBillingService>();

        static IMvxMessenger Messenger => MvvmCross.Platform.Mvx.Resolve<IMvxMessenger>();

		/// <summary>
		/// Initializes the <see cref="Syberex.Core.Helpers.LicenseHelper"/> class.
		/// </summary>
		static LicenseHelper()
		{
			// Each change to the purchases collection publishes a PurchasesChangedMessage; the
			// messenger is resolved when the event fires, not when it is hooked.
			BillingService.Purchases.CollectionChanged += (s, e) =>
			{
                Messenger.Publish(new PurchasesChangedMessage(new object()));
			};
		}

		/// <summary>
		/// Unlocks the madahies if the app is purchased.
		/// </summary>
		/// <returns>The madahies.</returns>
		/// <param name="madahies">Madahies.</param>
		public static IEnumerable<Madah> UnLockedMadahiesIfPurchased(this IEnumerable<Madah> madahies)
		{
			// When nothing is purchased, the sequence comes back unchanged and is not enumerated.
			if (!BillingService.AppIsPurchased())
			{
				return madahies;
			}

			// Items are changed in place and the same sequence is returned, so the unlock shows
			// only if enumerating it again yields the same objects, as a list does.
			foreach (var madah in madahies)
			{
				madah.Locked = false;
			}

			return madahies;
		}

		public static bool IsAppPurchased => BillingService.AppIsPurchased();

		/// <summary>
		/// Resolves ILicenseManager anew on every read.
		/// </summary>
		public static bool IsTrialExpired => Mvx.Resolve<ILicenseManager>().IsTrialExpired;
	}
}
