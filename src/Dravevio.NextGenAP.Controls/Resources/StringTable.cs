using System.Collections.Generic;

namespace Dravevio.NextGenAP.Controls.Resources
{
    /// <summary>
    /// The strings the controls read by id: the number formats of DoubleToShortStringConverter, the ellipsis of
    /// TextTrimmingConverter, and the brush keys and geometries of the maximize button and the selection rectangle.
    /// </summary>
    internal static class StringTable
    {
        /// <summary>
        /// Ids are sparse and fixed. An id changed here must be changed at every GetString call
        /// that uses it. The table is only read after type initialization.
        /// </summary>
        private static readonly Dictionary<int, string> Strings = new Dictionary<int, string>
        {
            // Number formats of DoubleToShortStringConverter
            [1574] = ".",
            [1580] = "#",
            [1586] = "0",
            [1592] = "-",

            // Ellipsis of TextTrimmingConverter
            [1610] = "...",

            // Maximize and restore button of CanvasButtonsAdorner: resource keys of its brushes and its 36 x 36 geometries
            [8338] = "CanvasButtonIconBrush",
            [8398] = "CanvasButtonPressedBrush",
            [8466] = "CanvasButtonBorderBrush",
            [8528] = "CanvasButtonBackgroundBrush",
            [8598] = "M4,0 H32 A4,4 0 0 1 36,4 V32 A4,4 0 0 1 32,36 H4 A4,4 0 0 1 0,32 V4 A4,4 0 0 1 4,0 Z",
            [8672] = "M20,10 L26,10 L26,16 M26,10 L19,17",
            [8722] = "M16,26 L10,26 L10,20 M10,26 L17,19",
            [8776] = "M19,11 L19,17 L25,17 M19,17 L26,10",
            [8854] = "M17,25 L17,19 L11,19 M17,19 L10,26",

            // Rubber-band selection of the diagram: resource keys of its fill and border
            [9096] = "SelectionRectangleFillBrush",
            [9144] = "SelectionRectangleBorderBrush"
        };

        /// <summary>
        /// Gets the string of <paramref name="id"/>.
        /// </summary>
        internal static string GetString(int id)
        {
            // An id not in the table throws KeyNotFoundException. There is no fallback string.
            return Strings[id];
        }
    }
}
