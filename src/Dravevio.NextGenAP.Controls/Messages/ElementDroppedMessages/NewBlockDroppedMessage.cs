/*
 * Drop message that passes the element and mouse position unchanged to BaseElementDroppedMessage
 * and adds nothing.
 */
using System.Windows;

namespace Dravevio.NextGenAP.Controls.Messages.ElementDroppedMessages
{
    public class NewBlockDroppedMessage : BaseElementDroppedMessage
    {
        public NewBlockDroppedMessage(FrameworkElement element, Point mousePosition) : base(element, mousePosition)
        {

        }
    }
}
