/*
 * Keeps a user's training progress records for one product, reading them from a local JSON cache
 * and the remote table and writing them back to both. LoadAsync fills Items. SaveProgressAsync
 * writes Items to the cache file, and SaveProgressCloudAsync stores one record remotely and then
 * rewrites the cache.
 */
namespace BelroVik
{


    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Collections.ObjectModel;
    using PCLStorage;

    public class TrainingProgressModel : ViewModel
    {
        private string _userId;
        private int _productId;
        private string _cacheFile;
        private TrainingProgress _currentProgress;
        public ObservableCollection<TrainingProgress> Items
        {
            get { return _items; }

            set { SetValue(ref _items, value, new string[] { "Items" }); }
        }

        public TrainingProgress Current
        {
            get { return _currentProgress; }

            set { SetValue(ref _currentProgress, value, new string[] { "Current" }); }
        }

        private DataLoader CacheDataLoader { get; set; }

        public TrainingProgressModel(string userId, int productId)
        {

            _userId = userId;
            _productId = productId;
            // Substring drops as many leading characters as "Winter:" has (seven), whatever they
            // are. For example, userId "Winter:abc" with product 3 gives "trainingProgress_3_abc",
            // and a userId shorter than seven characters throws.
            _cacheFile = String.Format("trainingProgress_{0}_{1}", _productId, _userId.Substring("Winter:".Length));
            CacheDataLoader = new DataLoader(true);
        }

        public async Task LoadAsync()
        {


            await CacheDataLoader.LoadCacheThenRefreshAsync(
                     () => JsonCache.GetFromCache<List<TrainingProgress>>(TrainingModel.trainingFolder, _cacheFile),
                      () => JsonCache.GetAsync<List<TrainingProgress>>(TrainingModel.trainingFolder, _cacheFile, () => LoadProgressAsync()),
                      (result) =>
                      {
                          // A null or empty result leaves the current Items in place instead of
                          // clearing it.
                          if (result != null && result.Count > 0)
                          {
                              Items = new ObservableCollection<TrainingProgress>(result);
                          }
                      });
        }

        ObservableCollection<TrainingProgress> _items = new ObservableCollection<TrainingProgress>();

        private async Task<List<TrainingProgress>> LoadProgressAsync()
        {


            try
            {
                // Any failure is logged and yields null, which the LoadAsync callback ignores.
                return await CommonState._trainingProgressTable.Where(r => r.userId == _userId && r.productId == _productId).LoadAllAsync(1000);

            }
            catch (Exception e)
            {
                Logger.WriteLine(e);
            }
            return null;
        }



        public async Task SaveProgressAsync()
        {

            try
            {
                // An empty Items is not written, so an existing cache file is never overwritten
                // with an empty list.
                if (Items.Count > 0)
                {
                    await JsonCache.Set<TrainingProgress[]>(TrainingModel.trainingFolder, _cacheFile, Items.ToArray(), null);
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine(e);
            }
        }
        public async Task SaveProgressCloudAsync(TrainingProgress progress)
        {
            try
            {
                if (!CommonState.Account.IsRegisteredAndAddedToDatabase || !CommonState.IsOnline)
                    return;

                if (CommonState.IsOnline && progress != null && progress.progress > 0)
                {
                    // An id of 0 marks a record not yet stored remotely, so it is inserted; any
                    // other id updates the existing row.
                    if (progress.id == 0)
                        await CommonState._trainingProgressTable.InsertAsync(progress);
                    else
                        await CommonState._trainingProgressTable.UpdateAsync(progress);

                    // Writes the current Items to the cache; progress lands there only if it is
                    // already in Items.
                    SaveProgressAsync();

                }
            }
            catch (Exception e)
            {
                Logger.WriteLine(e);
            }
        }
    }

}
