using System.Windows;

namespace Dravevio.NextGenAP.Core.Models
{
    /// <summary>
    /// Extension methods for <see cref="Rect"/>.
    /// </summary>
    public static class RectExtensions
    {
        /// <summary>
        /// Gets the center of the left edge.
        /// </summary>
        public static Point GetLeftCenter(this Rect rect)
        {
            return new Point(rect.Left, rect.Top + rect.Height / 2);
        }

        /// <summary>
        /// Gets the center of the right edge.
        /// </summary>
        public static Point GetRightCenter(this Rect rect)
        {
            return new Point(rect.Right, rect.Top + rect.Height / 2);
        }

        /// <summary>
        /// Gets the center of the top edge.
        /// </summary>
        public static Point GetTopCenter(this Rect rect)
        {
            return new Point(rect.Left + rect.Width / 2, rect.Top);
        }
    }
}
