/*
 * Base for drop messages: holds the dropped FrameworkElement and the mouse position, both set only
 * through the constructor.
 */
using System.Windows;

namespace Dravevio.NextGenAP.Controls.Messages.ElementDroppedMessages
{
    public class BaseElementDroppedMessage
    {
        public FrameworkElement Element { get; private set; }
        public Point MousePosition { get; private set; }

        public BaseElementDroppedMessage(FrameworkElement element, Point mousePosition)
        {
            Element = element;
            MousePosition = mousePosition;
        }
    }
}
