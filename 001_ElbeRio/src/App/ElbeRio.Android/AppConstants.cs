/*
 * Holds the Android side's fixed values: the shared palette converted to Xamarin.Forms colors, the
 * ordered navigation page entries, and path and platform strings built from the app names in
 * CommonState. All are static, so each initializer runs once, in textual order, when the class is
 * first used. Pages reads the color fields, so it must stay below them; placed above, its entries
 * would capture the default Color value instead of the palette colors. The strings derived from
 * CommonState are fixed at that same moment and are not recomputed if CommonState changes later.
 */
using System;
using System.Collections.ObjectModel;
using BelroVik;
using BelroVik.ColorHelpers;
using Xamarin.Forms;
using Color = BelroVik.ColorHelpers.Color;

namespace ElbeRio
{
    static class AppConstants
    {
        /// <summary>
        /// In this file the alias makes Color mean BelroVik.ColorHelpers.Color, so each field type
        /// is written as Xamarin.Forms.Color. Each value comes from ToFormsColor on the matching
        /// palette entry, called once during static initialization.
        /// </summary>
        public static readonly Xamarin.Forms.Color AppFrameworkMainColor = Color.AppFrameworkMainColor.ToFormsColor();
        public static readonly Xamarin.Forms.Color AppFrameworkDarkColor = Color.AppFrameworkDarkColor.ToFormsColor();
        public static readonly Xamarin.Forms.Color AppFrameworkLightColor = Color.AppFrameworkLightColor.ToFormsColor();
        public static readonly Xamarin.Forms.Color AppFrameworkLightHighlightColor = Color.AppFrameworkLightHighlightColor.ToFormsColor();
        public static readonly Xamarin.Forms.Color AppFrameworkHighlightColor = Color.AppFrameworkHighlightColor.ToFormsColor();
        public static readonly Xamarin.Forms.Color AppFrameworkStandoutColor = Color.AppFrameworkStandoutColor.ToFormsColor();
        public static readonly Xamarin.Forms.Color AppFrameworkLeaderColor = Color.AppFrameworkLeaderColor.ToFormsColor();
        public static readonly Xamarin.Forms.Color AppFrameworkExtraDarkColor = Color.AppFrameworkExtraDarkColor.ToFormsColor();
        public static readonly Xamarin.Forms.Color AppFrameworkGreenColor = Color.AppFrameworkGreenColor.ToFormsColor();
        public static readonly Xamarin.Forms.Color AppFrameworkLightGreenColor = Color.AppFrameworkLightGreenColor.ToFormsColor();
        public static readonly Xamarin.Forms.Color AppFrameworkLogoBackColor = Color.AppFrameworkLogoBackColor.ToFormsColor();
        /// <summary>
        /// The two Transparent variants come from their own palette entries rather than from
        /// altering the alpha of the base colors here.
        /// </summary>
        public static readonly Xamarin.Forms.Color AppFrameworkMainColorTransparent = Color.AppFrameworkMainColorTransparent.ToFormsColor();
        public static readonly Xamarin.Forms.Color AppFrameworkHighlightColorTransparent = Color.AppFrameworkHighlightColorTransparent.ToFormsColor();
        public static readonly Xamarin.Forms.Color AppFrameworkLowIntensityColor = Color.AppFrameworkLowIntensityColor.ToFormsColor();
        public static readonly Xamarin.Forms.Color AppFrameworkMedIntensityColor = Color.AppFrameworkMedIntensityColor.ToFormsColor();
        public static readonly Xamarin.Forms.Color AppFrameworkHighIntensityColor = Color.AppFrameworkHighIntensityColor.ToFormsColor();

        /// <summary>
        /// Unlike the fields below, this property reads CommonState.longAppName on every access, so
        /// it always reflects the current value.
        /// </summary>
        public static string AppName
        {
            get
            {
                return CommonState.longAppName;
            }
        }

