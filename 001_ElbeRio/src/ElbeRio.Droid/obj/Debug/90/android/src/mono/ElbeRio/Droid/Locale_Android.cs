/*
 * Returns the default Java locale tag with underscores turned into hyphens, so en_US becomes
 * en-US.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using ElbeRio;
using System.Timers;
using global::System;
using Xamarin.Forms;
using BelroVik;

namespace ElbeRio
{
    public class Locale_Android : ILocale
    {
        #region ILocale implementation

        public string GetCurrent()
        {
            return Java.Util.Locale.Default.ToString().Replace ("_", "-");
        }
        #endregion
    }
}
