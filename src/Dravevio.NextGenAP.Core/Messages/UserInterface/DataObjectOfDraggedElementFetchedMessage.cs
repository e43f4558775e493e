using System.Windows;
using System.Windows.Input;
using Dravevio.NextGenAP.Core.BaseClasses;

namespace Dravevio.NextGenAP.Core.Messages.UserInterface
{
    /// <summary>
    /// A message that is published when the data of a dragged element is ready, so that the drag behavior of the
    /// source starts the drag and drop operation with it.
    /// </summary>
    public class DataObjectOfDraggedElementFetchedMessage
    {
        public DataObjectOfDraggedElementFetchedMessage(FrameworkElement source, MouseEventArgs mouseEventArgs, DataObject dataObject, BaseElement element)
        {
            Source = source;
            MouseEventArgs = mouseEventArgs;
            DataObject = dataObject;
            Element = element;
        }

        /// <summary>
        /// Gets the element the drag starts from: the dragged element or the list that shows it.
        /// </summary>
        public FrameworkElement Source { get; }

        /// <summary>
        /// Gets the mouse event that started the drag.
        /// </summary>
        public MouseEventArgs MouseEventArgs { get; }

        /// <summary>
        /// Gets the data the drop target receives.
        /// </summary>
        public DataObject DataObject { get; }

        /// <summary>
        /// Gets the dragged element.
        /// </summary>
        public BaseElement Element { get; }
    }
}
