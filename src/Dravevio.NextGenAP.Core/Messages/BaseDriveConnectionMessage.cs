namespace Dravevio.NextGenAP.Core.Messages
{
    /// <summary>
    /// Base class of the messages about the program of one drive connection, named by channel and drive node.
    /// </summary>
    public class BaseDriveConnectionMessage
    {
        public BaseDriveConnectionMessage(int channel, int driveNode)
        {
            Channel = channel;
            DriveNode = driveNode;
        }

        /// <summary>
        /// Gets the channel of the drive.
        /// </summary>
        public int Channel { get; }

        /// <summary>
        /// Gets the drive node.
        /// </summary>
        public int DriveNode { get; }
    }
}
