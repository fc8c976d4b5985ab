// Stand-in for the Cafe Bazaar store's in-app billing: the store answers, but nothing is ever paid
// for, so every purchase fails and no purchase is found; only a test may record one. No key is made.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using InAppBilling.Core.Abstracts;

namespace InAppBilling.Droid.Services
{
    public class InAppBillingHelper : Java.Lang.Object
    {
        /// <summary>The store's purchase screen answers that nothing was paid.</summary>
        public void LaunchPurchaseFlow(string sku, string itemType, string payload) => throw new InvalidOperationException("not paid for: " + sku);
    }

    public class InAppBillingServiceConnection : Java.Lang.Object
    {
        public bool Connected => true;
        public InAppBillingHelper BillingHelper { get; } = new InAppBillingHelper();
    }
}

namespace InAppBilling.Droid.Impls
{
    public class BazaarBillingService : IBillingService
    {
        public BazaarBillingService(string publicKey)
        {
        }

        public ObservableCollection<Purchase> Purchases { get; } = new ObservableCollection<Purchase>();

        public event EventHandler<PurchasedEventArgs> Purchased;

        /// <summary>The store's key from the app's segments, in the order given; the segments carry no key here.</summary>
        public static string CreatePk(string[] segments, int[] order, string[] keys)
            => string.Concat(order.Where(i => i < segments.Length).Select(i => segments[i]));

        public Task InitializeAsync() => Task.CompletedTask;

        public Task<bool> EnsureConnectedAsync() => Task.FromResult(true);

        public Task PurchaseProductAsync(Product product) => Task.FromException(new InvalidOperationException("not paid for: " + product));

        public Task<bool> ReloadPurchasedProductsAsync() => Task.FromResult(Purchases.Any());

        public void HandleActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public void DisconnectIfConnected()
        {
        }

        /// <summary>For tests only: the store reports this purchase, as after a paid purchase.</summary>
        public void RecordPurchaseForTest(Purchase purchase)
        {
            Purchases.Add(purchase);
            Purchased?.Invoke(this, new PurchasedEventArgs(purchase));
        }
    }
}
