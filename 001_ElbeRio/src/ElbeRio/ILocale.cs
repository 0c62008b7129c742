namespace ElbeRio
{
    // The device's current language tag (e.g. "en-US"), provided through DependencyService.
    public interface ILocale
    {
        /// <summary>
        /// The result is passed to the CultureInfo constructor, so it must be a valid culture name.
        /// </summary>
        string GetCurrent();
    }
}
