namespace Dravevio.NextGenAP.Controls.Components
{
    /// <summary>
    /// How a block shows its connections.
    /// </summary>
    public enum ConnectionModeType
    {
        Normal,
        PopOut
    }
}
