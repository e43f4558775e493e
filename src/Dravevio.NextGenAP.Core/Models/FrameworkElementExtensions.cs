using System.Windows;
using System.Windows.Media;

namespace Dravevio.NextGenAP.Core.Models
{
    /// <summary>
    /// Extension methods for walking the element trees.
    /// </summary>
    public static class FrameworkElementExtensions
    {
        /// <summary>
        /// Gets the nearest ancestor of type <typeparamref name="T"/>, walking the visual parents and, where an element
        /// has none, its logical parent.
        /// </summary>
        /// <typeparam name="T">Type of the wanted ancestor</typeparam>
        /// <param name="element">The element to start from; null has no ancestor</param>
        /// <returns>The ancestor or null</returns>
        public static T GetParent<T>(this DependencyObject element) where T : DependencyObject
        {
            var current = GetParentObject(element);
            while (current != null)
            {
                if (current is T parent)
                {
                    return parent;
                }

                current = GetParentObject(current);
            }

            return null;
        }

        private static DependencyObject GetParentObject(DependencyObject child)
        {
            if (child is Visual)
            {
                var visualParent = VisualTreeHelper.GetParent(child);
                if (visualParent != null)
                {
                    return visualParent;
                }
            }

            return child == null ? null : LogicalTreeHelper.GetParent(child);
        }
    }
}
