/*
 * Markup extension that swaps its Text key for the matching string in the app's resource table,
 * using the resources' culture.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElbeRio
{
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }
        
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            try
            {
                if (!string.IsNullOrEmpty(Text))
                {
                    return Properties.Resources.ResourceManager.GetString(Text, Properties.Resources.Culture);
                }
            }
            catch
            {
            }
            // An empty key or an exception returns the key unchanged.
            return Text;
        }
    }
}