        /// <summary>
        /// Entries appear in the collection in the order written here, so moving a block changes
        /// its position. Each title is looked up in Properties.Resources and uppercased with
        /// ToUpper, which uses the current culture, once at initialization, so a later culture
        /// change does not retitle the entries. The field is public and not readonly, and
        /// ObservableCollection raises change notifications when items are added, removed or moved.
        /// Profile, Friends and ProfileDetails all use the "friends" icon. The Help entry assigns
        /// no Color, so it keeps whatever PageOptionItem gives by default.
        /// </summary>
        public static ObservableCollection<PageOptionItem> Pages = new ObservableCollection<PageOptionItem>
        {
            new PageOptionItem
            {
                // Index ties the entry to a PageIndex value. Only Intervals, MultidayPlans,
                // BodyMetrics and Team set isPro to true; the rest keep the property's default.
                Index = PageIndex.GPSTracker,
                Title = Properties.Resources.GPSTracker.ToUpper(),
                Color = AppFrameworkMainColor,
                Icon = "location",
            },
            new PageOptionItem
            {
                Index = PageIndex.Routes,
                Title = Properties.Resources.Trails.ToUpper(),
                Color = AppFrameworkMainColor,
                Icon = "trails",
            },
            new PageOptionItem
            {
                Index = PageIndex.Leaders,
                Title = Properties.Resources.Leaders.ToUpper(),
                Color = AppFrameworkHighlightColor,
                Icon = "leaders",
            },
            new PageOptionItem
            {
                Index = PageIndex.PhotoLibrary,
                Title = Properties.Resources.PhotoLibrary.ToUpper(),
                Color = AppFrameworkHighlightColor,
                Icon = "photos",
            },
            new PageOptionItem
            {
                Index = PageIndex.Profile,
                Title = Properties.Resources.Account.ToUpper(),
                Color = AppFrameworkMainColor,
                Icon = "friends",
            },
            new PageOptionItem
            {
                Index = PageIndex.Intervals,
                Title = Properties.Resources.Intervals.ToUpper(),
                Color = AppFrameworkHighlightColor,
                Icon = "training",
                isPro = true
            },
            new PageOptionItem
            {
                Index = PageIndex.MultidayPlans,
                Title = Properties.Resources.Plans.ToUpper(),
                Color = AppFrameworkHighlightColor,
                Icon = "calendar",
                isPro = true
            },
            new PageOptionItem
            {
                Index = PageIndex.Friends,
                Title = Properties.Resources.Friends.ToUpper(),
                Color = AppFrameworkMainColor,
                Icon = "friends",
            },
            new PageOptionItem
            {
                Index = PageIndex.Goals,
                Title = Properties.Resources.Goals.ToUpper(),
                Color = AppFrameworkHighlightColor,
                Icon = "cup",
            },
            new PageOptionItem
            {
                Index = PageIndex.StepCounter,
                Title = Properties.Resources.StepCounter.ToUpper(),
                Color = AppFrameworkHighlightColor,
                Icon = "feet",
            },
            new PageOptionItem
            {
                Index = PageIndex.BodyMetrics,
                Title = Properties.Resources.Weight.ToUpper(),
                Color = AppFrameworkMainColor,
                Icon = "weight",
                isPro = true
            },
            new PageOptionItem
            {
                Index = PageIndex.Sensors,
                Title = Properties.Resources.Sensors.ToUpper(),
                Color = AppFrameworkMainColor,
                Icon = "sensor",
            },
            new PageOptionItem
            {
                Index = PageIndex.Stats,
                Title = Properties.Resources.Season.ToUpper(),
                Color = AppFrameworkMainColor,
                Icon = "stats",
            },
            new PageOptionItem
            {
                Index = PageIndex.Store,
                Title = Properties.Resources.Store.ToUpper(),
                Color = AppFrameworkMainColor,
                Icon = "gift",
            },
            new PageOptionItem
            {
                Index = PageIndex.Settings,
                Title = Properties.Resources.Settings.ToUpper(),
                Color = AppFrameworkMainColor,
                Icon = "settings",
            },
            new PageOptionItem
            {
                Index = PageIndex.ProfileDetails,
                Title = Properties.Resources.Profile.ToUpper(),
                Color = AppFrameworkMainColor,
                Icon = "friends",
            },
            new PageOptionItem
            {
                Index = PageIndex.Team,
                Title = Properties.Resources.Team.ToUpper(),
                Color = AppFrameworkMainColor,
                Icon = "team",
                isPro = true
            },
            new PageOptionItem
            {
                Index = PageIndex.Help,
                Title = Properties.Resources.Help.ToUpper(),
                Icon = "help",
            },
        };

        /// <summary>
        /// Each path wraps the lowercased short app name between a fixed prefix and an action word.
        /// For example, a short name of "Ride" gives "/daltedor/ride/launch" here and
        /// "/daltedor/ride/stop" for STOP_PATH. ToLower uses the current culture at initialization,
        /// and these fields are public and writable, so any code can replace them.
        /// </summary>
        public static string LAUNCH_PATH = $"/daltedor/{CommonState.shortAppName.ToLower()}/launch";
        public static string START_PATH = $"/daltedor/{CommonState.shortAppName.ToLower()}/start";
        public static string PAUSE_PATH = $"/daltedor/{CommonState.shortAppName.ToLower()}/pause";
        public static string RESUME_PATH = $"/daltedor/{CommonState.shortAppName.ToLower()}/resume";
        public static string STOP_PATH = $"/daltedor/{CommonState.shortAppName.ToLower()}/stop";
        public static string REPORT_PATH = $"/daltedor/{CommonState.shortAppName.ToLower()}/report";
        /// <summary>
        /// Plain string keys, kept apart from the path fields above; unlike those, they do not
        /// depend on the app name.
        /// </summary>
        public static string VALUE = "value";
        public static string UNIT = "unit";
        public static string TITLE = "title";
        public static string ICON = "icon";
        public static string REPORT = "report";
        /// <summary>
        /// The name gives the unit as milliseconds, so 100 is a tenth of a second. It is stored as
        /// a long.
        /// </summary>
        public static long CONNECT_TIMEOUT_MS = 100;

        /// <summary>
        /// Joins a fixed "adr" tag and the lowercased short name with a vertical bar, so a short
        /// name of "Ride" yields "adr|ride". PlatformName beneath it is a fixed literal and does
        /// not depend on CommonState.
        /// </summary>
        public static string Platform = "adr|" + CommonState.shortAppName.ToLower();
        public static string PlatformName = "android";
    }
}
