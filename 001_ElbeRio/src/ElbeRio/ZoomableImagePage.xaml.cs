/*
 * Shows one image, given as a URL or path string, under the given title; the string converts
 * implicitly to an ImageSource.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElbeRio
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ZoomableImagePage : ContentPage
    {
        public ZoomableImagePage(string imageUrl, string title)
        {
            InitializeComponent();

            Title = title;
            image.Source = imageUrl;
        }
    }
}
