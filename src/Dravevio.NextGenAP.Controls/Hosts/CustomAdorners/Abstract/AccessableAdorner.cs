using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Documents;

namespace Dravevio.NextGenAP.Controls.Hosts.CustomAdorners.Abstract
{
    /// <summary>
    /// Base class of the adorners of the hosts: it lets the mouse and the drag and drop events through to the host it
    /// adorns, and is visible to UI automation.
    /// </summary>
    public abstract class AccessableAdorner : Adorner
    {
        protected AccessableAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            IsHitTestVisible = false;
        }

        /// <inheritdoc />
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new FrameworkElementAutomationPeer(this);
        }
    }
}
