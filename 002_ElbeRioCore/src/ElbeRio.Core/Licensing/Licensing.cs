/*
 * Licensing state for two subscription products. It builds the monthly and yearly product IDs,
 * buys them through CrossInAppBilling, and keeps one PurchaseHistory record per product in a JSON
 * cache and a mobile-service table. It also tracks a persisted expiry date that decides
 * IsActiveSeasonPass. The purchase paths (BuyProduct, UpdateFromStoreAsync) and the load paths
 * (LoadLocal, LoadFromCloudAsync) all converge on UpdateLicenseValid, which only ever moves the
 * stored expiry forward and then raises change notifications and a "licenseUpdated" message.
 * Construct the object before reading ElbeRio1Month or ElbeRio1Year, because the constructor fills
 * them.
 */
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using System.Diagnostics;

namespace BelroVik
{
    /// <summary>
    /// View model holding the licence state, the store listings and the promotion text; results and
    /// status reach the rest of the app through CommonState.OnMessageSent.
    /// </summary>
    public class Licensing : ViewModel
    {
        // magic strings for in-app subscription names
        public static string ElbeRio1Month;
        /// <summary>
        /// Both IDs are static yet assigned in the constructor, so they stay null until the first
        /// Licensing instance exists and are reassigned by every later one.
        /// </summary>
        public static string ElbeRio1Year;

        // server side purchase tracking and caching
        internal IMobileServiceTable<PurchaseHistory> _purchaseHistoryTable = CommonState.MobileService.GetTable<PurchaseHistory>();
        /// <summary>
        /// Holds at most one record per product ID in practice, because both purchase paths look a
        /// product up before adding a new record.
        /// </summary>
        private List<PurchaseHistory> _purchaseHistory = new List<PurchaseHistory>();

        private DataLoader CacheDataLoader
        {
            get; set;
        }

        /// <summary>
        /// Whitelist of the two subscription IDs; purchases and listings for any other ID are
        /// ignored when working out the licence.
        /// </summary>
        private List<string> Products = new List<string>();
        
        public List<PurchaseHistory> Purchases
        {
            get
            {
                return _purchaseHistory;
            }
            set
            {
                _purchaseHistory = value;
            }
        }

        private ObservableCollection<ProductListing> _listing = new ObservableCollection<ProductListing>();
        public ObservableCollection<ProductListing> Listing
        {
            get
            {
                return _listing;
            }
            set
            {
                SetValue(ref _listing, value, new string[] { "Listing" });
            }
        }

        private string _promotion;
        public string Promotion
        {
            get { return _promotion; }
            set
            {
                SetValue(ref _promotion, value, new string[] { "Promotion" });
            }
        }

        private MobileServiceCollection<RemoteSettings, RemoteSettings> _promotions;
        public MobileServiceCollection<RemoteSettings, RemoteSettings> Promotions
        {
            get
            {
                return _promotions;
            }

            set
            {
                _promotions = value;
            }
        }

        /// <summary>
        /// The IDs are built from CommonState values, so CommonState.shortAppName and PlatformName
        /// must already be set when this runs.
        /// </summary>
        public Licensing()
        {
            ElbeRio1Month = GetDefaultProductName("duration1month");
            ElbeRio1Year = GetDefaultProductName("duration1year");

            Products.Add(ElbeRio1Year);
            Products.Add(ElbeRio1Month);
            
            CacheDataLoader = new DataLoader(true);
        }

