namespace Dravevio.NextGenAP.Core.Models
{
    /// <summary>
    /// State of a block element.
    /// </summary>
    public enum BlockElementState
    {
        None
    }
}
