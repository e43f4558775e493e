using System.Windows;
using System.Windows.Media;
using Dravevio.NextGenAP.Controls.Abstract;

namespace Dravevio.NextGenAP.Core.Models
{
    /// <summary>
    /// Draws the arrows of a block's input placeholders into the outline of the block.
    /// </summary>
    public static class LineDrawingOperator
    {
        /// <summary>
        /// Adds the arrow of <paramref name="placeholder"/>, as the type of its io element draws it, to
        /// <paramref name="figure"/> at <paramref name="point"/>.
        /// </summary>
        public static void AddArrowSegments(BlockIoPlaceholder placeholder, PathFigure figure, Point point)
        {
            placeholder.DrawBlockInputPlaceholder(figure, point);
        }

        /// <summary>
        /// Gets the drawing data of the arrow of <paramref name="placeholder"/> at <paramref name="point"/>.
        /// </summary>
        public static PlaceholderDrawingData CalculateAndAddArrowPlaceholder(BlockIoPlaceholder placeholder, Point point)
        {
            return placeholder.GetInputPlaceholderDrawingData(point);
        }
    }
}
