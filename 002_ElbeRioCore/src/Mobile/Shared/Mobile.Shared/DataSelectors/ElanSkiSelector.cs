/*
 * Holds rows that tie a ski model to a selector question, an answer value and a points weight,
 * keeps them in a JSON cache, and ranks models against five answers. ElanSkiSelector is one row
 * and ElanSkiSelectorDataModel owns the collection. Load fills Items through a DataLoader, and
 * assigning Items also sets IsDataLoaded, which SkisGrouped checks before it builds anything.
 * GetSkisByCriteria adds up points per model over the rows that match the answers.
 * GetValueFromHeight turns a height in centimetres into a bucket index.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace BelroVik
{
    /// <summary>
    /// One serialized row: a model with its image and group, plus the selector id, the answer value
    /// it matches and the points it scores.
    /// </summary>
    [global::Microsoft.WindowsAzure.MobileServices.DataTable("ElanSkiSelector"), DataContract]
    public class ElanSkiSelector : ViewModel
    {
        #region Fields Private ---------------------------------------------------
        private int _modelId;
        private string _modelName;
        private string _modelImage;
        private int _selectorId;
        private int _selectorValue;
        private double _points;
        private string _groupName;

        #endregion

        #region Properties Public ------------------------------------------------

        [JsonProperty(PropertyName = "modelId")]
        public int modelId
        {
            get { return _modelId; }
            set { SetValue(ref _modelId, value); }
        }

        [JsonProperty(PropertyName = "modelName")]
        public string modelName
        {
            get { return _modelName; }
            set { SetValue(ref _modelName, value); }
        }

        [JsonProperty(PropertyName = "modelImage")]
        public string modelImage
        {
            get { return _modelImage; }
            set { SetValue(ref _modelImage, value); }
        }

        [JsonProperty(PropertyName = "selectorId")]
        public int selectorId
        {
            get { return _selectorId; }
            set { SetValue(ref _selectorId, value); }
        }

        [JsonProperty(PropertyName = "selectorValue")]
        public int selectorValue
        {
            get { return _selectorValue; }
            set { SetValue(ref _selectorValue, value); } 
        }

        [JsonProperty(PropertyName = "points")]
        public double points
        {
            get { return _points; }
            set { SetValue(ref _points, value); } 
        }

        [JsonProperty(PropertyName = "groupName")]
        public string groupName
        {
            get { return _groupName; }
            set { SetValue(ref _groupName, value); }
        }


        #endregion

    }

    /// <summary>
    /// Owns the list of selector rows and builds the grouped and ranked views from it.
    /// </summary>
    public class ElanSkiSelectorDataModel : ViewModel
    {

        #region Fields Private ---------------------------------------------------

        ObservableCollection<ElanSkiSelector> _items = new ObservableCollection<ElanSkiSelector>();
        private bool _isDataLoaded = false;

        private DataLoader CacheDataLoader { get; set; }

        #endregion

        #region Properties Public ------------------------------------------------

        public ObservableCollection<ElanSkiSelector> Items
        {
            get { return _items; }
            // Any assignment, even null, marks the data as loaded.
            set { IsDataLoaded = true; SetValue(ref _items, value); }
        }

        public bool IsDataLoaded
        {
            get { return _isDataLoaded; }
            set { SetValue(ref _isDataLoaded, value); }
        }

        #endregion

        #region Constructors -----------------------------------------------------
        public ElanSkiSelectorDataModel()
        {
            CacheDataLoader = new DataLoader(true);
        }

        #endregion

        public async Task SaveAsync()
        {
            try
            {
                // Writes the current Items as an array. Errors are logged and not rethrown.
                await JsonCache.Set(CommonState.dataFolder, "elanskiselector", Items.ToArray());
            }
            catch (Exception ex) { Logger.WriteLine(ex); }
        }

        public async Task Load()
        {
            try
            {
                string dataFolder = "_elan";
                string dataFile = "elanskiselector";
                // The first delegate reads the cached list and the second receives the result.
                await CacheDataLoader.LoadAsync(async () => { return await JsonCache.GetFromCache<List<ElanSkiSelector>>(dataFolder, dataFile); },
                    result =>
                    {
                        // A null or empty result leaves Items untouched, so IsDataLoaded stays
                        // false.
                        if (result != null && result.Count > 0)
                        {
                            Items = new ObservableCollection<ElanSkiSelector>(result);
                        }
                    });

            }
            catch (Exception ex) { Logger.WriteLine(ex); }
        }

        public ObservableCollection<SkiGroup> SkisGrouped
        {
            get
            {
                try
                {
                    if (IsDataLoaded && Items != null && Items.Count > 0)
                    {
                        // Groups by the image and group-name pair, so one group name with two
                        // images gives two entries. Entries are sorted by group name.
                        return new ObservableCollection<SkiGroup>(Items.GroupBy(item => new
                        {
                            item.modelImage,
                            item.groupName
                        })
                            .OrderBy(g => g.Key.groupName)
                            .Select(g => new SkiGroup()
                            {
                                ModelImage = g.Key.modelImage,
                                ModelName = g.Key.groupName
                            }));
                    }
                    // Returns null rather than an empty collection when nothing is loaded or an
                    // exception is caught.
                    return null;
                }
                catch
                {
                    return null;
                }
            }
        }

        public static int GetValueFromHeight(double heightCm)
        {
            // Returns the index of the first bound greater than the height. For example, 100 is
            // not below 92 or 100 but is below 108, so it gives 2. Heights under 92 give 0, and
            // 188 or more give 13.
            int[] ranges = new int[] { 92, 100, 108, 116, 124, 132, 140, 148, 156, 164, 172, 180, 188 };
            for (int i = 0; i < ranges.Length; i++)
            {
                if (heightCm < ranges[i])
                    return i;
            }
            return ranges.Length;
        }

        public ObservableCollection<object> GetSkisByCriteria(int[] criteria)
        {
            var selected = new ObservableCollection<object>();
            // Needs exactly five answers, otherwise the result is empty.
            if (criteria != null && criteria.Length == 5)
            {
                // && binds tighter than ||, so a row matches when its selectorId is 0 to 4 and its
                // value equals the answer at that index. Rows with any other selectorId never
                // match. Matching rows are summed per name and image, so matches worth 2 and 3
                // give a score of 5. Groups are ordered highest score first.
                var grouped = Items.Where(item => item.selectorId == 0 && item.selectorValue == criteria[0] ||
                item.selectorId == 1 && item.selectorValue == criteria[1] ||
                item.selectorId == 2 && item.selectorValue == criteria[2] ||
                item.selectorId == 3 && item.selectorValue == criteria[3] ||
                item.selectorId == 4 && item.selectorValue == criteria[4])
               .GroupBy(item => new { item.modelName, item.modelImage })
               .OrderByDescending(g => g.Sum(item => item.points))
               .Select(g => new { Ski = g.Key, Score = g.Sum(item => item.points) });

                // Materializes the query so the sums are computed once before the loop.
                var skiGames = grouped.ToList();

                List<string> addedModels = new List<string>();
                foreach (var item in skiGames)
                {
                    // Skips a group whose image was already added, so only the highest-scoring
                    // name per image is kept.
                    if (!addedModels.Contains(item.Ski.modelImage))
                    {
                        // Adds an anonymous object with Ski and Score, which is why the collection
                        // holds object.
                        selected.Add(item);
                        addedModels.Add(item.Ski.modelImage);
                        // Stops after the third distinct image, so at most three results come
                        // back.
                        if (selected.Count > 2)
                            break;
                    }
                }
            }
            return selected;
        }


    }

    /// <summary>
    /// One entry of SkisGrouped. ModelName carries the row's groupName.
    /// </summary>
    public class SkiGroup
    {
        public string ModelName { get; set; }
        public string ModelImage { get; set; }
    }
}
