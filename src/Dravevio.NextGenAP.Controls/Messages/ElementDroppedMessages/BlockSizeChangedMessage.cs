/*
 * Carries an element together with the DiagramHost it belongs to.
 */
using Dravevio.NextGenAP.Controls.Hosts;
using Dravevio.NextGenAP.Core.BaseClasses;
using System.Windows;

namespace Dravevio.NextGenAP.Controls.Messages.ElementDroppedMessages
{
    public class BlockSizeChangedMessage
    {
        public FrameworkElement Element { get; private set; }

        public DiagramHost DiagramHostOfBlock;

        /// <summary>
        /// Only a BaseElement is accepted, but Element exposes it as a FrameworkElement, so
        /// receivers must cast to reach BaseElement members.
        /// </summary>
        public BlockSizeChangedMessage(BaseElement element, DiagramHost diagramHost)
        {
            Element = element;
            DiagramHostOfBlock = diagramHost;
        }
    }
}
