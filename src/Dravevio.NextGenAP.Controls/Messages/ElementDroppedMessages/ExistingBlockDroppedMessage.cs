/*
 * Drop message whose constructor passes the element and mouse position straight to
 * BaseElementDroppedMessage.
 */
using System.Windows;

namespace Dravevio.NextGenAP.Controls.Messages.ElementDroppedMessages
{
    public class ExistingBlockDroppedMessage : BaseElementDroppedMessage
    {
        public Point PreviousLocation { get; private set; }

        public ExistingBlockDroppedMessage(FrameworkElement element, Point mousePosition) : base(element, mousePosition)
        {
        }
    }
}
