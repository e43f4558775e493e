/*
 * Holds the fixed English texts of parameter address validation: the marker ending of a disabled
 * address, and one message for each kind of malformed, non-numeric or out-of-range address.
 */
namespace Dravevio.NextGenAP.Controls.Properties
{
    /// <summary>
    /// Texts of the parameter address validation.
    /// </summary>
    public static class Resources
    {
        /// <summary>
        /// The ending of an address whose io is disabled.
        /// </summary>
        public static string DISABLED_ADDRESS => "---";

        public static string STR_DISABLED_ADDRESS => "The io of this address is disabled.";

        /// <summary>
        /// A plain address has three dot-separated parts and a bit address four, as in P.2.7 and
        /// P.2.7.3.
        /// </summary>
        public static string STR_INVALID_ADDRESS => "Enter the address as P.group.index.";

        public static string STR_INVALID_BIT_ADDRESS => "Enter the bit address as P.group.index.bit.";

        /// <summary>
        /// 0 to 15 allows sixteen bit positions.
        /// </summary>
        public static string STR_INVALID_BIT_NUMBER => "The bit number must be between 0 and 15.";

        public static string STR_INVALID_BOARD_NUMBER => "The numbers of a bit address may not be negative.";

        public static string STR_INVALID_CHANNEL_NUMBER => "The group and the index may not be negative.";

        public static string STR_INVALID_IO_ADDRESS => "Enter an io address that starts with \"P.\".";

        public static string STR_NON_NUMERIC_ADDRESS => "The parts of the address must be numbers.";
    }
}
