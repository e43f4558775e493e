using System.Windows;
using System.Windows.Automation.Peers;

namespace Dravevio.NextGenAP.Controls.Hosts.CustomAdorners.Abstract.Automation
{
    /// <summary>
    /// Exposes the adorner that shows where a dragged io element may be dropped to UI automation.
    /// </summary>
    public class BlockIoElementPositionsAdornerAutomationPeer : FrameworkElementAutomationPeer
    {
        public BlockIoElementPositionsAdornerAutomationPeer(FrameworkElement owner)
            : base(owner)
        {
        }

        protected override string GetClassNameCore()
        {
            return "IoElementPositionsAdorner";
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }
    }
}
