using Dravevio.NextGenAP.Controls.Hosts;
using Dravevio.NextGenAP.Core.Messages;

namespace Dravevio.NextGenAP.Controls.Messages.AppMessages
{
    // A message that is published when no route was found for a connection of a diagram.
    public class PathCalculationFailedMessage : BaseDriveConnectionMessage
    {
        public PathCalculationFailedMessage(int channel, int driveNode, DiagramHost host) : base(channel, driveNode)
        {
            Host = host;
        }

        public DiagramHost Host { get; private set; }
    }
}
