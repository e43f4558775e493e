/*
 * Draws the time figure as stroked outlines rather than fills: a parsed path drawn with a 3-unit
 * pen and a vertical line drawn with a 1-unit pen. Both use the selected or normal fill brush and
 * share one pushed translation.
 */
using System.Windows;
using System.Windows.Media;
using Dravevio.NextGenAP.Core.Models;

namespace Dravevio.NextGenAP.Controls.IoGroups
{
    public class TimeIoGroup : BaseIoGroup
    {
        public override void RenderIoGroupFigure(DrawingContext drawingContext, Point point, bool blockIsSelected)
        {
            var polylineGeometry = Geometry.Parse("F1 M 9.213,-7.875L 8.315,-7.875L 8.344,-10.000L 12.912,-3.781L 12.293,-3.424L 9.213,-7.875M 3.252,3.412L 6.318,-1.875L 3.255,-7.113L 5.050,-7.108L 7.285,-3.281C 7.380,-3.120 7.468,-2.953 7.542,-2.779L 7.606,-2.779C 7.651,-2.911 7.702,-3.039 7.762,-3.163L 10.072,-7.104L 11.860,-7.094L 8.796,-1.880L 11.949,3.430L 10.154,3.435L 7.703,-0.624C 7.617,-0.751 7.543,-0.885 7.483,-1.027L 7.418,-1.027L 7.330,-0.797C 7.301,-0.724 7.265,-0.655 7.218,-0.589L 4.848,3.438L 3.252,3.412 Z");
            // A straight line at x=0 from y=-16.5 down to y=8.25, 24.75 units long, stroked with a
            // 1-unit pen.
            var pieSliceGeometry = Geometry.Parse("F1 M 0,-16.500L 0,8.250z");

            Point currentPoint = point.Translate(0, -16.5);

            // The vertical offset combines the -16.5 passed to Translate with the +8.25 added
            // here.
            drawingContext.PushTransform(new TranslateTransform(currentPoint.X, currentPoint.Y + 8.25));

            drawingContext.DrawGeometry(null, new Pen(blockIsSelected ? _fillBrushWhenBlockSelected : _fillBrush, 3.0), polylineGeometry);
            drawingContext.DrawGeometry(null, new Pen(blockIsSelected ? _fillBrushWhenBlockSelected : _fillBrush, 1), pieSliceGeometry);

            // The text sits at y 9.25, a quarter unit lower than the increase and decrease groups.
            TextPosition = new Point(0, 9.25);

            drawingContext.Pop();
        }
    }
}
