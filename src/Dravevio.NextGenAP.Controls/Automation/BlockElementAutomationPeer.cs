/*
 * Exposes a block to UI automation as a custom control with the class name "BlockElement", so
 * automation clients can find blocks by that name.
 */
using System.Windows;
using System.Windows.Automation.Peers;

namespace Dravevio.NextGenAP.Controls.Automation
{
    /// <summary>
    /// Exposes a block of a diagram to UI automation.
    /// </summary>
    public class BlockElementAutomationPeer : FrameworkElementAutomationPeer
    {
        public BlockElementAutomationPeer(FrameworkElement owner)
            : base(owner)
        {
        }

        protected override string GetClassNameCore()
        {
            return "BlockElement";
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            // Custom, since no built-in control type describes a block.
            return AutomationControlType.Custom;
        }
    }
}
