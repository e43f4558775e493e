using Dravevio.NextGenAP.Controls.SequenceElements;

namespace Dravevio.NextGenAP.Controls.Models.DropInfos
{
    /// <summary>
    /// The data of a drag and drop operation that moves a sequence state.
    /// </summary>
    public class SequenceStateElementDropInfo : BaseElementDropInfo
    {
        public SequenceStateElementDropInfo(SequenceStateElement element)
            : base(element)
        {
        }
    }
}