        /// <summary>
        ///  do init stuff
        /// </summary>
        public void Init()
        {
            // Sets the flag from the stored expiry alone, so IsActiveSeasonPass answers before any
            // store or server call has been made; LoadLocal may then move it forward.
            try
            {
                if(SubscriptionExpDate > DateTime.Now)
                    _isActiveSeasonPass = true;
                else
                _isActiveSeasonPass = false;

                LoadLocal();
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }

        /// <summary>
        /// start a process to purchase a product from the app store
        /// </summary>
        /// <param name="key">product ID</param>
        /// <returns></returns>
        public async Task BuyProduct(string key)
        {
            var billing = CrossInAppBilling.Current;

            try
            {
                // If the store connection fails, the method returns quietly; the finally block
                // still disconnects.
                if (!await billing.ConnectAsync(ItemType.Subscription))
                    return;

                var appName = CommonState.shortAppName;
                var purchase = await billing.PurchaseAsync(key, ItemType.Subscription, appName);

                // A null purchase is reported as a cancellation; nothing is recorded.
                if(purchase == null)
                {
                    CommonState.OnMessageSent(this, "purchaseCancelled");
                    return;
                }

                // calculate the expiration of the licensed product.
                var subscriptionExpireDate = ExtrapolateExpirationDate(purchase.ProductId, purchase.TransactionDateUtc);

                // A purchase is recorded only when its ID is one of the two known products and its
                // extrapolated expiry is still in the future.
                if (Products.Contains(purchase.ProductId))
                {
                    if (subscriptionExpireDate > DateTime.Now)
                    {
                        var pur = Purchases.FirstOrDefault(p => p.product == purchase.ProductId);
                        if (pur == null)
                        {
                            pur = new PurchaseHistory()
                            {
                                createDate = purchase.TransactionDateUtc,
                                product = purchase.ProductId,
                                userId = CommonState.Account.UserProfile.userId,
                                expDate = subscriptionExpireDate,
                                appleReceipt = false,
                            };
                            Purchases.Add(pur);
                        }
                        else
                        {
                            // An existing record is only extended, never shortened, so a repeated
                            // or older transaction cannot cut a later expiry back.
                            if (subscriptionExpireDate > pur.expDate)
                                pur.expDate = subscriptionExpireDate;
                        }


                        UpdateLicenseValid();

                        if (IsActiveSeasonPass)
                        {
                            CommonState.OnMessageSent(this, "productPurchased");
                        }

                        // Started without await, so BuyProduct returns while the cache write and
                        // server sync may still be running.
                        SaveAsync();
                        return;
                    }
                }
                return;
            }

            // Platform issues
            catch (InAppBillingPurchaseException) { return; }
            catch (Exception)
            {
                return;
            }
            // Disconnect, it is okay if we never connected
            finally { await billing.DisconnectAsync(); }
        }

        /// <summary>
        /// Reads the list that SaveAsync stores under "licensePurchases" and does nothing while
        /// there is no user profile.
        /// </summary>
        public void LoadLocal()
        {
            try
            {
                if (CommonState.Account.UserProfile == null)
                    return;

                CacheDataLoader.LoadAsync<List<PurchaseHistory>>(() => JsonCache.GetFromCache<List<PurchaseHistory>>(CommonState.dataFolder, "licensePurchases"), (result) => {
                    
                    if (result != null && result.Count > 0)
                    {
                        // Replaces the in-memory list only if the loaded list has at least as many
                        // entries. For example, two records in memory and one in the cache keeps
                        // the two, so a stale cache cannot drop a newer purchase.
                        if (Purchases == null || Purchases.Count <= result.Count)
                        {
                            Purchases = result;
                            UpdateLicenseValid();
                        }
                    }
                }, null);
            }
            catch(Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }

        /// <summary>
        /// Same merge rule as LoadLocal, but it also supplies LoadAsync as the remote source, so
        /// server records for the current user can replace the cached list.
        /// </summary>
        public async Task LoadFromCloudAsync()
        {
            try
            {
                if (CommonState.Account.UserProfile == null)
                    return;

                await CacheDataLoader.LoadCacheThenRefreshAsync<List<PurchaseHistory>>(
                    () => JsonCache.GetFromCache<List<PurchaseHistory>>(CommonState.dataFolder, "licensePurchases"),
                    () => JsonCache.GetAsync<List<PurchaseHistory>>(CommonState.dataFolder, "licensePurchases", () => LoadAsync(), null, true),
                    (result) =>
                {
                    if (result != null && result.Count > 0)
                    {
                        if (Purchases == null || Purchases.Count <= result.Count)
                        {
                            Purchases = result;
                            UpdateLicenseValid();
                        }
                    }
                }, null);
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }

        /// <summary>
        /// Returns null on any failure; the merge callbacks treat null as "nothing loaded" and
        /// leave Purchases untouched.
        /// </summary>
        private async Task<List<PurchaseHistory>> LoadAsync()
        {
            try
            {
                var value = await _purchaseHistoryTable
                    .Where(p => p.userId == CommonState.Account.UserProfile.userId)
                    .LoadAllAsync(1000);
                return value;
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
            return null;
        }

        private bool _isSaving = false;
        /// <summary>
        /// The cache is written first, so the purchase is kept locally even when offline or when
        /// the server calls fail. The server is only contacted after registration is complete.
        /// </summary>
        private async Task SaveAsync()
        {
            try
            {
                // Skips the call when a save is already in progress, so overlapping un-awaited
                // calls from the purchase paths do not run concurrently.
                if (_isSaving)
                    return;

                if (!CommonState.Account.IsRegistrationComplete)
                    return;

                if (Purchases != null && Purchases.Count > 0)
                {
                    _isSaving = true;
                    await JsonCache.Set(CommonState.dataFolder, "licensePurchases", Purchases.ToArray());

                    bool isDirty = false;
                    if (CommonState.IsOnline)
                    {
                        // save changes to the data store.
                        foreach (PurchaseHistory p in Purchases)
                        {
                            // An Id of 0 marks a record not yet stored on the server. Each insert
                            // has its own try, so one failed insert does not stop the others.
                            if (p.Id == 0)
                            {
                                try
                                {
                                    await _purchaseHistoryTable.InsertAsync(p);
                                    isDirty = true;
                                }
                                catch (Exception ex)
                                {
                                    Logger.WriteLine(ex);
                                }
                            }
                            else
                            {
                                // For a record already on the server, an update is sent only when
                                // the local expDate is later, so the server copy never moves
                                // backwards. A lookup failure aborts the loop through the outer
                                // catch.
                                var p2 = await _purchaseHistoryTable.LookupAsync(p.Id);
                                if (p2 != null && p2.expDate < p.expDate)
                                    await _purchaseHistoryTable.UpdateAsync(p);
                            }
                        }
                    }

                    // After any insert the list is written to the cache again, so the cache
                    // reflects the records as they stand after insertion.
                    if (isDirty)
                    {
                        await JsonCache.Set(CommonState.dataFolder, "licensePurchases", Purchases.ToArray());
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
            _isSaving = false;
        }

        /// <summary>
        /// Looks for a language-specific setting first. For example, if the UI language is "de" and
        /// "de" is in DEFAULT_LANGUAGES, it queries "Promotion-de"; otherwise it queries plain
        /// "Promotion".
        /// </summary>
        public async Task LoadPromotions()
        {
            try
            {
                var langCode = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
                var settingName = "Promotion";
                if (!String.IsNullOrEmpty(langCode) && CommonState.DEFAULT_LANGUAGES.Contains(langCode.ToLower()))
                    settingName = settingName + "-" + langCode;

                // Only settings whose expDate has not passed are considered, and only the first
                // returned row is used.
                var value = await CommonState._remoteSettingsTable
                    .Where(s => s.settingName == settingName && s.expDate >= DateTime.Now)
                    .Take(1)
                    .ToCollectionAsync();

                // When nothing matches or the query throws, Promotion keeps its previous value;
                // errors are swallowed without logging.
                if (value != null && value.Count > 0)
                    Promotion = value[0].settingValue;
            }
            catch
            { }
        }

        /// <summary>
        /// Refreshes the store price listings for both subscriptions, then checks the store's
        /// purchase list and records the first valid subscription it finds.
        /// </summary>
        public async Task UpdateFromStoreAsync()
        {
            // connect to app store
            var _billing = CrossInAppBilling.Current;
            try
            {
                string[] productIds = new string[] { ElbeRio1Month, ElbeRio1Year };

                // connect
                if (!await _billing.ConnectAsync(ItemType.Subscription))
                    return;

                // update known subscription pricing and info
                var productListings = await _billing.GetProductInfoAsync(ItemType.Subscription, productIds);
                
                // Updates an existing listing in place rather than replacing it, so bound views
                // keep the same ProductListing objects.
                foreach (var storeListing in productListings)
                {
                    var listing = Listing.FirstOrDefault(p => p.productId == storeListing.ProductId);
                    if(listing == null)
                    {
                        Listing.Add(new ProductListing
                        {
                            productId = storeListing.ProductId,
                            title = storeListing.Name,
                            description = storeListing.Description,
                            price = (storeListing.MicrosPrice * .000001),
                            priceFormatted = storeListing.LocalizedPrice
                        });
                    }
                    else
                    {
                        listing.title = storeListing.Name;
                        listing.description = storeListing.Description;
                        listing.price = (storeListing.MicrosPrice * .000001);
                        listing.priceFormatted = storeListing.LocalizedPrice;
                    }
                }

                // Handled the same way as a fresh purchase in BuyProduct: known product,
                // unexpired, one record per product, expiry only extended.
                var purchases = await _billing.GetPurchasesAsync(ItemType.Subscription);
                foreach (var purchase in purchases)
                {
                    // calculate the expiration of the licensed product.
                    var subscriptionExpireDate = ExtrapolateExpirationDate(purchase.ProductId, purchase.TransactionDateUtc);

                    if (Products.Contains(purchase.ProductId))
                    {
                        if (subscriptionExpireDate > DateTime.Now)
                        {
                            var pur = Purchases.FirstOrDefault(p => p.product == purchase.ProductId);
                            if (pur == null)
                            {
                                pur = new PurchaseHistory()
                                {
                                    createDate = purchase.TransactionDateUtc,
                                    product = purchase.ProductId,
                                    userId = CommonState.Account.UserProfile.userId,
                                    expDate = subscriptionExpireDate,
                                    appleReceipt = false,
                                };
                                Purchases.Add(pur);
                            }
                            else
                            {
                                if (subscriptionExpireDate > pur.expDate)
                                    pur.expDate = subscriptionExpireDate;
                            }

                            UpdateLicenseValid();

                            if (IsActiveSeasonPass)
                            {
                                CommonState.OnMessageSent(this, "productPurchased");
                            }

                            // The return after the first valid purchase means any later purchases
                            // in the store list are not examined in this call.
                            SaveAsync();

                            // once a purchase is detected, licensing is valid, stop processing
                            return;
                        }
                    }
                }
            }

            // Platform issues
            catch (InAppBillingPurchaseException ex)
            {
                System.Diagnostics.Debug.WriteLine(ex);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex);
            }
            // Disconnect, it is okay if we never connected
            finally { await _billing.DisconnectAsync(); }
        }

        public event ProductsChangedHandler ProductsChanged;

        /// <summary>
        /// Persisted in application settings, so the expiry survives restarts. It falls back to
        /// DateTime.MinValue, which counts as expired, when nothing has been stored.
        /// </summary>
        public DateTime SubscriptionExpDate
        {
            get
            {
                return ApplicationSettings.AppSettings.GetValueOrDefault("SubscriptionExpDate", DateTime.MinValue);
            }
            set
            {
                SetValue(ref _subscriptionExpDate, value, new string[] { "SubscriptionExpDate" });
                ApplicationSettings.AppSettings.AddOrUpdateValue("SubscriptionExpDate", value);
            }
        }

        private DateTime _subscriptionExpDate = DateTime.MinValue;

        private bool? _isActiveSeasonPass;
        /// <summary>
        /// Computed lazily: the first read runs UpdateLicenseValid if neither Init nor a purchase
        /// or load path has set the flag yet.
        /// </summary>
        public bool IsActiveSeasonPass
        {
            get
            {
                if (_isActiveSeasonPass == null)
                {
                    UpdateLicenseValid();
                    return (bool)_isActiveSeasonPass;
                }
                return (bool)_isActiveSeasonPass;
            }
        }

        /// <summary>
        /// Combines the latest expiry from store listings and from purchase records, raises the
        /// stored SubscriptionExpDate only if that is later, recomputes the active flag against
        /// local time, and notifies listeners.
        /// </summary>
        private void UpdateLicenseValid()
        {
            DateTime latestInAppPurchaseDate = DateTime.MinValue;
            DateTime latestLocallyCached = DateTime.MinValue;

            try
            {
                if (Listing != null)
                {
                    var listing = Listing.Where(l => Products.Contains(l.productId));
                    if (listing != null && listing.Count() > 0)
                    {
                        // Listings contribute their expirationDate; a listing without one holds
                        // DateTime.MinValue and so never wins.
                        latestInAppPurchaseDate = listing.Max(p => p.expirationDate);
                    }
                }

                if (Purchases != null && Purchases.Count > 0)
                {
                    var purchaseHistory = Purchases.Where(p => Products.Contains(p.product));
                    if (purchaseHistory != null && purchaseHistory.Count() > 0)
                    {
                        // The DateTime part of the DateTimeOffset is taken, dropping the offset
                        // before comparing with local times.
                        latestLocallyCached = purchaseHistory.Max(p => p.expDate).DateTime;
                    }
                }

                // if user bought during another time zone, the purchase history record would be in the future.
                // so check for the latest and use that date until it expires.
                var latestDate = (latestInAppPurchaseDate > latestLocallyCached) ? latestInAppPurchaseDate : latestLocallyCached;
                // One-way update. If the stored expiry is later than every record (for example,
                // after Purchases was replaced by a shorter server list), it stays as is.
                if (latestDate > SubscriptionExpDate)
                {
                    SubscriptionExpDate = latestDate;
                }
                if (SubscriptionExpDate > DateTime.Now)
                    _isActiveSeasonPass = true;
                else
                    _isActiveSeasonPass = false;

                NotifyPropertiesChanged();
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }

        /// <summary>
        /// Null until UpdateFromStoreAsync has added a listing for the monthly ID; the yearly price
        /// below follows the same rule.
        /// </summary>
        public string MonthlyPrice
        {
            get
            {
                var price = Listing.FirstOrDefault(p => p.productId == ElbeRio1Month);
                if (price != null)
                    return price.priceFormatted;

                return null;
            }
        }

        public string YearlyPrice
        {
            get
            {
                var price = Listing.FirstOrDefault(p => p.productId == ElbeRio1Year);
                if (price != null)
                    return price.priceFormatted;
                return null;
            }
        }

        /// <summary>
        /// Raised after every licence recalculation so bindings on the flag and both prices
        /// refresh. The same call also refreshes the account's training object and broadcasts
        /// "licenseUpdated".
        /// </summary>
        private void NotifyPropertiesChanged()
        {
            try
            {
                OnPropertyChanged("IsActiveSeasonPass");
                OnPropertyChanged("YearlyPrice");
                OnPropertyChanged("MonthlyPrice");

                if (CommonState.Account.Training != null)
                {
                    CommonState.Account.Training.NotifyPropertiesChanged();
                }

                // notify the pass holder has changed.
                CommonState.OnMessageSent(this, "licenseUpdated");
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }

        /// <summary>
        /// Every ID ends in ".subscription." plus the given suffix, which is the ending
        /// ExtrapolateExpirationDate matches to choose a duration.
        /// </summary>
        private string GetDefaultProductName(string name)
        {
            return "com.daltedor." + CommonState.shortAppName.ToLower() + "." + CommonState.PlatformName + ".subscription." + name;
        }

        /// <summary>
        /// Apple receipt info and ios subscriptions don't have an expiration timestamp
        /// so we get around that by calculating it from the transaction date and the duration in the product strings
        /// which are of course magic strings buried in app store and our code.
        /// </summary>
        /// <param name="name">internal name of the product</param>
        /// <param name="purchaseDate">purchase date</param>
        /// <returns></returns>
        private DateTime ExtrapolateExpirationDate(string name, DateTime purchaseDate)
        {
            // AddMonths keeps the day of the month where possible and clamps it otherwise, so a
            // purchase on the 31st plus one month ends on the last day of a shorter month.
            if (name != null)
            {
                if (name.EndsWith(".duration1year"))
                {
                    return purchaseDate.AddMonths(12);
                }
                else if (name.EndsWith(".duration1month"))
                {
                    return purchaseDate.AddMonths(1);
                }
                // An ID with neither suffix expires at its purchase time, so it is never "in the
                // future" and is not recorded.
                return purchaseDate;
            }
            // A null ID yields DateTime.MinValue, which is always treated as expired.
            return DateTime.MinValue;
        }

        public delegate void ProductsChangedHandler();
    }
}
