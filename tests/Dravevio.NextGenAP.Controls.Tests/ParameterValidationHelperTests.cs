using Dravevio.NextGenAP.Controls.IOElements;
using Xunit;

namespace Dravevio.NextGenAP.Controls.Tests
{
    public class ParameterValidationHelperTests
    {
        [Fact]
        public void ParsesGroupIndexAndBitOfAnAddress()
        {
            ParameterValidationHelper.ParseGroupAndIndex(" P.12.3 ", out var group, out var index);
            ParameterValidationHelper.ParseGroupIndexAndBit("P.12.3.7", out var bitGroup, out var bitIndex, out var bit);

            Assert.Equal((12, 3), (group, index));
            Assert.Equal((12, 3, 7), (bitGroup, bitIndex, bit));
        }

        [Theory]
        [InlineData("P.12")]
        [InlineData("M12/3")]
        [InlineData("")]
        public void MalformedAddressGivesZeros(string address)
        {
            ParameterValidationHelper.ParseGroupIndexAndBit(address, out var group, out var index, out var bit);

            Assert.Equal((0, 0, 0), (group, index, bit));
        }
    }
}
