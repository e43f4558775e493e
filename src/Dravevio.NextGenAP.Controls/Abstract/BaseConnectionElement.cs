/*
 * Draws a connection wire between two diagram elements as a WPF visual. OnRender finds the hosting
 * connection container and asks it to route all connections when this one has no Path yet. It then
 * joins the points supplied by the subclass into one open line. Points listed in CrossingInfos are
 * drawn as a small half-circle hop, points in the factory's ArrowPositions get a direction marker,
 * and the last segment can get a subclass-defined ending arrow. A wider transparent stroke along
 * the same points is drawn first, so clicks near the thin wire still hit this element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Dravevio.NextGenAP.Controls.ConnectionElements;
using Dravevio.NextGenAP.Controls.Hosts;
using Dravevio.NextGenAP.Controls.Messages.AppMessages;
using Dravevio.NextGenAP.Controls.Models.ConnectionFactory;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Models;
using Dravevio.NextGenAP.Core.Models.Pathfinding;
using Dravevio.Tools.Common.Messaging;
using Core.Lib.BaseClass;

namespace Dravevio.NextGenAP.Controls.Abstract
{
    public abstract class BaseConnectionElement : BaseElement, ISelectable
    {
        /// <summary>
        /// Tells which axis the wire runs along at a crossing point; DrawCrossing uses it to choose
        /// between a vertical and a horizontal hop.
        /// </summary>
        public enum CrossingStatus
        {
            Horizontal,
            Vertical
        }

        /// <summary>
        /// OnRender reads its ArrowPositions at every plain point, so it must be set before such a
        /// render; DeepCopy gives the clone the same factory instance.
        /// </summary>
        internal BaseConnectionFactory ConnectionFactory { get; private set; }

        public BaseElement OutputElement { get; set; }

        public BaseElement InputElement { get; set; }

        public Path Path { get; set; }

        public bool IsDebugPointsDrawn { get; set; }

        /// <summary>
        /// Looked up by exact Point equality, so a crossing only takes effect when a rendered point
        /// matches a key exactly; OnRender only reads it, so it must be filled before a render.
        /// </summary>
        public Dictionary<Point, CrossingStatus> CrossingInfos { get; set; }

        public static RoutedEvent ConnectionRenderedEvent = EventManager.RegisterRoutedEvent(
            "ConnectionRenderedEvent", RoutingStrategy.Direct, typeof(RoutedEventArgs), typeof(BaseConnectionElement));

        bool ISelectable.IsSelected
        {
            get { return IsSelected; }
            set { IsSelected = value; }
        }

        protected BaseConnectionElement()
        {
        }

        /// <summary>
        /// Builds on the base clone, then gives the clone its own Path and CrossingInfos
        /// collections, so later edits to either copy's lists do not reach the other. Returns null
        /// when the base clone is not a BaseConnectionElement.
        /// </summary>
        public override BaseElement DeepCopy()
        {
            var clonedElement = base.DeepCopy() as BaseConnectionElement;

            if (clonedElement == null)
            {
                return null;
            }

            clonedElement.ConnectionFactory = ConnectionFactory;

            // copy path
            if (Path != null)
            {
                clonedElement.Path = new Path();
                Path.AllPoints.ForEach(x => clonedElement.Path.AllPoints.Add(x));
                Path.PathPoints.ForEach(x => clonedElement.Path.PathPoints.Add(x));
                clonedElement.Path.IsFound = Path.IsFound;
            }

            clonedElement.CrossingInfos = new Dictionary<Point, CrossingStatus>();
            // Iterating assumes CrossingInfos is non-null; the constructor that takes a factory
            // always creates it.
            foreach (var elem in CrossingInfos)
            {
                clonedElement.CrossingInfos.Add(elem.Key, elem.Value);
            }
            return clonedElement;
        }

        /// <summary>
        /// Starts with no crossings and debug markers off; z-index 0 keeps the wire below siblings
        /// with a higher z-index in the same panel.
        /// </summary>
        protected BaseConnectionElement(BaseConnectionFactory connectionFactory, BaseElement outputElement, BaseElement inputElement)
        {
            IsDebugPointsDrawn = false;
            CrossingInfos = new Dictionary<Point, CrossingStatus>();
            Cursor = Cursors.Hand;
            Panel.SetZIndex(this, 0);
            ConnectionFactory = connectionFactory;
            OutputElement = outputElement;
            InputElement = inputElement;
        }

        // Draws the connection again with the crossing points and arrow positions its factory has collected.
        public void CalculateCrossingPointsAndArrowPositions()
        {
            InvalidateVisual();
        }

        /// <summary>
        /// Returning null draws no ending arrow; an override returns a shape for the last segment,
        /// which OnRender fills with the wire brush.
        /// </summary>
        public virtual Geometry GetEndingArrowGeometry(Point prevPoint, Point lastPoint)
        {
            return null;
        }

        internal abstract Brush GetWireBrush();

        internal abstract int GetThickness();

        /// <summary>
        /// Points in wire order: the first is the start of the line and the last can receive the
        /// ending arrow.
        /// </summary>
        internal abstract IEnumerable<Point> GetPoints();

        /// <summary>
        /// Host lookup order: the nearest BaseConnectionHost ancestor of OutputElement, then a
        /// helper chosen by the concrete subclass type. Without a host nothing is drawn.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            var host = OutputElement.GetParent<BaseConnectionHost>();
            if (host == null)
            {
                if (this is DiagramHostConnectionElement)
                {
                    host = DiagramHostHelper.Resolve().GetHost();
                }
                else if (this is SequenceHostConnectionElement)
                {
                    host = SequenceHostHelper.Resolve().GetHost();
                }
            }

            if (host == null)
            {
                Logger.Instance.Error("Connection host could not be resolved.");
                return;
            }

            // A missing Path triggers a refresh of every connection on the host and a
            // load-finished message. If Path is still null afterwards, the render logs and stops.
            if (Path == null)
            {
                host.RefreshConnections(host.Connections, null, true);
                Messager.Instance.Publish(new DiagramLoadFinishedMessage(host.Channel, host.DriveNode));
                if (Path == null)
                {
                    Logger.Instance.Error("Connection path could not be calculated.");
                    return;
                }
            }

            #region Debug

            // When the path has no points, markers are drawn here, before the early return that
            // follows if GetPoints also yields nothing.
            if (IsDebugPointsDrawn && !Path.PathPoints.Any())
            {
                var factory = ConnectionFactory as DiagramHostConnectionFactory;
                if (factory != null)
                {
                    factory.Pathfinder.DrawDebugMarkers(drawingContext);
                }
            }

            #endregion Debug

            Brush wireBrush = GetWireBrush();
            var thickness = GetThickness();
            // Materialized once because the loop indexes into it and checks its count.
            List<Point> points = GetPoints().ToList();

            if (!points.Any())
            {
                return;
            }

            Pen wirePen = new Pen(wireBrush, thickness);
            // The hit-test stroke is 12 units wider than the wire. For example, thickness 2 gives
            // a 14-wide clickable band, 7 on each side of the centreline.
            Pen hitTestPen = new Pen(Brushes.Transparent, thickness + 12);

            Point prevPoint = points[0];

            PathFigure pathSegment = new PathFigure();
            pathSegment.StartPoint = prevPoint;
            pathSegment.IsClosed = false;

            PathFigure hitTestSegment = new PathFigure();
            hitTestSegment.StartPoint = prevPoint;
            hitTestSegment.IsClosed = false;

            for (int i = 1; i < points.Count; i++)
            {
                Point currentPoint = points[i];
                Point nextPoint;
                // For the last point nextPoint repeats the current point, so the marker and
                // crossing checks see no further segment.
                if (i != points.Count - 1)
                {
                    nextPoint = points[i + 1];
                }
                else
                {
                    nextPoint = points[i];
                }

                // A point closer than 3 units to the last drawn point is skipped and prevPoint
                // stays put. For example, (11,11) after (10,10) is about 1.41 away. If the last
                // point is skipped, its ending arrow is skipped too.
                if (currentPoint.DistanceTo(prevPoint) < 3)
                {
                    continue;
                }

                hitTestSegment.Segments.Add(new LineSegment(currentPoint, true));

                // At a crossing the line stops 3 units short of the point and hops over it;
                // prevPoint becomes the far end of the hop, not the crossing point.
                if (CrossingInfos.Keys.Contains(currentPoint))
                {
                    var crossingStatus = CrossingInfos[currentPoint];
                    prevPoint = DrawCrossing(crossingStatus, currentPoint, prevPoint, nextPoint, pathSegment);
                }
                else
                {
                    pathSegment.Segments.Add(new LineSegment(currentPoint, true));

                    // The marker is drawn as an outline only, because no fill brush is passed.
                    if (ConnectionFactory.ArrowPositions.Contains(currentPoint))
                    {
                        var arrowGeometry = CreateEndingArrowGeometry(currentPoint, prevPoint, nextPoint);
                        if (arrowGeometry != null)
                        {
                            var arrowPathGeometry = new PathGeometry();
                            arrowPathGeometry.AddGeometry(arrowGeometry);
                            drawingContext.DrawGeometry(null, wirePen, arrowPathGeometry);
                        }
                    }

                    prevPoint = currentPoint;
                }

                // The ending arrow uses the raw previous point rather than prevPoint, so a hop or
                // a skipped point just before the end does not change its direction.
                if (i == points.Count - 1)
                {
                    prevPoint = points[i - 1];
                    var endingArrowGeometry = GetEndingArrowGeometry(prevPoint, currentPoint);
                    if (endingArrowGeometry != null)
                    {
                        var endingPathGeometry = new PathGeometry();
                        endingPathGeometry.AddGeometry(endingArrowGeometry);
                        drawingContext.DrawGeometry(wireBrush, wirePen, endingPathGeometry);
                    }
                }
            }

            // Drawn before the wire so the transparent band sits underneath it and still takes
            // mouse hits.
            drawingContext.DrawGeometry(null, hitTestPen, new PathGeometry(new List<PathFigure> { hitTestSegment }));
            drawingContext.DrawGeometry(null, wirePen, new PathGeometry(new List<PathFigure> { pathSegment }));

            if (IsDebugPointsDrawn)
            {
                var factory = ConnectionFactory as DiagramHostConnectionFactory;
                if (factory != null)
                {
                    factory.Pathfinder.DrawDebugMarkers(drawingContext);
                }
            }
        }

        private void DrawPathfinder(DrawingContext drawingContext)
        {
            Action<Path> act = path =>
            {
                int hashcode = path.GetHashCode();
                var brush = new SolidColorBrush(Color.FromArgb(255, (byte)(hashcode & 0xFF000), (byte)(hashcode & 0x3FC0), (byte)(hashcode & 0xFF)));

                path.PathPoints.ForEach(point =>
                {
                    drawingContext.DrawEllipse(brush, null, new Point(point.X - 2, point.Y - 2), 2, 2);
                });
            };
            ConnectionFactory.Host.Connections.Select(x => x.Path).ToList().ForEach(act);
        }

        /// <summary>
        /// Chooses a marker orientation from the incoming direction, but only when prevPoint and
        /// nextPoint lie on the same horizontal or vertical line within 0.2, meaning the wire runs
        /// straight through currentPoint. At a corner it returns null and no marker is drawn. For
        /// example, prev (0,5), current (10,5), next (20,5) matches the first case. Each shape is
        /// translated to sit relative to currentPoint.
        /// </summary>
        private static Geometry CreateEndingArrowGeometry(Point currentPoint, Point prevPoint, Point nextPoint)
        {
            if (prevPoint.X < currentPoint.X && Math.Abs(prevPoint.Y - nextPoint.Y) < 0.2)
            {
                PathGeometry arrowGeometry = new PathGeometry();
                arrowGeometry.Transform = new TranslateTransform(currentPoint.X - 6, currentPoint.Y - 3);
                arrowGeometry.AddGeometry(Geometry.Parse("M 0,0 L -3,6 6,3 -3,-3 0,0"));
                return arrowGeometry;
            }
            if (prevPoint.X > currentPoint.X && Math.Abs(prevPoint.Y - nextPoint.Y) < 0.2)
            {
                PathGeometry arrowGeometry = new PathGeometry();
                arrowGeometry.Transform = new TranslateTransform(currentPoint.X, currentPoint.Y - 3);
                arrowGeometry.AddGeometry(Geometry.Parse("M 0,0 L -3,3 0,-6 3,3 0,0"));
                return arrowGeometry;
            }
            if (prevPoint.Y < currentPoint.Y && Math.Abs(prevPoint.X - nextPoint.X) < 0.2)
            {
                PathGeometry arrowGeometry = new PathGeometry();
                arrowGeometry.Transform = new TranslateTransform(currentPoint.X - 3, currentPoint.Y - 6);
                arrowGeometry.AddGeometry(Geometry.Parse("M 0,0 L 3,-3 -6,3 3,6 0,0"));
                return arrowGeometry;
            }
            if (prevPoint.Y > currentPoint.Y && Math.Abs(prevPoint.X - nextPoint.X) < 0.2)
            {
                PathGeometry arrowGeometry = new PathGeometry();
                arrowGeometry.Transform = new TranslateTransform(currentPoint.X - 3, currentPoint.Y);
                arrowGeometry.AddGeometry(Geometry.Parse("M 0,0 L -6,-3 3,0 -6,3 0,0"));
                return arrowGeometry;
            }
            return null;
        }

        /// <summary>
        /// Horizontal status gets a left/right hop; any other status gets an up/down hop.
        /// </summary>
        private Point DrawCrossing(CrossingStatus crossingStatus, Point crossingPoint, Point prevPoint, Point nextPoint, PathFigure crossingFigure)
        {
            if (crossingStatus == CrossingStatus.Horizontal)
            {
                return DrawHorizontalCrossing(crossingPoint, crossingFigure, nextPoint, prevPoint);
            }
            return DrawVerticalCrossing(crossingPoint, crossingFigure, nextPoint, prevPoint);
        }

        /// <summary>
        /// Hop on a vertical run: the line ends 3 units before the crossing, then a radius-3 arc
        /// jumps to 3 units past it. The direction comes from comparing nextPoint.Y with
        /// prevPoint.Y. For example, prev y 0 and next y 20 with the crossing at y 10 draws to y 7,
        /// arcs to y 13, and returns y 13 as the new start.
        /// </summary>
        private Point DrawVerticalCrossing(Point crossingPoint, PathFigure crossingFigure, Point nextPoint, Point prevPoint)
        {
            Point upperPoint = new Point(crossingPoint.X, crossingPoint.Y - 3);
            Point lowerPoint = new Point(crossingPoint.X, crossingPoint.Y + 3);
            Size cornerSize = new Size(3, 3);

            if (nextPoint.Y > prevPoint.Y)
            {
                crossingFigure.Segments.Add(new LineSegment(upperPoint, true));
                crossingFigure.Segments.Add(new ArcSegment(lowerPoint, cornerSize, 90, true, SweepDirection.Clockwise, true)); // round border
                return lowerPoint;
            }

            crossingFigure.Segments.Add(new LineSegment(lowerPoint, true));
            crossingFigure.Segments.Add(new ArcSegment(upperPoint, cornerSize, 90, true, SweepDirection.Counterclockwise, true)); // round border
            return upperPoint;
        }

        /// <summary>
        /// Mirror of the vertical hop on the X axis. With the crossing at x 10 and the wire moving
        /// right, it draws to x 7, arcs to x 13, and returns x 13; moving left, it draws to x 13
        /// and arcs back to x 7.
        /// </summary>
        private static Point DrawHorizontalCrossing(Point crossingPoint, PathFigure crossingFigure, Point nextPoint, Point prevPoint)
        {
            Point leftPoint = new Point(crossingPoint.X - 3, crossingPoint.Y);
            Point rightPoint = new Point(crossingPoint.X + 3, crossingPoint.Y);
            Size cornerSize = new Size(3, 3);

            if (nextPoint.X > prevPoint.X)
            {
                crossingFigure.Segments.Add(new LineSegment(leftPoint, true));
                crossingFigure.Segments.Add(new ArcSegment(rightPoint, cornerSize, 90, true, SweepDirection.Clockwise, true)); // round border
                return rightPoint;
            }

            crossingFigure.Segments.Add(new LineSegment(rightPoint, true));
            crossingFigure.Segments.Add(new ArcSegment(leftPoint, cornerSize, 90, true, SweepDirection.Counterclockwise, true)); // round border
            return leftPoint;
        }
    }
}
