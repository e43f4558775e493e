using System.Windows;

namespace Dravevio.NextGenAP.Controls.Hosts.CustomAdorners
{
    public partial class BlockPositionsAdorner
    {
        /// <summary>
        /// The diagram host the adorner lies on.
        /// </summary>
        private readonly FrameworkElement _host;

        /// <summary>
        /// Initializes a new instance of the <see cref="BlockPositionsAdorner"/> class on the current diagram host, which
        /// follows the drag of a block over it.
        /// </summary>
        public BlockPositionsAdorner()
            : base(DiagramHostHelper.Resolve().GetHost())
        {
            // The base is built on the current diagram host, so AdornedElement is that host.
            _host = (FrameworkElement)AdornedElement;
            // handledEventsToo is true, so drops and drag-overs already handled inside the host
            // still reach the adorner.
            AdornedElement.AddHandler(DropEvent, (DragEventHandler)AdornedElement_Drop, true);
            AdornedElement.AddHandler(DragOverEvent, (DragEventHandler)AdornedElement_DragOver, true);
            Unloaded += OnUnloaded;
        }
    }
}
