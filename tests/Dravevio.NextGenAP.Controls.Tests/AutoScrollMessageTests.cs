using Dravevio.NextGenAP.Core.Messages.UserInterface;
using Xunit;

namespace Dravevio.NextGenAP.Controls.Tests
{
    public class AutoScrollMessageTests
    {
        [Fact]
        public void SequenceHostReadsTheDirectionsTheDropBehaviorsPublish()
        {
            Assert.Equal(AutoScrollMessage.ScrollingDirection.Right, AutoScrollMessage.ScrollingDirection.Horizontal);
            Assert.Equal(AutoScrollMessage.ScrollingDirection.Down, AutoScrollMessage.ScrollingDirection.Vertical);
        }
    }
}
