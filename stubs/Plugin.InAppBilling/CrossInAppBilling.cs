// Stand-in for Plugin.InAppBilling (not served here): the app store answers unpaid. It lists no products,
// holds no purchases and a purchase does not go through (null, as when the user cancels). Only a test's own call,
// SetPurchaseForTest, adds a purchase, kept for the current data folder ($ELBERIO_HOME) in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.InAppBilling.Abstractions;
using Stubs;

namespace Plugin.InAppBilling
{
    public static class CrossInAppBilling
    {
        private static readonly Dictionary<string, List<InAppBillingPurchase>> Purchases = new Dictionary<string, List<InAppBillingPurchase>>();

        public static IInAppBilling Current { get; } = new UnpaidStore();

        public static void SetPurchaseForTest(string productId, DateTime transactionDateUtc)
        {
            lock (Purchases)
            {
                if (!Purchases.TryGetValue(StubHome.Folder, out var list))
                    Purchases[StubHome.Folder] = list = new List<InAppBillingPurchase>();
                list.Add(new InAppBillingPurchase { ProductId = productId, TransactionDateUtc = transactionDateUtc });
            }
        }

        internal static List<InAppBillingPurchase> PurchasesHere()
        {
            lock (Purchases)
                return Purchases.TryGetValue(StubHome.Folder, out var list) ? list.ToList() : new List<InAppBillingPurchase>();
        }
    }

    internal sealed class UnpaidStore : IInAppBilling
    {
        public Task<bool> ConnectAsync(ItemType itemType)
        {
            return Task.FromResult(true);
        }

        public Task DisconnectAsync()
        {
            return Task.CompletedTask;
        }

        public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
        {
            return Task.FromResult(Enumerable.Empty<InAppBillingProduct>());
        }

        public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
        {
            return Task.FromResult<IEnumerable<InAppBillingPurchase>>(CrossInAppBilling.PurchasesHere());
        }

        public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string payload)
        {
            return Task.FromResult<InAppBillingPurchase>(null);
        }
    }
}
