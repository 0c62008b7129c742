/*
 * Backs one entry in a page's option menu; setters go through SetValue, which also raises change
 * notices for the computed properties that depend on them, so bound icons and the pro badge
 * refresh.
 */
using System;
using BelroVik;
using BelroVik.Services;
using Xamarin.Forms;

namespace ElbeRio
{
    public class PageOptionItem : ViewModel
    {
        private string _title;
        private Color _color;
        private bool _isPro;
        private string _icon;

        /// <summary>
        /// Index and Selected raise no change notice, so changing them after binding does not
        /// update views.
        /// </summary>
        public PageIndex Index { get; set; }
        public string Title { get { return _title; } set { SetValue(ref _title, value, nameof(Title)); } }
        public Color Color { get { return _color; } set { SetValue(ref _color, value, nameof(Color)); } }
        public bool isPro { get { return _isPro; } set { SetValue(ref _isPro, value, nameof(isPro), nameof(IsProVisible)); } }
        public bool Selected { get; set; }
        /// <summary>
        /// Changing Icon refreshes all derived icon values; for example, Icon "map" yields
        /// IconWhite "white_map.png" and IconSource loaded from "map.png".
        /// </summary>
        public string Icon { get { return _icon; } set { SetValue(ref _icon, value, nameof(Icon), nameof(IconWhite), nameof(IconSource), nameof(IconSourceWhite), nameof(IconChar)); } }
        public string IconWhite { get { return @"white_" + Icon + ".png"; } }

        public string IconChar { get { return ReportingModel.GetCharById(Icon); } }

        public ImageSource IconSource { get { return ImageSource.FromFile(Icon + ".png"); } }
        public ImageSource IconSourceWhite { get { return ImageSource.FromFile(@"white_" + Icon + ".png"); } }
        /// <summary>
        /// The pro badge shows only for pro options without an active season pass; a change in
        /// license state raises no notice here.
        /// </summary>
        public bool IsProVisible { get { return isPro && !CommonState.License.IsActiveSeasonPass; } }
    }
}
