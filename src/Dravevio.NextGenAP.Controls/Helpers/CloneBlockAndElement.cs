using Dravevio.NextGenAP.Core.BaseClasses;

namespace Dravevio.NextGenAP.Controls.Helpers
{
    /// <summary>
    /// Clones diagram elements for a copy of a diagram that is only shown, such as the one printed.
    /// </summary>
    public static class CloneBlockAndElement
    {
        /// <summary>
        /// Gets a deep copy of <paramref name="element"/> without behaviors, so that it reacts to no drag, drop or message.
        /// </summary>
        public static BaseElement Clone(BaseElement element)
        {
            var clone = element.DeepCopy();
            clone?.DetachBehaviors();
            return clone;
        }
    }
}
