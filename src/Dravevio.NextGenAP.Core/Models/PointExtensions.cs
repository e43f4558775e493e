using System;
using System.Windows;
using System.Windows.Media;

namespace Dravevio.NextGenAP.Core.Models
{
    /// <summary>
    /// Extension methods for <see cref="Point"/>.
    /// </summary>
    public static class PointExtensions
    {
        /// <summary>
        /// Gets the distance between two points.
        /// </summary>
        public static double DistanceTo(this Point point, Point other)
        {
            return (other - point).Length;
        }

        /// <summary>
        /// Gets whether the point lies in <paramref name="rect"/>, its border included.
        /// </summary>
        public static bool IsInsideRect(this Point point, Rect rect)
        {
            return rect.Contains(point);
        }

        /// <summary>
        /// Gets whether the point lies in <paramref name="rect"/> grown by <paramref name="tolerance"/> on every side.
        /// </summary>
        public static bool IsInsideRect(this Point point, Rect rect, double tolerance)
        {
            return point.X >= rect.Left - tolerance && point.X <= rect.Right + tolerance
                   && point.Y >= rect.Top - tolerance && point.Y <= rect.Bottom + tolerance;
        }

        /// <summary>
        /// Moves the point to the nearest whole device pixel of the monitor <paramref name="visual"/> is shown on.
        /// </summary>
        public static Point ToDpiSavePoint(this Point point, Visual visual)
        {
            var dpi = VisualTreeHelper.GetDpi(visual);
            return new Point(Math.Round(point.X * dpi.DpiScaleX) / dpi.DpiScaleX,
                Math.Round(point.Y * dpi.DpiScaleY) / dpi.DpiScaleY);
        }

        /// <summary>
        /// Gets the point moved by <paramref name="deltaX"/> and <paramref name="deltaY"/>.
        /// </summary>
        public static Point Translate(this Point point, double deltaX, double deltaY)
        {
            return new Point(point.X + deltaX, point.Y + deltaY);
        }
    }
}
