/*
 * Contract for a location source: configuration, initialisation, an initial-position event with
 * two doubles, and TrackingLocation change events.
 */
using System;

namespace BelroVik
{
    public interface ILocationProvider
    {
        bool IsLocationConfigured { get; }
        void ConfigureLocation();
        void Init(bool flag);
        event Action<double, double> InitialPosition;
        event Action<TrackingLocation> LocationChanged;
    }
}
