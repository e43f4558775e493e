using System.Windows.Media;

namespace Dravevio.NextGenAP.Controls.Abstract
{
    /// <summary>
    /// Draws the outline of a diagram output.
    /// </summary>
    public interface IDiagramOutputElementDrawing
    {
        /// <summary>
        /// Draws the outline of the diagram output into <paramref name="figure"/>.
        /// </summary>
        void DrawDiagramOutputElement(ref PathFigure figure);
    }
}
