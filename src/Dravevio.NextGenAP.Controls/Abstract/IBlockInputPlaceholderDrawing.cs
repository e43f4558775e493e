using System.Windows;
using System.Windows.Media;

namespace Dravevio.NextGenAP.Controls.Abstract
{
    /// <summary>
    /// Draws the outline of a block io element and of the input placeholder that holds it.
    /// </summary>
    public interface IBlockInputPlaceholderDrawing
    {
        /// <summary>
        /// Draws the input placeholder into <paramref name="figure"/>, starting at <paramref name="startPoint"/>.
        /// </summary>
        void DrawInputPlaceholder(PathFigure figure, Point startPoint);

        /// <summary>
        /// Calculates the drawing data of the input placeholder starting at <paramref name="startPoint"/>.
        /// </summary>
        PlaceholderDrawingData GetInputPlaceholderDrawingData(Point startPoint);

        /// <summary>
        /// Draws the outline of the io element into <paramref name="figure"/>.
        /// </summary>
        void DrawBlockIoElement(ref PathFigure figure);
    }
}
