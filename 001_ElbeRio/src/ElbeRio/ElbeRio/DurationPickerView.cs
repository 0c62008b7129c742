/*
 * A one-line text entry for a duration. SetDuration writes a value into the entry as two-digit
 * fields. When the user completes the entry, the text is parsed back: valid text becomes the new
 * Duration and raises ValueChanged, and anything else is overwritten by the last good value.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace ElbeRio
{
    // A duration typed as h:m:s; ValueChanged reports what the user entered.
    public class DurationPickerView : ContentView
    {
        readonly Entry _entry;
        /// <summary>
        /// Last valid duration and the value that bad input falls back to; it stays TimeSpan.Zero
        /// until something is set.
        /// </summary>
        TimeSpan _duration;

        public event Action<TimeSpan> ValueChanged;

        public DurationPickerView()
        {
            _entry = new Entry { Placeholder = "hh:mm:ss" };
            _entry.Completed += Entry_Completed;
            Content = _entry;
        }

        /// <summary>
        /// The title is shown as the entry's placeholder and replaces the initial hh:mm:ss hint.
        /// </summary>
        public string Title
        {
            get { return _entry.Placeholder; }
            set { _entry.Placeholder = value; }
        }

        public TimeSpan Duration
        {
            get { return _duration; }
        }

        public void SetDuration(TimeSpan duration)
        {
            _duration = duration;
            // The hh field is the hours component only, so days are dropped: 1.02:03:04 shows as
            // 02:03:04.
            _entry.Text = duration.ToString(@"hh\:mm\:ss");
        }

        void Entry_Completed(object sender, EventArgs e)
        {
            TimeSpan duration;
            // Each field takes one or two digits, so 1:5:0 parses as 1 h 5 min; the invariant
            // culture keeps the format fixed whatever the phone's culture.
            if (TimeSpan.TryParseExact(_entry.Text, @"h\:m\:s", CultureInfo.InvariantCulture, out duration))
            {
                SetDuration(duration);
                ValueChanged?.Invoke(duration);
            }
            else
            {
                // Unparsable text is replaced by the previous duration, and ValueChanged is not
                // raised.
                SetDuration(_duration);
            }
        }
    }
}
