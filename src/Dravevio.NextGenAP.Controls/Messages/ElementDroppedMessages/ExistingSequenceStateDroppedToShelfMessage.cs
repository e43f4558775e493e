/*
 * Wraps a single framework element in a message object; only the constructor sets it, because the
 * setter is private.
 */
using System.Windows;

namespace Dravevio.NextGenAP.Controls.Messages.ElementDroppedMessages
{
    public class ExistingSequenceStateDroppedToShelfMessage
    {
        public ExistingSequenceStateDroppedToShelfMessage(FrameworkElement element)
        {
            Element = element;
        }

        public FrameworkElement Element { get; private set; }
    }
}
