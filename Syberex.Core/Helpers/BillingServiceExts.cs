namespace Syberex.Core.Helpers
{
	using System.Linq;
	using global::InAppBilling.Core.Abstracts;

	public static class BillingServiceExts
	{
		/// <summary>
		/// Determines whether a premium product was purchased.
		/// </summary>
		/// <returns><c>true</c>, if premium was purchased, <c>false</c> otherwise.</returns>
		/// <param name="billingService">Billing service.</param>
		public static bool AppIsPurchased(this IBillingService billingService)
		{
			// Any purchased product whose id contains "premium" in any case counts as the premium
			// purchase.
			return billingService.Purchases.Any(x => x.ProductId.ToLower().Contains("premium"));
		}
	}
}
