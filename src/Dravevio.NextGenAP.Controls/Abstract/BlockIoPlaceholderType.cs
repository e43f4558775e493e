namespace Dravevio.NextGenAP.Controls.Abstract
{
    /// <summary>
    /// Side of a block an io placeholder is on.
    /// </summary>
    public enum BlockIoPlaceholderType
    {
        Input,
        Output
    }
}
