// Stand-in for the maker's Core.Lib (which can't be had): the extension methods for WPF visuals.
using System.Windows;
using System.Windows.Media;

namespace Core.Lib.Extensions
{
    /// <summary>
    /// Extension methods for WPF visuals.
    /// </summary>
    public static class ExtensionMethods
    {
        /// <summary>
        /// Gets the pixels per device independent pixel of the monitor <paramref name="visual"/> is shown on.
        /// </summary>
        /// <param name="visual">The visual</param>
        /// <returns>The pixels per dip, the value <see cref="FormattedText"/> needs</returns>
        public static double GetPixelsPerDip(this Visual visual)
        {
            return VisualTreeHelper.GetDpi(visual).PixelsPerDip;
        }

        /// <summary>
        /// Gets the pixels per device independent pixel of the application's main window, or 1 (96 dpi) when there is none.
        /// </summary>
        /// <returns>The pixels per dip, the value <see cref="FormattedText"/> needs</returns>
        public static double GetPixelsPerDip()
        {
            var mainWindow = Application.Current?.MainWindow;
            return mainWindow != null ? mainWindow.GetPixelsPerDip() : 1.0;
        }
    }
}
