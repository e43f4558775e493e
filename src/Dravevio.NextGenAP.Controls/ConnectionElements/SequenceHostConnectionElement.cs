/*
 * Draws wires between sequence elements with the output SequenceStateElement's fill brush, a fixed
 * thickness of 1 and the path's plain points. GetEndingArrowGeometry picks an arrowhead from the
 * direction of the last segment, which runs from prevPoint to lastPoint. It places that arrowhead
 * with a translate transform anchored at lastPoint. No arrowhead is drawn when the segment runs
 * horizontally toward a merged point on the same row that lies past lastPoint in the direction of
 * travel.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.Models.ConnectionFactory;
using Dravevio.NextGenAP.Controls.SequenceElements;
using Dravevio.NextGenAP.Core.BaseClasses;

namespace Dravevio.NextGenAP.Controls.ConnectionElements;

public class SequenceHostConnectionElement : BaseConnectionElement
{
    public SequenceHostConnectionElement(BaseConnectionFactory connectionFactory, BaseElement outputElement, BaseElement inputElement):base(connectionFactory, outputElement, inputElement)
    {

    }

    public SequenceHostConnectionElement()
    {

    }

    internal override Brush? GetWireBrush()
    {
        // Any other output element type yields a null brush.
        if (OutputElement is SequenceStateElement outputElement)
            return outputElement.FillBrush;

        return null;
    }

    internal override int GetThickness()
    {
        return 1;
    }

    internal override IEnumerable<Point> GetPoints()
    {
        return Path.PathPoints.ToList();
    }

    /// <summary>
    /// Horizontal direction is tested before vertical, so only a segment with equal X values
    /// reaches the Y branches.
    /// </summary>
    public override Geometry? GetEndingArrowGeometry(Point prevPoint, Point lastPoint)
    {
        // Example: prevPoint (20,10) and lastPoint (10,10) travel left, so a merged point at
        // (5,10) suppresses the arrow.
        if (Path.MergedPoints.Any(x => x.Y == lastPoint.Y && x.X < lastPoint.X && lastPoint.X < prevPoint.X))
            return null;

        if (Path.MergedPoints.Any(x => x.Y == lastPoint.Y && x.X > lastPoint.X && lastPoint.X > prevPoint.X))
            return null;

        if (prevPoint.X < lastPoint.X)
        {
            var pathGeometry = new PathGeometry();
            pathGeometry.Transform = new TranslateTransform(lastPoint.X - 4, lastPoint.Y - 2.5);
            pathGeometry.AddGeometry(Geometry.Parse("M0,0"));
            return pathGeometry;
        }

        if (prevPoint.X > lastPoint.X)
        {
            var pathGeometry = new PathGeometry();
            pathGeometry.Transform = new TranslateTransform(lastPoint.X, lastPoint.Y - 2.5);
            // For the leftward case, the figure spans 12 units to the right of lastPoint and is
            // shifted up 2.5.
            pathGeometry.AddGeometry(Geometry.Parse("M0,0 5,4 12,0"));
            return pathGeometry;
        }

        if (prevPoint.Y < lastPoint.Y)
        {
            var pathGeometry = new PathGeometry();
            pathGeometry.Transform = new TranslateTransform(lastPoint.X - 2.5, lastPoint.Y - 4);
            pathGeometry.AddGeometry(Geometry.Parse("M0,0"));
            return pathGeometry;
        }

        if (prevPoint.Y > lastPoint.Y)
        {
            var pathGeometry = new PathGeometry();
            pathGeometry.Transform = new TranslateTransform(lastPoint.X - 2.5, lastPoint.Y);
            pathGeometry.AddGeometry(Geometry.Parse("M0,0"));
            return pathGeometry;
        }

        // Reached when prevPoint equals lastPoint, so a zero-length final segment gets no
        // arrowhead.
        return null;
    }
}
