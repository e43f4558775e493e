#region

using System.Windows;
using Dravevio.NextGenAP.Core.BaseClasses;

#endregion

namespace Dravevio.NextGenAP.Controls.Messages
{
    // A message that is published when a block input or output is removed from the diagram.
    public class ConnectionHolderRemovedMessage
    {
        // Initializes a new instance of the ConnectionHolderRemovedMessage class
        public ConnectionHolderRemovedMessage(BaseElement element)
        {
            // BaseElement is stored through its FrameworkElement type, so subscribers must cast
            // back to use BaseElement members.
            Element = element;
        }

        // Gets the FrameworkElement that was removed
        public FrameworkElement Element { get; private set; }
    }
}
