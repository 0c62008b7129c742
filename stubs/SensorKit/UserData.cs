// Stand-in for SensorKitSDK (not served here): a team user's sensor data, as read from sensorkit.json.
namespace SensorKitSDK
{
    public class UserData
    {
        public string name { get; set; }
        public string state { get; set; }
        public bool isFemale { get; set; }
        public double stressAvg { get; set; }
        public UserSensorData sensorData { get; set; }
    }

    public class UserSensorData
    {
        public UserSensorSummary[] sensorSummary { get; set; }
    }

    public class UserSensorSummary
    {
        public string name { get; set; }
        public string tag { get; set; }
        public double stressAvg { get; set; }
        public int air { get; set; }
    }
}
