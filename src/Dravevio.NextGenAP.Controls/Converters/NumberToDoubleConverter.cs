namespace Dravevio.NextGenAP.Controls.Converters
{
    using System;
    using System.Text;

    /// <summary>
    /// Converter class for number to double conversion
    /// </summary>
    internal class NumberToDoubleConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Converts a nummerical value to Double
        /// </summary>
        /// <param name="value">The nummerical value to be converted</param>
        /// <param name="targetType">Target data type(Double)</param>
        /// <param name="parameter">Converter parameter</param>
        /// <param name="culture">Culture info based on language</param>
        /// <returns>Converted double value</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            StringBuilder sb;
            int index;
            double val;
            // Builds the format "#…#0.#…#" with 49 '#' before the '0' and 50 after the point. At
            // least one integer digit is shown and trailing zeros are dropped: 3.0 gives "3",
            // 0.125 gives "0.125".
            sb = new StringBuilder(".");
            for (index = 0; index < 50; index++)
            {
                string digit;
                if (index == 0)
                {
                    digit = "0";
                }
                else
                {
                    digit = "#";
                }

                sb.Insert(0, digit);
                sb.Insert(sb.Length, "#");
            }

            // value must be a boxed double; any other boxed type or null throws.
            val = (double)value;
            // ToString(format) formats with the current culture, not with the culture argument.
            return val.ToString(sb.ToString());
        }

        /// <summary>
        /// Converts a double value to nummerical type
        /// </summary>
        /// <param name="value">The Double value to be converted</param>
        /// <param name="targetType">Target data type</param>
        /// <param name="parameter">Converter parameter</param>
        /// <param name="culture">Culture info based on language</param>
        /// <returns>Converted nummerical value</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double val = 0;
            if (value == null)
            {
                return value;
            }

            // The other separator is swapped for the culture's own before parsing. With a ","
            // culture, "1.5" becomes "1,5" and parses as 1.5.
            if (culture.NumberFormat.NumberDecimalSeparator == ",")
            {
                if (double.TryParse(value.ToString().Replace(".", ","), System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, culture, out val))
                {
                    return val;
                }
            }
            else if (culture.NumberFormat.NumberDecimalSeparator == ".")
            {
                if (double.TryParse(value.ToString().Replace(",", "."), System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, culture, out val))
                {
                    return val;
                }
            }

            // Text that does not parse, or a culture with another decimal separator, is handed
            // back unchanged.
            return value;
        }
    }
}
