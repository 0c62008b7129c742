/*
 * Defines a heart-rate sample (time and value) and a per-user collection of samples. The
 * collection is written to a JSON cache file named from the user id. HRModel's folder and
 * file-name prefix are public static fields, so every instance shares them.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;

using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;


using SensorKit;

namespace BelroVik
{
    [DataContract]
    public class HRItem : ViewModel
    {
        /// <summary>
        /// Stored as a DateTimeOffset, so each sample keeps its own offset.
        /// </summary>
        DateTimeOffset _timestamp;
        double _hr;

        [DataMember]
        public DateTimeOffset Timestamp
        {
            get { return _timestamp; }
            set { SetValue(ref _timestamp, value, "Timestamp"); }
        }

        [DataMember]
        public double HR
        {
            get { return _hr; }
            set { SetValue(ref _hr, value, "HR"); }
        }
    }

    public class HRModel : ViewModel
    {
        public static string folder = "body";
        /// <summary>
        /// Only a prefix; SaveAsync adds the user id to it at write time.
        /// </summary>
        public static string file = "hr";

        string _userId;

        DataLoader CacheDataLoader { get; set; }

        ObservableCollection<HRItem> _items = new ObservableCollection<HRItem>();
        public ObservableCollection<HRItem> Items
        {
            get { return _items; }
            set { SetValue(ref _items, value, "Items"); }
        }
        

        public HRModel(string userId)
        {
            _userId = userId;

			CacheDataLoader = new DataLoader(true);
        }

        public async Task SaveAsync()
        {
            try
            {
                if (Items.Count > 0)
                {
                    // The file name is "hr_" plus the userId without its leading "Winter:"-length
                    // part. An empty collection is never written.
                    await JsonCache.Set(folder, $"{file}_{_userId.Substring("Winter:".Length)}", Items.ToArray());
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLine(ex);
            }
        }
    }
}
