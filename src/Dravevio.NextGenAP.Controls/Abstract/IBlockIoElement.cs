namespace Dravevio.NextGenAP.Controls.Abstract
{
    /// <summary>
    /// An io element that sits in a block's placeholder and draws itself and that placeholder.
    /// </summary>
    public interface IBlockIoElement : IBlockInputPlaceholderDrawing
    {
    }
}
