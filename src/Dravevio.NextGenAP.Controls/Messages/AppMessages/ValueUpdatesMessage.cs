using Dravevio.NextGenAP.Core.Messages;

namespace Dravevio.NextGenAP.Controls.Messages.AppMessages
{
    // A message that is published when the values of a diagram shall be read from the drive.
    public class ValueUpdatesMessage : BaseDriveConnectionMessage
    {
        public ValueUpdatesMessage(int channel, int driveNode, bool initialize) : base(channel, driveNode)
        {
            Initialize = initialize;
        }

        // Gets whether the reading starts anew
        public bool Initialize { get; private set; }
    }
}
