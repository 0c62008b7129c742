// Stand-in for SensorKit (Bluetooth motion sensors SDK, not served here). The app calls SensorKit.Instance.Init()
// with `using SensorKitSDK;` in scope, which binds to the namespace SensorKit, so the entry point is the type
// SensorKit.Instance. The sensors and team users that it reports come from $ELBERIO_HOME/sensorkit.json, written by
// the phone's user: {"sensors": [SensorModel...], "users": [UserData...]}; none when the file is absent.
// A scan (Init) sets each sensor's LastSync to the time of the scan and its AirCount to the jumps it holds;
// a sensor's Value (its latest jump reading) is its last jump when the file gives none.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using SensorKitSDK;
using Stubs;

namespace SensorKit
{
    public static class Instance
    {
        private static readonly object Gate = new object();
        private static string _file;
        private static SensorKitData _data = new SensorKitData();

        // (Re)reads the sensors and users from the data folder.
        public static void Init()
        {
            lock (Gate)
            {
                _file = Path.Combine(StubHome.Folder, "sensorkit.json");
                _data = File.Exists(_file) ? JsonConvert.DeserializeObject<SensorKitData>(File.ReadAllText(_file)) ?? new SensorKitData() : new SensorKitData();
                foreach (var sensor in _data.sensors)
                {
                    sensor.LastSync = DateTime.Now;
                    sensor.AirCount = sensor.AirHistory.Count();
                    sensor.Value = sensor.Value ?? sensor.AirHistory.OrderBy(i => i.timestamp).LastOrDefault();
                }
            }
        }

        public static List<SensorModel> Sensors => Data.sensors;

        public static List<UserData> Users => Data.users;

        private static SensorKitData Data
        {
            get
            {
                if (_file != Path.Combine(StubHome.Folder, "sensorkit.json"))
                    Init();
                return _data;
            }
        }

        private sealed class SensorKitData
        {
            public List<SensorModel> sensors { get; set; } = new List<SensorModel>();
            public List<UserData> users { get; set; } = new List<UserData>();
        }
    }
}

namespace SensorKit.Fitness
{
    // Only imported by the app; nothing in it is used.
    internal static class NamespaceAnchor
    {
    }
}

namespace SensorKit.BtSensors
{
    // Only imported by the app; nothing in it is used.
    internal static class NamespaceAnchor
    {
    }
}
