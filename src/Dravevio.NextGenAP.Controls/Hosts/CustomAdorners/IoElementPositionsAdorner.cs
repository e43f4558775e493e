using System.Windows;
using Dravevio.NextGenAP.Controls.Abstract;

namespace Dravevio.NextGenAP.Controls.Hosts.CustomAdorners
{
    public partial class IoElementPositionsAdorner
    {
        private BaseBlockIoElement _currentDraggedElement;

        /// <summary>
        /// Initializes a new instance of the <see cref="IoElementPositionsAdorner"/> class, which follows the drags of io
        /// elements over <paramref name="host"/>.
        /// </summary>
        public IoElementPositionsAdorner(DiagramHost host)
            : base(host)
        {
            host.AddHandler(DragEnterEvent, new DragEventHandler(OnIoElementDrag), true);
            host.AddHandler(PreviewDragOverEvent, new DragEventHandler(OnAssociatedObjectPreviewDragOver), true);
            host.AddHandler(DragLeaveEvent, new DragEventHandler(OnIoElementLeave), true);
        }

        /// <summary>
        /// Gets or sets whether an io element is dragged over the host, so that its positions are shown.
        /// </summary>
        public bool ButtonIsDown { get; set; }

        /// <summary>
        /// Gets or sets the io element that is dragged; the available positions are gathered anew for it.
        /// </summary>
        public BaseBlockIoElement CurrentDraggedElement
        {
            get => _currentDraggedElement;
            set
            {
                _currentDraggedElement = value;
                InvalidateArrange();
            }
        }

        /// <summary>
        /// Gets or sets the input placeholder closest to the mouse, or null.
        /// </summary>
        public BlockIoPlaceholder LastClosestAvailableIoElementPosition { get; set; }

        /// <summary>
        /// Gets or sets the free position closest to the mouse, or an empty rectangle.
        /// </summary>
        public Rect LastClosestAvailableStandAlonePosition { get; set; }
    }
}
