using Dravevio.NextGenAP.Controls.Abstract.Primitives;

namespace Dravevio.NextGenAP.Controls.Models.DropInfos
{
    /// <summary>
    /// The data of a drag and drop operation that moves the extension handle of a block.
    /// </summary>
    public class ExtensionHandleDropInfo : BaseElementDropInfo
    {
        public ExtensionHandleDropInfo(ExtensionHandle element)
            : base(element)
        {
        }
    }
}
