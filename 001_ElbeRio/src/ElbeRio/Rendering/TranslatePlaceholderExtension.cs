/*
 * Markup extension that looks up its Placeholder key in the app's resource table and yields the
 * localized string for the resources' culture.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElbeRio
{
    [ContentProperty("Placeholder")]
    public class TranslatePlaceholderExtension : IMarkupExtension
    {
        public string Placeholder { get; set; }
        
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            try
            {
                if (!string.IsNullOrEmpty(Placeholder))
                {
                    return Properties.Resources.ResourceManager.GetString(Placeholder, Properties.Resources.Culture);
                }
            }
            catch
            {
            }
            // An empty key or an exception during lookup falls back to returning the key text.
            return Placeholder;
        }
    }
}
