using System.Collections.Generic;
using System.Windows;

namespace Dravevio.NextGenAP.Core.Models
{
    /// <summary>
    /// Extension methods for the logical tree.
    /// </summary>
    public static class LogicalTreeExtensions
    {
        /// <summary>
        /// Gets every logical descendant of type <typeparamref name="T"/>, depth first.
        /// </summary>
        /// <typeparam name="T">Type of the wanted descendants</typeparam>
        /// <param name="element">The element whose descendants are searched</param>
        /// <returns>The descendants</returns>
        public static IEnumerable<T> GetAllLogicalChildrenOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            foreach (var child in LogicalTreeHelper.GetChildren(element))
            {
                if (!(child is DependencyObject dependencyChild))
                {
                    continue;
                }

                if (dependencyChild is T match)
                {
                    yield return match;
                }

                foreach (var descendant in dependencyChild.GetAllLogicalChildrenOfType<T>())
                {
                    yield return descendant;
                }
            }
        }
    }
}
