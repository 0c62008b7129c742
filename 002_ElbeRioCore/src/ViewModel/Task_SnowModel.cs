/*
 * Declares two plain data holders with auto-properties: KeyValue pairs a string key with a double
 * value, and GoalStatus holds an id, name, progress, description and an achieved flag.
 */
using System;
using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace BelroVik
{
    public class KeyValue
    {
        public string Key { get; set; }
        public double Value { get; set; }
    }

    public class GoalStatus
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public double Progress { get; set; }
        public string Description { get; set; }
        public bool IsAchieved { get; set; }
    }
}
