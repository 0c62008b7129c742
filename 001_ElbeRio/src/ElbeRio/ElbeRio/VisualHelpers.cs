/*
 * Color helpers for drawing. A palette of eight app colors, converted to SkiaSharp colors, is
 * handed out in turn through a counter that the caller keeps. A linear blend between two
 * Xamarin.Forms colors gives evenly spaced steps.
 */
using System.Collections.Generic;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace ElbeRio
{
    public static class VisualHelpers
    {
        /// <summary>
        /// Built once, on the class's first use, from the AppConstants colors; the order here is
        /// the order NextColor hands them out.
        /// </summary>
        static readonly SKColor[] _chartColors =
        {
            AppConstants.AppFrameworkMainColor.ToSKColor(),
            AppConstants.AppFrameworkHighlightColor.ToSKColor(),
            AppConstants.AppFrameworkGreenColor.ToSKColor(),
            AppConstants.AppFrameworkMedIntensityColor.ToSKColor(),
            AppConstants.AppFrameworkDarkColor.ToSKColor(),
            AppConstants.AppFrameworkLightHighlightColor.ToSKColor(),
            AppConstants.AppFrameworkStandoutColor.ToSKColor(),
            AppConstants.AppFrameworkExtraDarkColor.ToSKColor()
        };

        // The next of the app's chart colors, starting over after the last one.
        public static SKColor NextColor(ref int counter)
        {
            // The caller's counter selects and advances the color: with eight colors, a counter of
            // 9 gives the second color and becomes 10.
            var color = _chartColors[counter % _chartColors.Length];
            counter++;
            return color;
        }

        // The colors from 'from' to 'to' in even steps, both ends included.
        public static IEnumerable<Color> GetGradients(Color from, Color to, int steps)
        {
            var colors = new List<Color>();
            for (var i = 0; i < steps; i++)
            {
                // t runs from 0 to 1: with 3 steps it is 0, 0.5 and 1. A single step gives only
                // 'from', and zero or fewer steps give an empty list.
                var t = steps > 1 ? (double)i / (steps - 1) : 0;
                // Every channel, alpha included, is blended separately with the same t.
                colors.Add(new Color(from.R + (to.R - from.R) * t, from.G + (to.G - from.G) * t, from.B + (to.B - from.B) * t, from.A + (to.A - from.A) * t));
            }
            return colors;
        }
    }
}
