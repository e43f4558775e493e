/*
 * Shortens a value's string form until its rendered width, measured with FormattedText at the
 * typeface, font size and pixels-per-dip, leaves room for the width of string-table entry 1610
 * within maxWidth. Text that already fits comes back as is. Once any characters are removed, the
 * result is the shortened text followed by "...". Null gives an empty string, and ConvertBack
 * returns its input unchanged.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Core.Lib.Extensions;
using Dravevio.NextGenAP.Controls.Resources;
using System.Linq;

namespace Dravevio.NextGenAP.Controls.Models.Converters
{
    using System.Globalization;

    /// <summary>
    /// Value converterto show truncate string with ellipsis.
    /// </summary>
    internal class TextTrimmingConverter : IValueConverter
    {
        private double maxWidth;

        private Typeface typeface;

        private double fontSize;

        public TextTrimmingConverter(double maxWidth, Typeface typeface, double fontSize)
        {
            this.maxWidth = maxWidth;
            this.typeface = typeface;
            this.fontSize = fontSize;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return string.Empty;

            var text = value.ToString();
            var measuredText = CreateFormattedText(text);
            var measuredEllipsis = CreateFormattedText(GetText(1610));
            var remaining = text;

            // Each pass drops one trailing character and measures the shorter text again, without
            // the suffix. The loop ends once that width fits within maxWidth minus the ellipsis
            // width.
            while (measuredText.Width > maxWidth - measuredEllipsis.Width)
            {
                // An empty string measures zero width, so this stops the loop when nothing is left
                // to remove, for example when the ellipsis alone is wider than maxWidth.
                if (!(measuredText.Width > 0))
                    break;

                var shortened = new string(remaining.Take(remaining.Length - 1).ToArray());
                text = string.Format("{0}...", shortened);
                measuredText = CreateFormattedText(shortened);
                remaining = shortened;
            }

            return text;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        private FormattedText CreateFormattedText(string text)
        {
            // The brush only colours the text and has no effect on the measured width.
            return new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, fontSize, Brushes.Black,
                ExtensionMethods.GetPixelsPerDip());
        }

        private static string GetText(int id)
        {
            return StringTable.GetString(id);
        }
    }
}
