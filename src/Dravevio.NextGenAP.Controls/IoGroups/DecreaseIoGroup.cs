/*
 * Draws a 16-unit-wide filled shape whose height falls from 16 at the left edge to about 5.33 at
 * the right, using the selected-block brush or the normal fill brush, then sets where the group's
 * name text goes.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Dravevio.NextGenAP.Controls.IoGroups
{
    public class DecreaseIoGroup : BaseIoGroup
    {
        public override void RenderIoGroupFigure(DrawingContext drawingContext, Point point, bool blockIsSelected)
        {
            var pathPoints = new List<Point>
            {
                new Point(0, 0),
                new Point(16, 0),
                new Point(16, -5.33),
                new Point(0, -16)
            };

            var path = new PathFigure();
            path.StartPoint = new Point(0, 0);
            path.Segments.Add(new PolyLineSegment(pathPoints, true));
            path.IsClosed = true;

            // The +8 offset moves the figure's baseline below the given point, so at the left edge
            // it spans from point.Y-8 to point.Y+8; the Pop below removes this transform.
            drawingContext.PushTransform(new TranslateTransform(point.X, point.Y + 8));

            drawingContext.DrawGeometry(blockIsSelected ? _fillBrushWhenBlockSelected : _fillBrush, null, new PathGeometry(new List<PathFigure> { path }));

            TextPosition = new Point(0, 9);

            drawingContext.Pop();
        }
    }
}
