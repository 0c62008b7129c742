using System;
#if __ANDROID__
using Android.Graphics;
#endif
using BelroVik.ColorHelpers;

namespace BelroVik.ColorHelpers
{
    public struct Color
    {
        public double R;

        public double G;

        public double B;

        public static Color FromHex(int hex)
        {
            Func<int, int> extractBits =
              (offset) => ((hex >> offset) & 0xFF);

            return new Color
            {
                R = (extractBits(16) / 255.0),
                G = (extractBits(8) / 255.0),
                B = (extractBits(0) / 255.0),
            };
        }

        public static implicit operator Color(int hex)
        {
            return FromHex(hex);
        }

        public Xamarin.Forms.Color ToFormsColor()
        {
            return Xamarin.Forms.Color.FromRgb((int)(255 * this.R), (int)(255 * this.G), (int)(255 * this.B));
        }

#if __ANDROID__
        public Android.Graphics.Color ToAndroidColor()
        {
            return Android.Graphics.Color.Rgb((int)(255 * this.R), (int)(255 * this.G), (int)(255 * this.B));
        }

        public static implicit operator Android.Graphics.Color(Color color)
        {
            return color.ToAndroidColor();
        }
#endif

        public OxyPlot.OxyColor ToOxyColor()
        {
            return OxyPlot.OxyColor.FromRgb((byte)(255 * R), (byte)(255 * G), (byte)(255 * B));
        }


        public static readonly Color AppFrameworkMainColor = 0x4E9081;

        public static readonly Color AppFrameworkDarkColor = 0x367969;

        public static readonly Color AppFrameworkLightColor = 0xa7d1c8;

        public static readonly Color AppFrameworkLightHighlightColor = 0xe48d8d;

        public static readonly Color AppFrameworkHighlightColor = 0xa02c2c;

        public static readonly Color AppFrameworkStandoutColor = 0xd40000;

        public static readonly Color AppFrameworkLeaderColor = 0xA02C2C;

        public static readonly Color AppFrameworkExtraDarkColor = 0x123e32;

        public static readonly Color AppFrameworkGreenColor = 0x6bbb1a;

        public static readonly Color AppFrameworkLightGreenColor = 0xa7d1c8;

        public static readonly Color AppFrameworkLogoBackColor = 0xFFFFFF;

        public static readonly Color AppFrameworkMainColorTransparent = 0x4E9081;

        public static readonly Color AppFrameworkHighlightColorTransparent = 0xA02C2C;

        public static readonly Color AppFrameworkLowIntensityColor = 0x4E9081;

        public static readonly Color AppFrameworkMedIntensityColor = 0xe29b1f;

        public static readonly Color AppFrameworkHighIntensityColor = 0xA02C2C;
    }
}
