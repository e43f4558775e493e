using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;

namespace Dravevio.NextGenAP.Core.Unmanaged
{
    /// <summary>
    /// Reads the mouse position from Windows, which is right also while a drag and drop operation holds the mouse.
    /// </summary>
    public static class MouseHelper
    {
        /// <summary>
        /// Gets the mouse position relative to <paramref name="relativeTo"/>.
        /// </summary>
        /// <param name="relativeTo">A visual shown on screen</param>
        /// <returns>The position in the coordinates of <paramref name="relativeTo"/></returns>
        public static Point GetPosition(Visual relativeTo)
        {
            GetCursorPos(out var point);
            return relativeTo.PointFromScreen(new Point(point.X, point.Y));
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetCursorPos(out Win32Point point);

        [StructLayout(LayoutKind.Sequential)]
        private struct Win32Point
        {
            public int X;
            public int Y;
        }
    }
}
