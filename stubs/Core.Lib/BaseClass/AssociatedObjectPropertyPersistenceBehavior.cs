// Stand-in for the maker's Core.Lib (which can't be had): the persistence of a behavior's associated object.
using System.Windows.Interactivity;

namespace Core.Lib.BaseClass
{
    /// <summary>
    /// Keeps the associated object of a behavior for the whole life of the behavior.
    /// </summary>
    public static class AssociatedObjectPropertyPersistenceBehavior
    {
        /// <summary>
        /// Applies the persistence to <paramref name="behavior"/>. A behavior of these controls is attached when its
        /// element is created and is detached only by <c>BaseElement.DetachBehaviors</c>, never when the element is
        /// unloaded, so its associated object already persists and nothing is left to do.
        /// </summary>
        /// <param name="behavior">The behavior</param>
        public static void CreateAndApplyToBehavior(Behavior behavior)
        {
        }
    }
}
