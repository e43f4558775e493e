/*
 * Cuts a value's string form to a length fixed at construction and appends "...", so the result is
 * up to three characters longer than that length. Null gives an empty string, and ConvertBack
 * returns its input unchanged.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Dravevio.NextGenAP.Controls.Models.Converters
{
    /// <summary>
    /// Value converter to show '...' when given string is longer than the configured length.
    /// </summary>
    internal class StringTruncationConverter : IValueConverter
    {
        private int maxLength;

        public StringTruncationConverter(int maxLength)
        {
            this.maxLength = maxLength;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return string.Empty;

            var text = value.ToString();
            if (text.Length <= maxLength)
                return text;

            // For example, with maxLength 5, "abcdefgh" becomes "abcde...".
            return string.Format("{0}...", new string(text.Take(maxLength).ToArray()));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
