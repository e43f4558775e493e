using System;
using Dravevio.NextGenAP.Core.Models;

namespace Dravevio.NextGenAP.Controls.Models.Converters;

/// <summary>
/// Helper class for converting workmode and its status.
/// </summary>
public static class WorkModeConverterHelper
{
	/// <summary>
	/// Converts boolean for EditTab.
	/// </summary>
	/// <param name="value">Boolean value of the work mode.</param>
	/// <returns>Boolean value for EditTab status.</returns>
	public static bool EditTabCanBeUsed(object value)
	{
		// Unboxing fails for null or a value not of type ApWorkMode, and the catch then disables
		// the tab.
		try
		{
			if ((ApWorkMode)value == ApWorkMode.SingleStep || (ApWorkMode)value == ApWorkMode.MultiCycle)
				return true;
			return (ApWorkMode)value == ApWorkMode.Minicycle;
		}
		catch
		{
			return false;
		}
	}

	/// <summary>
	///  Converts boolean for RunTab.
	/// </summary>
	/// <param name="value">Boolean value of the work mode.</param>
	/// <returns>Boolean value for RunTab status.</returns>
	public static bool RunTabCanBeUsed(object value)
	{
		try
		{
			if ((ApWorkMode)value == ApWorkMode.SingleStep || (ApWorkMode)value == ApWorkMode.MultiCycle)
				return (ApWorkMode)value == ApWorkMode.Teach;
			// Every mode other than SingleStep and MultiCycle enables the run tab.
			return true;
		}
		catch
		{
			return false;
		}
	}
}
