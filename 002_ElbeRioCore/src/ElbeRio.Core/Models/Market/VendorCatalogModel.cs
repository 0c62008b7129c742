/*
 * Holds vendor catalog entries for the current app and keeps them in a local JSON cache.
 * VendorCatalog is one entry: its setters go through SetValue, and its image path is built from
 * the app name. VendorCatalogModel fills Items from the cache in Load and writes it back in
 * SaveAsync under the same per-app key. It also offers two views that are rebuilt from Items on
 * every read: the image paths, and the entries grouped by groupName. Assigning Items marks the
 * model as loaded, and ProductsGrouped returns nothing until that has happened.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;

namespace BelroVik
{
    /// <summary>
    /// Mapped to the VendorCatalog mobile service table. Only DataMember properties are serialized,
    /// so the derived image path stays out of the cache and the table.
    /// </summary>
    [DataContract, DataTable("VendorCatalog")]
    public class VendorCatalog : ViewModel
    {
        public VendorCatalog()
        {
        }

        private string _id;
        [DataMember]
        public string id
        {
            get { return _id; }
            set { SetValue(ref _id, value, "Id"); }
        }

        private int _modelId;
        [DataMember]
        public int modelId
        {
            get { return _modelId; }
            set { SetValue(ref _modelId, value, nameof(modelId)); }
        }

        private string _modelName;
        [DataMember]
        public string modelName
        {
            get { return _modelName; }
            set { SetValue(ref _modelName, value, nameof(modelName)); }
        }

        private string _modelImage;
        [DataMember]
        public string modelImage
        {
            get { return _modelImage; }
            set { SetValue(ref _modelImage, value, nameof(modelImage)); }
        }

        private string _groupName;
        [DataMember]
        public string groupName
        {
            get { return _groupName; }
            set { SetValue(ref _groupName, value, nameof(groupName)); }
        }

        private string _tags;
        [DataMember]
        public string tags
        {
            get { return _tags; }
            set { SetValue(ref _tags, value, nameof(tags)); }
        }

        private string _gender;
        [DataMember]
        public string gender
        {
            get { return _gender; }
            set { SetValue(ref _gender, value, nameof(gender)); }
        }

        private int _featureOrder;
        [DataMember]
        public int featureOrder
        {
            get { return _featureOrder; }
            set { SetValue(ref _featureOrder, value, nameof(featureOrder)); }
        }

        private string _vendorUrl;
        [DataMember]
        public string vendorUrl
        {
            get { return _vendorUrl; }
            set { SetValue(ref _vendorUrl, value, nameof(vendorUrl)); }
        }

        private string _appId;
        [DataMember]
        public string appId
        {
            get { return _appId; }
            set { SetValue(ref _appId, value, nameof(appId)); }
        }

        /// <summary>
        /// Built on each read from the lowercased app name and modelImage: app name Abc with
        /// modelImage m1 gives /Assets/abc/m1.jpg. It throws if CommonState.shortAppName is null.
        /// </summary>
        [IgnoreDataMember]
        public string image
        {
            get { return $"/Assets/{CommonState.shortAppName.ToLower()}/{this.modelImage}.jpg"; }
        }
    }

    public class VendorCatalogModel : ViewModel
    {
        private IMobileServiceTable<VendorCatalog> _vendorCatalogTable;

        DataLoader CacheDataLoader { get; set; }

        public VendorCatalogModel()
        {
            _vendorCatalogTable = CommonState.MobileService.GetTable<VendorCatalog>();
            CacheDataLoader = new DataLoader(instantFetch: true);
        }


        private ObservableCollection<VendorCatalog> _items = new ObservableCollection<VendorCatalog>();
        public ObservableCollection<VendorCatalog> Items
        {
            get { return _items; }
            // Any assignment, even of an empty collection, sets IsDataLoaded first. The extra
            // names given to SetValue are the two properties computed from Items.
            set { IsDataLoaded = true; SetValue(ref _items, value, nameof(Items), nameof(ProductImages), nameof(ProductsGrouped)); }
        }

        public IEnumerable<string> ProductImages
        {
            get
            {
                // Deferred: the Select runs again on each enumeration, so it always reflects the
                // current contents of Items.
                return Items.Select(i => i.image);
            }
        }

        private bool _isDataLoaded;
        public bool IsDataLoaded
        {
            get { return _isDataLoaded; }
            set { SetValue(ref _isDataLoaded, value, nameof(IsDataLoaded)); }
        }

        public async Task SaveAsync()
        {
            try
            {
                // Stores a snapshot array under vendorcatalog_ plus the lowercased app name, which
                // is the key Load reads. Failures are logged and not rethrown, so a caller cannot
                // tell that a save failed.
                await JsonCache.Set(CommonState.dataFolder, $"vendorcatalog_{CommonState.shortAppName.ToLower()}", Items.ToArray());
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }

        public async Task Load()
        {
            try
            {
                var dataFile = $"vendorcatalog_{CommonState.shortAppName.ToLower()}";
                // The loader is handed the cache read and a callback. The callback replaces Items
                // only when the cached list has at least one entry, so a missing or empty cache
                // keeps the current Items and leaves IsDataLoaded as it was.
                await CacheDataLoader.LoadAsync(() => JsonCache.GetFromCache<List<VendorCatalog>>(CommonState.dataFolder, dataFile),
                                                                             (List<VendorCatalog> result) =>
                                                                             {
                                                                                 if ((result?.Count ?? 0) > 0)
                                                                                 {
                                                                                     Items = new ObservableCollection<VendorCatalog>(result);
                                                                                 }
                                                                             });
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }

        }

        public ObservableCollection<ProductGroup> ProductsGrouped
        {
            get
            {
                try
                {
                    // Returns null rather than an empty collection when nothing is loaded, when
                    // Items is empty, or when grouping throws.
                    if (IsDataLoaded && Items != null && Items.Count > 0)
                    {
                        // Builds a new collection on every read. Groups follow the order in which
                        // each groupName first appears, so groups A, B, A give A with two items,
                        // then B with one. Entries with a null groupName share one group whose key
                        // is null.
                        return new ObservableCollection<ProductGroup>(Items
                                    .GroupBy(item => item.groupName)
                                    .Select(g => new ProductGroup()
                                    {
                                        groupName = g.Key,
                                        Items = g
                                    }));
                    }

                    return null;
                }
                catch
                {
                    return null;
                }
            }
        }
    }

    public class ProductGroup
    {

        public string groupName { get; set; }
        public IEnumerable<VendorCatalog> Items { get; set; }
    }
}
