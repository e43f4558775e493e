// Stand-in for the maker's Dravevio.Tools.Common (which can't be had): access to the texts of the user interface.
namespace Dravevio.Tools.Common.Localization
{
    /// <summary>
    /// Access to the texts of the user interface.
    /// </summary>
    public static class ClientLocalization
    {
        /// <summary>
        /// Gets the text of <paramref name="key"/> from the <see cref="LocalizationManager"/>.
        /// </summary>
        public static string Get(string key)
        {
            return LocalizationManager.Instance[key];
        }
    }
}
