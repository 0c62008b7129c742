/*
 * Part of the tabbed sensor details page, declaring a private enum that names four chart modes.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Microcharts;
using SkiaSharp;
using SkiaSharp.Views.Forms;

using Microsoft.WindowsAzure.MobileServices;

namespace ElbeRio
{
	public partial class SensorDetailsPage : TabbedPage
	{
	    private enum ChartMode
	    {
	        Scores,
	        Stress,
	        GForceTurns,
	        GForceJumps
	    }
    }
}
