using System.Windows;
using Dravevio.NextGenAP.Controls.Abstract;

namespace Dravevio.NextGenAP.Controls.Hosts.CustomAdorners
{
    public partial class DiagramOutputPositionsAdorner
    {
        /// <summary>
        /// Backing field of DraggedDiagramOutput; setting it through the property schedules a new
        /// arrange.
        /// </summary>
        private BaseDiagramOutputElement _draggedDiagramOutput;

        /// <summary>
        /// The block output closest to the mouse, where the dragged diagram output would be attached.
        /// </summary>
        private BlockIoPlaceholder closestPlaceholder;

        /// <summary>
        /// Whether a diagram output is dragged over the host, so that the positions are shown.
        /// </summary>
        private bool isDragging;

        /// <summary>
        /// Initializes a new instance of the <see cref="DiagramOutputPositionsAdorner"/> class, which follows the drags of
        /// diagram outputs over <paramref name="host"/>.
        /// </summary>
        public DiagramOutputPositionsAdorner(DiagramHost host)
            : base(host)
        {
            // handledEventsToo is true, so drag events handled inside the host still reach the
            // adorner.
            host.AddHandler(DragOverEvent, new DragEventHandler(DiagramHost_DragOver), true);
            host.AddHandler(PreviewDragOverEvent, new DragEventHandler(DiagramHost_NewDragOver), true);
            // Drop and DragLeave share one handler, so both end the drag.
            host.AddHandler(DropEvent, new DragEventHandler(DiagramHost_DragFinished), true);
            host.AddHandler(DragLeaveEvent, new DragEventHandler(DiagramHost_DragFinished), true);
        }

        /// <summary>
        /// Gets or sets the dragged diagram output; the block outputs it fits are gathered anew for it.
        /// </summary>
        private BaseDiagramOutputElement DraggedDiagramOutput
        {
            get => _draggedDiagramOutput;
            set
            {
                // Setting the same output again causes no new arrange.
                if (_draggedDiagramOutput == value)
                {
                    return;
                }

                _draggedDiagramOutput = value;
                InvalidateArrange();
            }
        }
    }
}
