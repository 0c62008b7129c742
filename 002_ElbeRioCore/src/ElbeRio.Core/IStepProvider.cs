/*
 * Contract for a step source: its availability, latest reading, change event and today's hourly
 * history.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BelroVik
{
    public interface IStepProvider
    {
        bool IsAvailable { get; }
        StepItem LastReading { get; }
        event Action<StepItem> StepReadingChanged;
        Task<List<StepItem>> GetTodayHourlyHistoryAsync();
    }
}
