using Dravevio.NextGenAP.Controls.SequenceElements;

namespace Dravevio.NextGenAP.Controls.Messages.AppMessages
{
    // A message that is published when the user wants a sequence state deleted; the application asks, then answers
    // with a DeleteSequenceStateResultMessage.
    public class DeleteSequenceStateRequestMessage
    {
        public DeleteSequenceStateRequestMessage(int channel, int driveNode, SequenceStateElement state)
        {
            Channel = channel;
            DriveNode = driveNode;
            State = state;
        }

        public int Channel { get; private set; }
        public int DriveNode { get; private set; }
        public SequenceStateElement State { get; private set; }
    }
}
