using System.Windows.Controls;
using System.Windows.Input;
using Dravevio.NextGenAP.Core.BaseClasses;

namespace Dravevio.NextGenAP.Core.Messages.UserInterface
{
    /// <summary>
    /// The answer to a <see cref="FetchDraggedElementMessage"/>: the copy of the element that is dragged from a list.
    /// </summary>
    public class DraggedElementFetchedMessage
    {
        public DraggedElementFetchedMessage(ItemsControl itemsControl, MouseEventArgs mouseEventArgs, BaseElement element)
        {
            ItemsControl = itemsControl;
            MouseEventArgs = mouseEventArgs;
            Element = element;
        }

        /// <summary>
        /// Gets the list the drag started on.
        /// </summary>
        public ItemsControl ItemsControl { get; }

        /// <summary>
        /// Gets the mouse event that started the drag.
        /// </summary>
        public MouseEventArgs MouseEventArgs { get; }

        /// <summary>
        /// Gets the dragged element.
        /// </summary>
        public BaseElement Element { get; }
    }
}
