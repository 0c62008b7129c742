/*
 * Markup extension that maps its Title key to a localized string from the app's resource table.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElbeRio
{
    [ContentProperty("Title")]
    public class TranslateTitleExtension : IMarkupExtension
    {
        public string Title { get; set; }
        
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            try
            {
                if (!string.IsNullOrEmpty(Title))
                {
                    return Properties.Resources.ResourceManager.GetString(Title, Properties.Resources.Culture);
                }
            }
            catch
            {
            }
            // If the key is empty or the lookup throws, the key is returned in place of a
            // translation.
            return Title;
        }
    }
}
