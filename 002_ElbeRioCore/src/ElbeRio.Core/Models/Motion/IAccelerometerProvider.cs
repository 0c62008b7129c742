/*
 * Contract for a source that raises SensorReading values through AccelerometerChanged.
 */
using System;

namespace BelroVik
{
    public interface IAccelerometerProvider
    {
        void Init();
        event Action<SensorReading> AccelerometerChanged;
    }
}
