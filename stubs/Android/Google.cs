// Stand-ins for Google Play services that the head calls, which are not served here: Google Analytics only records
// the events sent to it; Google Play Billing lists the packages asked for and answers every purchase unpaid, unless a
// test's own call sets TestPurchasesPaid.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;

namespace Android.Gms.Analytics
{
    public class GoogleAnalytics
    {
        public static GoogleAnalytics GetInstance(Context context)
        {
            return new GoogleAnalytics();
        }

        public Tracker NewTracker(string trackingId)
        {
            return new Tracker();
        }
    }

    public class Tracker
    {
        public static List<IDictionary<string, string>> Sent { get; } = new List<IDictionary<string, string>>();

        public void Send(IDictionary<string, string> hit)
        {
            Sent.Add(hit);
        }
    }

    public static class HitBuilders
    {
        public class EventBuilder
        {
            private readonly Dictionary<string, string> hit = new Dictionary<string, string>();

            public EventBuilder SetCategory(string category) => set("category", category);

            public EventBuilder SetAction(string action) => set("action", action);

            public EventBuilder SetLabel(string label) => set("label", label);

            public IDictionary<string, string> Build() => new Dictionary<string, string>(hit);

            private EventBuilder set(string key, string value)
            {
                hit[key] = value;
                return this;
            }
        }
    }
}

namespace Android.BillingClient.Api
{
    public enum BillingResponseCode
    {
        UserCancelled = 1,
        Error = 6,
        Ok = 0
    }

    public class BillingResult
    {
        public BillingResponseCode ResponseCode { get; set; }
    }

    public class SkuDetails
    {
        public string Sku { get; set; }

        public string Title { get; set; }

        public string Price { get; set; }
    }

    public class Purchase
    {
        public string Sku { get; set; }
    }

    public class QuerySkuDetailsResult
    {
        public BillingResult Result { get; set; }

        public IList<SkuDetails> SkuDetails { get; set; }
    }

    public interface IPurchasesUpdatedListener
    {
        void OnPurchasesUpdated(BillingResult result, IList<Purchase> purchases);
    }

    public class SkuDetailsParams
    {
        internal List<string> Skus;

        public static SkuDetailsParams NewBuilder()
        {
            return new SkuDetailsParams();
        }

        public SkuDetailsParams SetSkusList(IList<string> skus)
        {
            Skus = skus.ToList();
            return this;
        }

        public SkuDetailsParams Build()
        {
            return this;
        }
    }

    public class BillingFlowParams
    {
        internal SkuDetails Sku;

        public static BillingFlowParams NewBuilder()
        {
            return new BillingFlowParams();
        }

        public BillingFlowParams SetSkuDetails(SkuDetails sku)
        {
            Sku = sku;
            return this;
        }

        public BillingFlowParams Build()
        {
            return this;
        }
    }

    public class BillingClient
    {
        private IPurchasesUpdatedListener listener;

        /// <summary>Only a test sets this: then a purchase completes, else it ends unpaid.</summary>
        public static bool TestPurchasesPaid { get; set; }

        public static BillingClient NewBuilder(Context context)
        {
            return new BillingClient();
        }

        public BillingClient SetListener(IPurchasesUpdatedListener listener)
        {
            this.listener = listener;
            return this;
        }

        public BillingClient Build()
        {
            return this;
        }

        public Task<QuerySkuDetailsResult> QuerySkuDetailsAsync(SkuDetailsParams query)
        {
            var details = query.Skus.Select(sku => new SkuDetails { Sku = sku, Title = sku, Price = "n/a" }).ToList();
            return Task.FromResult(new QuerySkuDetailsResult { Result = new BillingResult(), SkuDetails = details });
        }

        public BillingResult LaunchBillingFlow(Activity activity, BillingFlowParams flow)
        {
            var result = new BillingResult { ResponseCode = TestPurchasesPaid ? BillingResponseCode.Ok : BillingResponseCode.Error };
            listener.OnPurchasesUpdated(result, TestPurchasesPaid ? new List<Purchase> { new Purchase { Sku = flow.Sku.Sku } } : null);
            return result;
        }
    }
}
