// Stand-in for SensorKitSDK (not served here): a sensor and the history that it recorded, as read from
// sensorkit.json. Switching logging or auto updates prints what the app asked of the sensor.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace SensorKitSDK
{
    public interface ISensorModel
    {
        bool IsSubscribed { get; }
        Task SetLogging(bool enabled);
        Task SetAutoUpdates(bool enabled);
    }

    public class SensorModel : ISensorModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Tag { get; set; }
        public DateTime LastSync { get; set; }
        public bool IsLive { get; set; }
        public bool IsSubscribed { get; set; }
        public int AirCount { get; set; }
        public double stressAvg { get; set; }
        // The latest jump reading.
        public SensorAirItem Value { get; set; }
        public IEnumerable<SensorTurnItem> TurnHistory { get; set; } = new List<SensorTurnItem>();
        public IEnumerable<SensorSummaryItem> SummaryHistory { get; set; } = new List<SensorSummaryItem>();
        public IEnumerable<SensorAirItem> AirHistory { get; set; } = new List<SensorAirItem>();

        public Task SetLogging(bool enabled)
        {
            Console.WriteLine($"SENSOR {Name}: logging {(enabled ? "on" : "off")}");
            return Task.CompletedTask;
        }

        public Task SetAutoUpdates(bool enabled)
        {
            Console.WriteLine($"SENSOR {Name}: auto updates {(enabled ? "on" : "off")}");
            return Task.CompletedTask;
        }
    }

    public class SensorItem : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public DateTime timestamp { get; set; }
    }

    public class SensorTurnItem : SensorItem
    {
        public double duration { get; set; }
        public double GForce { get; set; }
    }

    public class SensorAirItem : SensorItem
    {
        public double altitude { get; set; }
        public double duration { get; set; }
        public double GForce { get; set; }
    }

    public class SensorSummaryItem : SensorItem
    {
        public int turns { get; set; }
        public int aircount { get; set; }
        public double airgmax { get; set; }
    }

    public enum SensorItemTypes
    {
        Summary,
        Turn,
        Jump,
        Unknown
    }

    // Where a sensor is worn (the tag picker lists these names).
    public enum SensorTagsEnum
    {
        Ski,
        Snowboard,
        Run,
        Bike,
        Hike,
        Skate
    }

    // A sensor product that the app shows with its picture (sensor_<model>.png) and web page.
    public class SensorInformation
    {
        public string Model { get; set; }
        public string Url { get; set; }
    }
}
