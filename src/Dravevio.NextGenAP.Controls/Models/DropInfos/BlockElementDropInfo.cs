using Dravevio.NextGenAP.Controls.BlockElements;

namespace Dravevio.NextGenAP.Controls.Models.DropInfos
{
    /// <summary>
    /// The data of a drag and drop operation that moves a block.
    /// </summary>
    public class BlockElementDropInfo : BaseElementDropInfo
    {
        public BlockElementDropInfo(BlockElement element)
            : base(element)
        {
        }
    }
}
