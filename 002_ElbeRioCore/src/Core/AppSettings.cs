using Plugin.Settings;
using Plugin.Settings.Abstractions;

namespace BelroVik
{
	public static class ApplicationSettings
	{
		/// <summary>
		/// Reads CrossSettings.Current on every access, so no instance is held here.
		/// </summary>
		public static ISettings AppSettings
		{
			get
			{
                // this plugin does not need initializing with Init(), it's a static class
				return CrossSettings.Current;
			}
		}
	}
}
