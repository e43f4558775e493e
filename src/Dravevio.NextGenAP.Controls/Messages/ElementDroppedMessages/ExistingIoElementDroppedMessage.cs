/*
 * Drop message that can also carry a BaseIoElement alongside the dropped element and mouse
 * position; the three-argument constructor chains to the two-argument one, then sets
 * OriginalElement.
 */
using Dravevio.NextGenAP.Controls.Abstract;
using System.Windows;

namespace Dravevio.NextGenAP.Controls.Messages.ElementDroppedMessages
{
    public class ExistingIoElementDroppedMessage : BaseElementDroppedMessage
    {
        public Point PreviousLocation { get; private set; }

        public BaseIoElement OriginalElement { get; private set; }

        /// <summary>
        /// With this constructor OriginalElement stays null.
        /// </summary>
        public ExistingIoElementDroppedMessage(FrameworkElement element, Point mousePosition) : base(element, mousePosition)
        {
        }

        public ExistingIoElementDroppedMessage(FrameworkElement element, BaseIoElement originalElement, Point mousePosition) : this(element, mousePosition)
        {
            OriginalElement = originalElement;
        }
    }
}
