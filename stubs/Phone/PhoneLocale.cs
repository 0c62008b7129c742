// Stands in for the phone's language setting (the app's ElbeRio.ILocale, Locale_Android on the phone):
// the machine's culture, or "en-US" where the machine has none.
using System.Globalization;
using ElbeRio;

namespace Phone
{
	public class PhoneLocale : ILocale
	{
		public string GetCurrent()
		{
			var name = CultureInfo.CurrentCulture.Name;
			return string.IsNullOrEmpty(name) ? "en-US" : name;
		}
	}
}
