using System.Windows.Controls;

namespace Dravevio.NextGenAP.Core.Messages.UserInterface
{
    /// <summary>
    /// A message that is published when a scroll viewer scrolls by itself while an element is dragged to its edge,
    /// so that the host it shows grows in that direction.
    /// </summary>
    public class AutoScrollMessage
    {
        /// <summary>
        /// Directions of an automatic scroll; the sequence host names right and down by their axes.
        /// </summary>
        public enum ScrollingDirection
        {
            None,
            Right,
            Down,
            Horizontal = Right,
            Vertical = Down
        }

        public AutoScrollMessage(ScrollViewer scrollViewer, ScrollingDirection direction)
        {
            ScrollViewer = scrollViewer;
            Direction = direction;
        }

        /// <summary>
        /// Gets the scroll viewer that scrolls.
        /// </summary>
        public ScrollViewer ScrollViewer { get; }

        /// <summary>
        /// Gets the direction of the scroll.
        /// </summary>
        public ScrollingDirection Direction { get; }
    }
}
