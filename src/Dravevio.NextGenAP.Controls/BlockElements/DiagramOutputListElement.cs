using System;
using System.Windows;

namespace Dravevio.NextGenAP.Controls.BlockElements
{
    /// <summary>
    /// A block that lists its diagram outputs beside it, one below the other.
    /// </summary>
    public class DiagramOutputListElement : BlockElement
    {
        /// <summary>
        /// Gets or sets the height the list of diagram outputs takes at least.
        /// </summary>
        public double DiagramOutputsMinHeight { get; set; } = 45;

        /// <summary>
        /// Gets the area of the diagram outputs on the diagram: right of the block, at least
        /// <see cref="DiagramOutputsMinHeight"/> high.
        /// </summary>
        public Rect GetDiagramOutputsArea()
        {
            var outputs = GetTotalBoundsOfAdditionalOutputList();
            if (outputs.Width <= 0)
            {
                return new Rect(X + DesiredSize.Width, Y, 0, DiagramOutputsMinHeight);
            }

            return new Rect(outputs.X, outputs.Y, outputs.Width, Math.Max(outputs.Height, DiagramOutputsMinHeight));
        }
    }
}
