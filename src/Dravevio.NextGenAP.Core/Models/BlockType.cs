namespace Dravevio.NextGenAP.Core.Models
{
    /// <summary>
    /// Kind of a function block.
    /// </summary>
    public enum BlockType
    {
        Numeric,
        SingleLoop,
        ClosedLoop
    }
}
