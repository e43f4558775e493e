/*
 * Extends the base dropped-element message with a state number, which the constructor leaves at 0
 * until a caller assigns it.
 */
using System.Windows;

namespace Dravevio.NextGenAP.Controls.Messages.ElementDroppedMessages
{
    public class NewSequenceStateDroppedMessage : BaseElementDroppedMessage
    {
        public NewSequenceStateDroppedMessage(FrameworkElement element, Point mousePosition)
            : base(element, mousePosition)
        {
        }

        public int StateNumber { get; set; }
    }
}
