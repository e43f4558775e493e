namespace Dravevio.NextGenAP.Controls.Messages.AppMessages
{
    // A message that is published when a diagram of a sequence host has been maximized or restored.
    public class IsMaximizedChangedMessage
    {
        public IsMaximizedChangedMessage(string uid, bool rootIsMaximized, bool senderIsMaximized)
        {
            UId = uid;
            RootIsMaximized = rootIsMaximized;
            SenderIsMaximized = senderIsMaximized;
        }

        // Gets the identity of the sequence host
        public string UId { get; private set; }
        public bool RootIsMaximized { get; private set; }
        public bool SenderIsMaximized { get; private set; }
    }
}
