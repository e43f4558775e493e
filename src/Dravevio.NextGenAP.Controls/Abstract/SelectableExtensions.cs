namespace Dravevio.NextGenAP.Controls.Abstract
{
    /// <summary>
    /// Extension methods for <see cref="ISelectable"/>.
    /// </summary>
    public static class SelectableExtensions
    {
        /// <summary>
        /// Sets the selection state of <paramref name="selectable"/>.
        /// </summary>
        /// <param name="selectable">The element</param>
        /// <param name="value">Whether it is selected</param>
        public static void SetIsSelectedProperty(this ISelectable selectable, bool value)
        {
            selectable.IsSelected = value;
        }
    }
}
