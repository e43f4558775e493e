using System.Windows;
using Dravevio.NextGenAP.Controls.BlockElements;

namespace Dravevio.NextGenAP.Controls.Hosts.CustomAdorners
{
    /// <summary>
    /// Shows, while the extension handle of a block is dragged, the outline the block takes with the inputs the drag
    /// adds or removes.
    /// </summary>
    public partial class ExtensionHandleAdorner
    {
        /// <summary>
        /// The size of the mark drawn at the dragging point.
        /// </summary>
        private readonly Size outputCircle = new Size(12, 12);

        /// <summary>
        /// The point where the drag started, relative to the block.
        /// </summary>
        private Point startDraggingPoint;

        /// <summary>
        /// The current point of the drag, relative to the block.
        /// </summary>
        private Point currentDraggingPoint;

        /// <summary>
        /// The block whose handle is dragged.
        /// </summary>
        private BlockElement elementForCopy;

        /// <summary>
        /// A copy of the block with the inputs the drag gives it.
        /// </summary>
        private BlockElement elementCopy;

        /// <summary>
        /// The height of the copy when it was last drawn.
        /// </summary>
        private double lastCopyHeight;

        /// <summary>
        /// The height of the block with its fewest inputs.
        /// </summary>
        private double minHeightElement;

        /// <summary>
        /// The height of the block with its most inputs.
        /// </summary>
        private double maxHeightElement;

        public ExtensionHandleAdorner(DiagramHost host)
            : base(host)
        {
        }
    }
}
