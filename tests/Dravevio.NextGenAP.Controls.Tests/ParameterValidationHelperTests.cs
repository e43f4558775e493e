/*
 * Checks that the parameter address parsers read group, index and bit from both dotted and slashed
 * addresses, ignoring surrounding spaces, and fall back to zeros when an address is malformed.
 */
using Dravevio.NextGenAP.Controls.IOElements;
using Xunit;

namespace Dravevio.NextGenAP.Controls.Tests
{
    public class ParameterValidationHelperTests
    {
        [Theory]
        [InlineData(" P.12.3 ", "P.12.3.7")]
        [InlineData("M12/3", "M12/3/7")]
        public void ParsesGroupIndexAndBitOfAnAddress(string address, string bitAddress)
        {
            ParameterValidationHelper.ParseGroupAndIndex(address, out var group, out var index);
            ParameterValidationHelper.ParseGroupIndexAndBit(bitAddress, out var bitGroup, out var bitIndex, out var bit);

            Assert.Equal((12, 3), (group, index));
            Assert.Equal((12, 3, 7), (bitGroup, bitIndex, bit));
        }

        /// <summary>
        /// "P.12" has a group but no index or bit, yet the test expects every part to be zero, not
        /// a group of 12.
        /// </summary>
        [Theory]
        [InlineData("P.12")]
        [InlineData("")]
        public void MalformedAddressGivesZeros(string address)
        {
            ParameterValidationHelper.ParseGroupIndexAndBit(address, out var group, out var index, out var bit);

            Assert.Equal((0, 0, 0), (group, index, bit));
        }
    }
}
