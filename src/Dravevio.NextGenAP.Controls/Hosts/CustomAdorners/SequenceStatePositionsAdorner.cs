using System.Windows;
using Dravevio.NextGenAP.Controls.Abstract;

namespace Dravevio.NextGenAP.Controls.Hosts.CustomAdorners
{
    public partial class SequenceStatePositionsAdorner
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SequenceStatePositionsAdorner"/> class, which follows the drags of
        /// sequence states over <paramref name="host"/>.
        /// </summary>
        public SequenceStatePositionsAdorner(BaseConnectionHost host)
            : base(host)
        {
            // Passing true runs these handlers even when an element inside the host has already
            // handled the drag event.
            host.AddHandler(DragEnterEvent, new DragEventHandler(SequenceStatePositionsAdorner_DragEnter), true);
            // Leaving the host hides the positions.
            host.AddHandler(DragLeaveEvent, new DragEventHandler(SequenceStatePositionsAdorner_DragLeave), true);
            host.AddHandler(DropEvent, new DragEventHandler(SequenceStatePositionsAdorner_Drop), true);
        }
    }
}
