/*
 * Sells premium time through Google Play Billing and turns each successful purchase into a new
 * expiry date. The constructor publishes itself as Instance and builds a BillingClient that
 * reports back to OnPurchasesUpdated. It then starts an asynchronous query for the SKUs listed in
 * premiumMonths. BuyItem launches Play's purchase flow for one of the queried products.
 * OnPurchasesUpdated sets the expiration and shows either a thank-you or an error message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.BillingClient.Api;
using pdfConversion.ResX;

namespace pdfConversion.Droid
{
    public class PlayBilling : Java.Lang.Object, IPurchasesUpdatedListener
    {
        /// <summary>
        /// The premium packages sold on Google Play, with the months of premium that each gives.
        /// </summary>
        private static readonly Dictionary<string, int> premiumMonths = new Dictionary<string, int>
        {
            { "premium_1_month", 1 },
            { "premium_1_year", 12 }
        };

        private readonly Activity activity;
        private readonly BillingClient client;

        public PlayBilling(Activity activity)
        {
            Instance = this;
            this.activity = activity;
            client = BillingClient.NewBuilder(activity).SetListener(this).Build();
            loadProducts();
        }

        public static PlayBilling Instance { get; private set; }

        /// <summary>
        /// Stays empty until loadProducts gets an Ok answer. The list is replaced rather than
        /// filled, so a failed query leaves it empty.
        /// </summary>
        public IList<SkuDetails> Products { get; private set; } = new List<SkuDetails>();

        public void BuyItem(SkuDetails product)
        {
            client.LaunchBillingFlow(activity, BillingFlowParams.NewBuilder().SetSkuDetails(product).Build());
        }

        public void OnPurchasesUpdated(BillingResult result, IList<Purchase> purchases)
        {
            // An Ok result with a null purchase list falls through to the last branch and shows
            // the general problem message.
            if (result.ResponseCode == BillingResponseCode.Ok && purchases != null)
            {
                foreach (var purchase in purchases)
                {
                    // Each purchase passes the current time plus its months to SetExpiration; for
                    // example, premium_1_year gives DateTime.Now.AddMonths(12). A SKU that is
                    // missing from premiumMonths throws KeyNotFoundException here.
                    AndroidAppDelegator.SetExpiration(DateTime.Now.AddMonths(premiumMonths[purchase.Sku]));
                }

                AndroidAppDelegator.ShowMessage(AppResources.THANK_YOU_TITLE, AppResources.THANK_YOU_FOR_SUPPORT);
            }
            else if (result.ResponseCode == BillingResponseCode.UserCancelled)
            {
                AndroidAppDelegator.ShowMessage(AppResources.ERROR_TITLE, AppResources.TRANSACTION_NOT_SUCCESSFUL);
            }
            else
            {
                AndroidAppDelegator.ShowMessage(AppResources.ERROR_TITLE, AppResources.THERE_WAS_A_PROBLEM_WITH_YOUR_PURCHASE);
            }
        }

        /// <summary>
        /// Because this is async void, the query finishes after the constructor has returned, and
        /// the constructor cannot catch an exception thrown after the await.
        /// </summary>
        private async void loadProducts()
        {
            // The queried SKU ids are exactly the keys of premiumMonths.
            var query = SkuDetailsParams.NewBuilder().SetSkusList(premiumMonths.Keys.ToList()).Build();
            var found = await client.QuerySkuDetailsAsync(query);
            if (found.Result.ResponseCode == BillingResponseCode.Ok)
            {
                Products = found.SkuDetails;
            }
        }
    }
}
