using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Dravevio.NextGenAP.Controls.Models.Converters;

/// <summary>
/// Value converter to show '...' when given string is too long.
/// </summary>
internal class LabelStringToThreeDotsNotationStringConverter : IValueConverter
{
	/// <summary>
	/// Converts given value to string.
	/// </summary>
	/// <param name="value">The given value. Value is a string.</param>
	/// <param name="targetType">The used type.</param>
	/// <param name="parameter">The parameter. </param>
	/// <param name="culture">The used culture.</param>
	/// <returns>Returns the converted value.</returns>
	public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
	{
		if (value == null)
			return string.Empty;
		var text = value.ToString();
		// Text longer than 15 characters keeps its first 15 plus "...", 18 in total. Exactly 15
		// characters stay unchanged.
		if (text.Length > 15)
			text = string.Format("{0}...", new string(text.Take(15).ToArray()));
		return text;

	}

	/// <summary>
	/// Used for back converting.
	/// </summary>
	/// <param name="value">The used value.</param>
	/// <param name="targetType">The used type.</param>
	/// <param name="parameter">The parameter.</param>
	/// <param name="culture">The used culture.</param>
	/// <returns>Returns the given value.</returns>
	public object ConvertBack(
	  object value,
	  Type targetType,
	  object parameter,
	  System.Globalization.CultureInfo culture)
	{
		return value;
	}
}
