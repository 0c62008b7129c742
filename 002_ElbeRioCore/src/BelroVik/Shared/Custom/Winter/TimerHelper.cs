/*
 * Start builds a new Timer that uses Interval as both its due time and its period, and OnElapsed
 * raises Elapsed on each tick while a timer is held. Interval must be set to a nonzero value
 * before Start, and a later change takes effect only at the next Start.
 */
using System;

namespace BelroVik
{
    /// <summary>
    /// A simple wrapper for Timer, so we can handle the Elapsed event
    /// using an EventHandler instead of having to specify a TimerCallback in the constructor
    /// </summary>
    public class TimerHelper : IDisposable
    {
        private Timer _timer;
        private TimeSpan _interval;
        public double Interval
        {
            get
            {
                return _interval.TotalMilliseconds;
            }
            set
            {
                _interval = TimeSpan.FromMilliseconds(value);
            }
        }

        public bool Enabled
        {
            // Reports only whether a timer object is held, not whether a tick is running.
            get { return _timer != null; }
            set
            {
                if (value) Start();
                else Stop();
            }
        }

        public event EventHandler Elapsed;
        public void Start()
        {
            if (0.0 == _interval.TotalMilliseconds)
                throw new InvalidOperationException("Set Elapsed property before calling PCLTimer.Start().");

            _timer = new Timer(OnElapsed, null, _interval, _interval);
        }

        public void Stop()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                // Clearing _timer makes ticks already queued from the cancelled loop stop raising
                // Elapsed, through the check in OnElapsed.
                _timer = null;
            }
        }

        public void Dispose()
        {
            if (_timer != null)
                _timer.Dispose();
        }

        private void OnElapsed(object state)
        {
            // Handlers run on a thread-pool thread, not on the thread that called Start.
            if (_timer != null && Elapsed != null)
                Elapsed(this, EventArgs.Empty);
        }
    }
}
