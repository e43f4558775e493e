using Dravevio.NextGenAP.Core.Messages;

namespace Dravevio.NextGenAP.Controls.Messages.AppMessages
{
    // A message that is published when the connections of a loaded diagram have been routed.
    public class DiagramLoadFinishedMessage : BaseDriveConnectionMessage
    {
        public DiagramLoadFinishedMessage(int channel, int driveNode) : base(channel, driveNode)
        {
        }
    }
}
