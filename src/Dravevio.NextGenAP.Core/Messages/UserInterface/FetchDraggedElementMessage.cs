using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Dravevio.NextGenAP.Core.Messages.UserInterface
{
    /// <summary>
    /// A message that is published when a drag starts on a list of elements, so that the application copies the
    /// element under the mouse and answers with a <see cref="DraggedElementFetchedMessage"/>.
    /// </summary>
    public class FetchDraggedElementMessage : BaseDriveConnectionMessage
    {
        public FetchDraggedElementMessage(int channel, int driveNode, ItemsControl itemsControl, MouseEventArgs mouseEventArgs, Point draggingStartingPoint)
            : base(channel, driveNode)
        {
            ItemsControl = itemsControl;
            MouseEventArgs = mouseEventArgs;
            DraggingStartingPoint = draggingStartingPoint;
        }

        /// <summary>
        /// Gets the list the drag starts on.
        /// </summary>
        public ItemsControl ItemsControl { get; }

        /// <summary>
        /// Gets the mouse event that started the drag.
        /// </summary>
        public MouseEventArgs MouseEventArgs { get; }

        /// <summary>
        /// Gets the point where the drag started, relative to the list.
        /// </summary>
        public Point DraggingStartingPoint { get; }
    }
}
