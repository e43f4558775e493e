/*
 * Formats a boxed double with a format string assembled from string-table entries and measures the
 * result without two other table strings. If that count is over four, or five for numbers below
 * 10, it keeps that many leading characters and appends "...". ConvertBack returns its input
 * unchanged.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Data;
using Dravevio.NextGenAP.Controls.Resources;

namespace Dravevio.NextGenAP.Controls.Models.Converters
{
    /// <summary>
    /// Value converter to show a number shortened with '...' when it has too many digits.
    /// </summary>
    internal class DoubleToShortStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var format = new StringBuilder(GetText(1574));
            for (var index = 0; index < 50; index++)
            {
                // One GetText(1586) lands just before the seed text, with 49 GetText(1580) copies
                // in front of it and 50 appended after.
                format.Insert(0, index == 0 ? GetText(1586) : GetText(1580));
                format.Append(GetText(1580));
            }

            var number = (double)value;
            var text = number.ToString(format.ToString());
            var maxLength = 4;
            if (number < 10)
                maxLength++;

            if (text.Replace(GetText(1592), string.Empty).Replace(GetText(1574), string.Empty).Length <= maxLength)
                return text;

            // Take counts every character of the formatted text, including the ones left out of
            // the length check.
            return string.Format("{0}...", new string(text.Take(maxLength).ToArray()));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        private static string GetText(int id)
        {
            return StringTable.GetString(id);
        }
    }
}
