// Stand-in for Plugin.Settings (Xam.Plugins.Settings, not served here): the app's key/value settings,
// kept in the JSON file $ELBERIO_HOME/settings.json, written on each change and read again when ELBERIO_HOME changes.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Settings.Abstractions;
using Stubs;

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new JsonFileSettings();
    }

    internal sealed class JsonFileSettings : ISettings
    {
        private readonly object _gate = new object();
        private string _file;
        private JObject _values;

        private JObject Values
        {
            get
            {
                var file = Path.Combine(StubHome.Folder, "settings.json");
                if (file != _file)
                {
                    _file = file;
                    _values = new JObject();
                    if (File.Exists(file))
                    {
                        using (var reader = new JsonTextReader(new StreamReader(file)) { DateParseHandling = DateParseHandling.None })
                            _values = JObject.Load(reader);
                    }
                }
                return _values;
            }
        }

        public T GetValueOrDefault<T>(string key, T defaultValue = default(T))
        {
            lock (_gate)
            {
                var value = Values[key];
                return value == null ? defaultValue : value.ToObject<T>();
            }
        }

        public bool AddOrUpdateValue<T>(string key, T value)
        {
            lock (_gate)
            {
                var values = Values;
                // This stub stores any value Json.NET can turn into a token, while
                // Xam.Plugins.Settings accepts only a fixed set of simple types and throws
                // ArgumentException for others.
                var token = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                if (JToken.DeepEquals(values[key], token))
                    return false;
                values[key] = token;
                Save();
                return true;
            }
        }

        public void Remove(string key)
        {
            lock (_gate)
            {
                if (Values.Remove(key))
                    Save();
            }
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_file));
            File.WriteAllText(_file, _values.ToString(Formatting.Indented));
        }
    }
}
