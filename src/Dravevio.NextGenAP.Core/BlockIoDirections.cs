namespace Dravevio.NextGenAP.Core
{
    /// <summary>
    /// Direction of a block's io.
    /// </summary>
    public enum BlockIoDirections
    {
        Input,
        Output
    }
}
