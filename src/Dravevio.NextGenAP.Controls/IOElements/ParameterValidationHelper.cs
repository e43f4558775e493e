using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Controls;
namespace Dravevio.NextGenAP.Controls.IOElements
{
    public static class ParameterValidationHelper
    {
        public class ParameterBitAddressValidationRule : ValidationRule
        {
            public override ValidationResult Validate(object value, CultureInfo cultureInfo)
            {
                return ParameterValidationHelper.Validate(value, true);
            }
        }
        public class ParameterAddressValidationRule : ValidationRule
        {
            public override ValidationResult Validate(object value, CultureInfo cultureInfo)
            {
                return ParameterValidationHelper.Validate(value, false);
            }
        }
        private static ValidationResult Validate(object value, bool isBitAddress)
        {
            string text = ((value == null) ? string.Empty : value.ToString());
            List<int> list = null;
            if (string.IsNullOrWhiteSpace(text))
            {
                return new ValidationResult(false, Controls.Properties.Resources.STR_INVALID_IO_ADDRESS);
            }
            text = text.Trim(' ');
            if (text.Length < 2)
            {
                return new ValidationResult(false, Controls.Properties.Resources.STR_INVALID_IO_ADDRESS);
            }
            if (text.EndsWith(Controls.Properties.Resources.DISABLED_ADDRESS))
            {
                return new ValidationResult(false, Controls.Properties.Resources.STR_DISABLED_ADDRESS);
            }
            if (text.Length > 2)
            {
                if (!text[0].Equals('P'))
                {
                    return new ValidationResult(false, Controls.Properties.Resources.STR_INVALID_IO_ADDRESS);
                }
                if (!text[1].Equals('.'))
                {
                    return new ValidationResult(false, Controls.Properties.Resources.STR_INVALID_IO_ADDRESS);
                }
            }
            list = new List<int>();
            string[] array = text.Remove(0, 2).Split('.');
            for (int i = 0; i < array.Length; i++)
            {
                string text2 = array[i];
                if (string.IsNullOrWhiteSpace(text2))
                {
                    continue;
                }
                if (!int.TryParse(text2, out var result))
                {
                    return new ValidationResult(false, Controls.Properties.Resources.STR_NON_NUMERIC_ADDRESS);
                }
                list.Add(result);
            }
            if (isBitAddress)
            {
                if (list.Count != 3)
                {
                    return new ValidationResult(false, Controls.Properties.Resources.STR_INVALID_BIT_ADDRESS);
                }
                if (list[0] < 0)
                {
                    return new ValidationResult(false, Controls.Properties.Resources.STR_INVALID_BOARD_NUMBER);
                }
                if (list[1] < 0)
                {
                    return new ValidationResult(false, Controls.Properties.Resources.STR_INVALID_BOARD_NUMBER);
                }
                if (list[2] < 0)
                {
                    return new ValidationResult(false, Controls.Properties.Resources.STR_INVALID_BIT_NUMBER);
                }
                if (list[2] > 15)
                {
                    return new ValidationResult(false, Controls.Properties.Resources.STR_INVALID_BIT_NUMBER);
                }
            }
            else
            {
                if (list.Count != 2)
                {
                    return new ValidationResult(false, Controls.Properties.Resources.STR_INVALID_ADDRESS);
                }
                if (list[0] < 0)
                {
                    return new ValidationResult(false, Controls.Properties.Resources.STR_INVALID_CHANNEL_NUMBER);
                }
                if (list[1] < 0)
                {
                    return new ValidationResult(false, Controls.Properties.Resources.STR_INVALID_CHANNEL_NUMBER);
                }
            }
            return new ValidationResult(true, null);
        }

        public static void ParseGroupAndIndex(string formattedAddress, out int group, out int index)
        {
            string text = formattedAddress.Trim(' ');
            try
            {
                List<int> list = new List<int>();
                if (text.Length >= 2)
                {
                    string[] array = text.Remove(0, text[1] == '.' ? 2 : 1).Split('.', '/');
                    string[] array2 = array;
                    foreach (string text2 in array2)
                    {
                        if (int.TryParse(text2, out var result))
                        {
                            list.Add(result);
                        }
                    }
                }
                group = list[0];
                index = list[1];
            }
            catch (Exception)
            {
                group = 0;
                index = 0;
            }
        }

        public static void ParseGroupIndexAndBit(string formattedAddress, out int group, out int index, out int bit)
        {
            string text = formattedAddress.Trim(' ');
            try
            {
                List<int> list = new List<int>();
                if (text.Length >= 2)
                {
                    string[] array = text.Remove(0, text[1] == '.' ? 2 : 1).Split('.', '/');
                    string[] array2 = array;
                    foreach (string text2 in array2)
                    {
                        if (int.TryParse(text2, out var result))
                        {
                            list.Add(result);
                        }
                    }
                }
                group = list[0];
                index = list[1];
                bit = list[2];
            }
            catch (Exception)
            {
                group = 0;
                index = 0;
                bit = 0;
            }
        }
    }
}
