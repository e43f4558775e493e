/*
 * Checks and parses I/O parameter address strings such as "P.3.1" or "P.3.1.12". The two nested
 * ValidationRule classes let WPF bindings check user input, and both call one private Validate
 * with a flag that chooses the two-number or three-number rules. The two Parse methods pull the
 * numbers out of an address string and return zeros when too few numbers are found.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Controls;
namespace Dravevio.NextGenAP.Controls.IOElements
{
    public static class ParameterValidationHelper
    {
        /// <summary>
        /// Bit-address rule: passing true makes Validate require three numbers and a bit number
        /// from 0 to 15.
        /// </summary>
        public class ParameterBitAddressValidationRule : ValidationRule
        {
            public override ValidationResult Validate(object value, CultureInfo cultureInfo)
            {
                return ParameterValidationHelper.Validate(value, true);
            }
        }
        /// <summary>
        /// Plain address rule: passing false makes Validate require exactly two non-negative
        /// numbers.
        /// </summary>
        public class ParameterAddressValidationRule : ValidationRule
        {
            public override ValidationResult Validate(object value, CultureInfo cultureInfo)
            {
                return ParameterValidationHelper.Validate(value, false);
            }
        }
        /// <summary>
        /// Checks run in a fixed order and the first failure returns its resource message: empty
        /// input, length, disabled suffix, "P." prefix, numeric parts, then count and ranges.
        /// Example: "P.3.1.12" as a bit address gives parts 3, 1, 12 and passes, while "P.3.1.16"
        /// fails the bit range.
        /// </summary>
        private static ValidationResult Validate(object value, bool isBitAddress)
        {
            string address = value == null ? string.Empty : value.ToString();
            if (string.IsNullOrWhiteSpace(address))
            {
                return new ValidationResult(false, Controls.Properties.Resources.STR_INVALID_IO_ADDRESS);
            }
            // Only spaces are trimmed, so tabs or newlines stay and later fail the prefix or
            // numeric checks.
            address = address.Trim(' ');
            if (address.Length < 2)
            {
                return new ValidationResult(false, Controls.Properties.Resources.STR_INVALID_IO_ADDRESS);
            }
            // This runs before the prefix check, so any string ending in the disabled marker
            // reports the disabled message even if it is otherwise malformed.
            if (address.EndsWith(Controls.Properties.Resources.DISABLED_ADDRESS))
            {
                return new ValidationResult(false, Controls.Properties.Resources.STR_DISABLED_ADDRESS);
            }
            // A two-character input skips the prefix check; Remove(0, 2) then leaves an empty
            // string, which yields no numbers and fails the count check.
            if (address.Length > 2)
            {
                if (!address[0].Equals('P'))
                {
                    return new ValidationResult(false, Controls.Properties.Resources.STR_INVALID_IO_ADDRESS);
                }
                if (!address[1].Equals('.'))
                {
                    return new ValidationResult(false, Controls.Properties.Resources.STR_INVALID_IO_ADDRESS);
                }
            }
            List<int> numbers = new List<int>();
            string[] parts = address.Remove(0, 2).Split('.');
            for (int i = 0; i < parts.Length; i++)
            {
                string part = parts[i];
                // Empty parts are skipped, so "P.3..1" or a trailing dot still counts as two
                // numbers.
                if (string.IsNullOrWhiteSpace(part))
                {
                    continue;
                }
                // A leading sign parses, so "-1" gets past this step and is rejected by the range
                // checks below.
                if (!int.TryParse(part, out var result))
                {
                    return new ValidationResult(false, Controls.Properties.Resources.STR_NON_NUMERIC_ADDRESS);
                }
                numbers.Add(result);
            }
            if (isBitAddress)
            {
                if (numbers.Count != 3)
                {
                    return new ValidationResult(false, Controls.Properties.Resources.STR_INVALID_BIT_ADDRESS);
                }
                if (numbers[0] < 0)
                {
                    return new ValidationResult(false, Controls.Properties.Resources.STR_INVALID_BOARD_NUMBER);
                }
                if (numbers[1] < 0)
                {
                    return new ValidationResult(false, Controls.Properties.Resources.STR_INVALID_BOARD_NUMBER);
                }
                if (numbers[2] < 0)
                {
                    return new ValidationResult(false, Controls.Properties.Resources.STR_INVALID_BIT_NUMBER);
                }
                if (numbers[2] > 15)
                {
                    return new ValidationResult(false, Controls.Properties.Resources.STR_INVALID_BIT_NUMBER);
                }
            }
            else
            {
                if (numbers.Count != 2)
                {
                    return new ValidationResult(false, Controls.Properties.Resources.STR_INVALID_ADDRESS);
                }
                if (numbers[0] < 0)
                {
                    return new ValidationResult(false, Controls.Properties.Resources.STR_INVALID_CHANNEL_NUMBER);
                }
                if (numbers[1] < 0)
                {
                    return new ValidationResult(false, Controls.Properties.Resources.STR_INVALID_CHANNEL_NUMBER);
                }
            }
            return new ValidationResult(true, null);
        }

        /// <summary>
        /// Skips the first two characters when the second one is a dot, and otherwise only the
        /// first. It splits the rest on '.' or '/', and non-numeric parts are dropped. Example:
        /// "P.4/7" gives group 4 and index 7. Any numbers after the second are ignored.
        /// </summary>
        public static void ParseGroupAndIndex(string formattedAddress, out int group, out int index)
        {
            string address = formattedAddress.Trim(' ');
            try
            {
                List<int> numbers = new List<int>();
                if (address.Length >= 2)
                {
                    string[] parts = address.Remove(0, address[1] == '.' ? 2 : 1).Split('.', '/');
                    foreach (string part in parts)
                    {
                        if (int.TryParse(part, out var result))
                        {
                            numbers.Add(result);
                        }
                    }
                }
                // With fewer than two numbers, the indexing throws here or on the next line, and
                // the catch sets both outputs to zero.
                group = numbers[0];
                index = numbers[1];
            }
            catch (Exception)
            {
                group = 0;
                index = 0;
            }
        }

        /// <summary>
        /// Works like ParseGroupAndIndex but reads a third number as the bit. Example: "P.2.5.9"
        /// gives 2, 5 and 9.
        /// </summary>
        public static void ParseGroupIndexAndBit(string formattedAddress, out int group, out int index, out int bit)
        {
            string address = formattedAddress.Trim(' ');
            try
            {
                List<int> numbers = new List<int>();
                if (address.Length >= 2)
                {
                    string[] parts = address.Remove(0, address[1] == '.' ? 2 : 1).Split('.', '/');
                    foreach (string part in parts)
                    {
                        if (int.TryParse(part, out var result))
                        {
                            numbers.Add(result);
                        }
                    }
                }
                group = numbers[0];
                index = numbers[1];
                bit = numbers[2];
            }
            catch (Exception)
            {
                // If any of the three numbers is missing, all outputs are reset to zero, including
                // ones that had already been assigned.
                group = 0;
                index = 0;
                bit = 0;
            }
        }
    }
}
