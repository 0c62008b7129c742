/*
 * Renders Progress through one centered label. The bindable property's change callback rewrites
 * the text, and the constructor writes it once for the default value of 0.
 */
using Xamarin.Forms;

namespace ElbeRio
{
    // Shows how far along a goal is (Progress 0..1) as a percentage.
    public class ProgressView : ContentView
    {
        public static readonly BindableProperty ProgressProperty = BindableProperty.Create(
        propertyName: "Progress",
        returnType: typeof(double),
        declaringType: typeof(ProgressView),
        defaultValue: 0.0,
        propertyChanged: (bindable, oldValue, newValue) => ((ProgressView)bindable).UpdateProgress());

        readonly Label _label;

        public ProgressView()
        {
            _label = new Label { HorizontalTextAlignment = TextAlignment.Center };
            Content = _label;
            // The callback fires only when the value changes, so without this call the default 0
            // would leave the label empty.
            UpdateProgress();
        }

        public double Progress { get { return (double)GetValue(ProgressProperty); } set { SetValue(ProgressProperty, value); } }

        void UpdateProgress()
        {
            // P0 multiplies by 100 and rounds: 0.456 shows as 46 %, and 1.2 as 120 %. The culture
            // decides the spacing and the sign.
            _label.Text = string.Format("{0:P0}", Progress);
        }
    }
}
