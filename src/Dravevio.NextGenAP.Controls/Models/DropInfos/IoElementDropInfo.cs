using Dravevio.NextGenAP.Controls.Abstract;

namespace Dravevio.NextGenAP.Controls.Models.DropInfos
{
    /// <summary>
    /// The data of a drag and drop operation that moves an io element or a diagram output.
    /// </summary>
    public class IoElementDropInfo : BaseElementDropInfo
    {
        public IoElementDropInfo(BaseIoElement element)
            : base(element)
        {
        }
    }
}
