namespace Dravevio.NextGenAP.Controls.Event.ElementDroppedOnDiagramMessageHandlers
{
    /// <summary>
    /// A message that is published when the configuration of the drive has changed, so that the block ios show
    /// its parameters anew.
    /// </summary>
    public class DeviceConfigurationChangedMessage
    {
    }
}
