using Dravevio.NextGenAP.Core.BaseClasses;

namespace Dravevio.NextGenAP.Controls.Models.DropInfos
{
    /// <summary>
    /// The data of a drag and drop operation: the dragged element. A drop target reads it from the data object under
    /// the key <c>typeof(BaseElementDropInfo)</c> and tells the kinds of elements apart by the type of the info.
    /// </summary>
    public abstract class BaseElementDropInfo
    {
        protected BaseElementDropInfo(BaseElement element)
        {
            Element = element;
        }

        /// <summary>
        /// Gets the dragged element.
        /// </summary>
        public BaseElement Element { get; }
    }
}
