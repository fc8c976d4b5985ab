// The maker's in-app billing package, cross-platform half: the store's billing service as the app
// uses it, and the licence manager that limits an unpurchased app to its daily trial plays.
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace InAppBilling.Core.Abstracts
{
    public class Purchase
    {
        public string ProductId { get; set; }
        public string PurchaseToken { get; set; }
    }

    public class PurchasedEventArgs : EventArgs
    {
        public PurchasedEventArgs(Purchase purchase)
        {
            Purchase = purchase;
        }

        public Purchase Purchase { get; }
    }

    /// <summary>The products the app sells.</summary>
    public enum Product
    {
        /// <summary>The full version.</summary>
        NoAds
    }

    public interface IBillingService
    {
        /// <summary>The products bought, as the store last reported them.</summary>
        ObservableCollection<Purchase> Purchases { get; }

        event EventHandler<PurchasedEventArgs> Purchased;

        Task InitializeAsync();

        /// <summary>True once connected to the store; throws when the store cannot be reached.</summary>
        Task<bool> EnsureConnectedAsync();

        /// <summary>Completes when the product is bought; throws when it is not.</summary>
        Task PurchaseProductAsync(Product product);

        /// <summary>Asks the store again for the products bought; true when any is.</summary>
        Task<bool> ReloadPurchasedProductsAsync();
    }

    public interface ILicenseManager
    {
        bool IsPurchased();

        /// <summary>True when today's trial plays are used up.</summary>
        bool IsTrialExpired { get; }

        Task EnsureInitialized();

        Task IncreaseTrialUsageCountAsync();
    }
}

namespace InAppBilling.Core.enums
{
    public enum PurchaseTypes
    {
        Inapp,
        Subs
    }
}
