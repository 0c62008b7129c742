/*
 * Markup extension that resolves its Label key to a localized string from the app's resource
 * table.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ElbeRio
{
    [ContentProperty("Label")]
    public class TranslateLabelExtension : IMarkupExtension
    {
        public string Label { get; set; }
        
        public object ProvideValue(IServiceProvider serviceProvider)
        {
            try
            {
                if (!string.IsNullOrEmpty(Label))
                {
                    return Properties.Resources.ResourceManager.GetString(Label, Properties.Resources.Culture);
                }
            }
            catch
            {
            }
            // When the key is empty or the lookup throws, the key itself is returned instead.
            return Label;
        }
    }
}
