/*
 * Pairs two framework elements in one message object, both fixed at construction because their
 * setters are private.
 */
using System.Windows;

namespace Dravevio.NextGenAP.Controls.Messages.ElementDroppedMessages
{
    public class ExistingIoElementDroppedToShelfMessage
    {
        /// <summary>
        /// Neither argument is checked, so a null value is stored as given.
        /// </summary>
        public ExistingIoElementDroppedToShelfMessage(FrameworkElement element, FrameworkElement dropTargetElement)
        {
            Element = element;
            DropTargetElement = dropTargetElement;
        }

        public FrameworkElement Element { get; private set; }
        public FrameworkElement DropTargetElement { get; private set; }
    }
}
