/*
 * Drop message that can be paired with a BaseIoElement; the three-argument constructor chains to
 * the two-argument one before setting OriginalElement.
 */
using Dravevio.NextGenAP.Controls.Abstract;
using System.Windows;

namespace Dravevio.NextGenAP.Controls.Messages.ElementDroppedMessages
{
    public class NewIoElementDroppedMessage : BaseElementDroppedMessage
    {
        public BaseIoElement OriginalElement { get; private set; }

        /// <summary>
        /// Built this way, OriginalElement stays null.
        /// </summary>
        public NewIoElementDroppedMessage(FrameworkElement element, Point mousePosition) : base(element, mousePosition)
        {
        }

        public NewIoElementDroppedMessage(FrameworkElement element, BaseIoElement originalElement, Point mousePosition) : this(element, mousePosition)
        {
            OriginalElement = originalElement;
        }
    }
}
