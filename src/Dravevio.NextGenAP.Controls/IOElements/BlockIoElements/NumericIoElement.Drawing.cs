/*
 * Draws a numeric block IO element as a closed outline: a rectangle whose right end is an
 * elliptical arc, plus an input placeholder shaped to the same curve. The static GetFigure builds
 * the outline from the DefaultSize of a shared static instance. OnRender passes the drawing to
 * Render, which fills and strokes that outline and, in narrow display mode, writes ShortName
 * inside it. The brushes come from named resources chosen by IsSelected, ShortName and
 * HeaderBrush. MeasureOverride attaches a tooltip only while the value viewer is a child, and
 * ConvertsToStandAloneInput replaces the placeholders.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Core.Lib.Extensions;

using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.BlockElements.IoPlaceholders;
using Dravevio.NextGenAP.Controls.Resources;
using Dravevio.NextGenAP.Core;
using Dravevio.NextGenAP.Core.BaseClasses;

namespace Dravevio.NextGenAP.Controls.IOElements.BlockIoElements
{
    /// <summary>
    /// Numeric Element
    /// </summary>
    public partial class NumericIoElement : BaseBlockIoElement<double>
    {
        /// <summary>
        /// A parameterless NumericIo element 
        /// </summary>
        private static NumericIoElement _sizeReference = new NumericIoElement();

        /// <summary>
        /// Initializes a new instance of the <see cref="NumericIoElement"/> class.
        /// </summary>
        public NumericIoElement()
        {
            // The viewer is set up first. CreateDiagramOutputPlaceholder then returns without a
            // placeholder while NumericDiagramOutput.IsMeasured is false.
            InitializeNumericValueViewer();
            CreateDiagramOutputPlaceholder();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NumericIoElement"/> class.
        /// </summary>
        public NumericIoElement(string name, string shortName, IEnumerable<Type> allowedIoGroups)
            : this(name, shortName)
        {
            // The chained constructors have already set DisplayName and ShortName by this point.
            // The groups are appended to any that are already present.
            AllowedIoGroups.AddRange(allowedIoGroups);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // Draws at the origin, since Render's offsets default to 0.
            Render(drawingContext);
        }

        /// <summary>
        /// Draws input placeholder
        /// </summary>
        /// <param name="figure">Figure to add figures data to</param>
        /// <param name="startPoint">The starting point of the path figure</param>
        public override void DrawInputPlaceholder(PathFigure figure, Point startPoint)
        {
            // Appends only the segments, so they continue from the figure's current end point. The
            // StartingPoint and BorderBrush in the drawing data are not used here.
            GetInputPlaceholderDrawingData(startPoint).PathSegments.ToList().ForEach(x => figure.Segments.Add(x));
        }

        /// <summary>
        /// Gets the drawing data needed to draw an input placeholder
        /// </summary>
        public override PlaceholderDrawingData GetInputPlaceholderDrawingData(Point startPoint)
        {
            // Same radii as the outline's arc in GetFigure. For a default size of 90x30 this gives
            // radii 30x15, and the arc ends 30 units above startPoint.
            var arcWidth = _defaultSize.Width / 3;
            var arcHeight = _defaultSize.Height;
            var placeholderDrawingData = new PlaceholderDrawingData();
            placeholderDrawingData.StartingPoint = startPoint;
            placeholderDrawingData.BorderBrush = BorderBrush;

            var segments = new PathSegmentCollection();
            // The rotation and large-arc flag match GetFigure's arc, but the end points are
            // reversed and the sweep is opposite. So this traces the same bulge, walked from
            // bottom to top.
            segments.Add(new ArcSegment(new Point(startPoint.X, startPoint.Y - arcHeight), new Size(arcWidth, arcHeight / 2), 90, true, System.Windows.Media.SweepDirection.Counterclockwise, true));
            placeholderDrawingData.PathSegments = segments;
            return placeholderDrawingData;
        }

        /// <summary>
        /// Draws the NumericIo element
        /// </summary>
        /// <param name="figure">The figure.</param>
        public override void DrawBlockIoElement(ref PathFigure figure)
        {
            // Replaces the caller's reference with a fresh figure, so any segments the passed
            // figure already held are dropped.
            figure = GetFigure();
        }

        /// <summary>
        /// Gets the figure.
        /// </summary>
        public static PathFigure GetFigure()
        {
            // A static method has no instance, so the size is read from the shared static element.
            // For a size of 90x30 the path runs (0,0) to (60,0), arcs clockwise to (60,30), then
            // goes to (0,30).
            var defaultSize = _sizeReference.DefaultSize;
            PathFigure pathFigure = new PathFigure();
            pathFigure.Segments.Add(new LineSegment(new Point(0, 0), true));
            pathFigure.Segments.Add(new LineSegment(new Point(2 * defaultSize.Width / 3, 0), true));
            pathFigure.Segments.Add(new ArcSegment(new Point(2 * defaultSize.Width / 3, defaultSize.Height), new Size(defaultSize.Width / 3, defaultSize.Height / 2), 90, true, SweepDirection.Clockwise, true));
            pathFigure.Segments.Add(new LineSegment(new Point(0, defaultSize.Height), true));
            // Closing adds the left edge from (0,height) back to the start point.
            pathFigure.IsClosed = true;
            return pathFigure;
        }

        /// <summary>
        /// Gets the fill brush.
        /// </summary>
        /// <value>The fill brush.</value>
        public override Brush FillBrush
        {
            get
            {
                // The checks run in order, and an empty ShortName reaches the highlight background
                // whether or not the element is selected. FindResource throws if a key is missing.
                if (IsSelected && !String.IsNullOrEmpty(ShortName))
                {
                    return (Brush)FindResource("ProcessDataBlockElementSelectedBackground");
                }
                if (String.IsNullOrEmpty(ShortName))
                {
                    return (Brush)FindResource("ProcessDataBlockElementHighlightBackground");
                }
                return (Brush)FindResource("ProcessDataBlockElementBackground");
            }
        }

        /// <summary>
        /// Gets the border brush.
        /// </summary>
        /// <value>The border brush.</value>
        public override Brush BorderBrush => HeaderBrush ?? (IsSelected ? (Brush)FindResource("ProcessDataBlockElementSelectedArrow") : (Brush)FindResource("ProcessDataBlockElementArrow"));

        /// <summary>
        /// Render the block elt
        /// </summary>
        public void Render(DrawingContext drawingContext, double x = 0, double y = 0)
        {
            // Unlike BorderBrush, the text colour ignores HeaderBrush.
            var textBrush = IsSelected ? (Brush)FindResource("ProcessDataBlockElementSelectedArrow") : (Brush)FindResource("ProcessDataBlockElementArrow");

            var figure = GetFigure();

            // Every draw until the matching Pop is shifted by (x, y).
            drawingContext.PushTransform(new TranslateTransform(x, y));

            // A selected outline is drawn 3 units thick, otherwise 2.
            drawingContext.DrawGeometry(FillBrush, new Pen(BorderBrush, (IsSelected ? 3 : 2)), new PathGeometry(new List<PathFigure>() { figure }));

            // A whitespace-only ShortName is not empty for FillBrush, so it gets the normal fill
            // but no text.
            if (!string.IsNullOrWhiteSpace(ShortName) && DisplayMode == IoDisplayMode.Narrow)
            {
                var displayText = ShortName;

                var dt = new FormattedText(displayText, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                    ResourceConstants.DefaultTypeface, 11, textBrush, this.GetPixelsPerDip());

                dt.Trimming = TextTrimming.CharacterEllipsis;
                // The text starts at x=1, leaving one unit free on each side. For a width of 90
                // the limit is 88, and longer names end in an ellipsis.
                dt.MaxTextWidth = (DefaultSize.Width - 2);

                // Centres the text vertically: a height of 30 and a text height of 14 give y=8.
                var point = new Point(1, DefaultSize.Height / 2 - dt.Height / 2);
                drawingContext.DrawText(dt, point);
            }

            // Removes the translation pushed above, so later drawing on the context is not offset.
            drawingContext.Pop();
        }

        /// <summary>
        /// Gets the label background.
        /// </summary>
        protected override Brush GetLabelBackgroundBrush()
        {
            return (Brush)FindResource("ProcessDataBlockElementLabelBackground");
        }

        /// <summary>
        /// Gets the label text box background brush.
        /// </summary>
        protected override Brush GetLabelTextBoxBackgroundBrush()
        {
            return (Brush)FindResource("ProcessDataBlockElementLabelTextBoxBackground");
        }

        /// <summary>
        /// Gets the label foreground.
        /// </summary>
        protected override Brush GetLabelForegroundBrush()
        {
            return (Brush)FindResource("ProcessDataBlockElementLabelForeground");
        }

        public override void ConvertsToStandAloneInput()
        {
            // An existing diagram output placeholder, such as one made in the constructor, is
            // kept. In either case its ParentIoElement is pointed at this element.
            Placeholder = new NumericOutputPlaceholder();
            if (DiagramOutputPlaceholder == null)
            {
                DiagramOutputPlaceholder = new NumericDiagramOutputPlaceholder();
            }
            DiagramOutputPlaceholder.ParentIoElement = this;
        }

        /// <summary>
        /// Gets the value viewer
        /// </summary>
        protected override UIElement GetValueViewer()
        {
            // If the child is not a TextBlock, its colour is left unchanged but the box is still
            // returned.
            var textBlockElement = ValueViewBox.Child as TextBlock;
            if (textBlockElement != null)
            {
                // Highlight text goes with the highlight background that FillBrush uses when
                // ShortName is empty.
                textBlockElement.Foreground = string.IsNullOrEmpty(ShortName)
                    ? (Brush)FindResource("ProcessDataBlockElementHighlightText")
                    : (Brush)FindResource("ProcessDataBlockElementArrow");
            }

            return ValueViewBox;
        }

        protected override void ArrangeViewer(UIElement element, Size arrangeBounds)
        {
            // Ignores arrangeBounds and places the viewer at x=0 at its desired size, centred
            // vertically in this element's desired height. A null element arranges nothing.
            element?.Arrange(new Rect(0, (DesiredSize.Height / 2 - element.DesiredSize.Height / 2), element.DesiredSize.Width, element.DesiredSize.Height));
        }

        /// <summary>
        /// Creates and caches required draw info.
        /// </summary>
        /// <param name="constraint">Constrains the sizes</param>
        /// <returns>Returns the actual size</returns>
        protected override Size MeasureOverride(Size constraint)
        {
            // The tooltip is recomputed on every measure pass, so it follows whether the value
            // viewer is currently shown.
            Size retVal = base.MeasureOverride(constraint);

            // Can the Tool tip be Shown
            if (InternalChildren.Contains(ValueViewer))
            {
                ToolTip = CreateNumericToolTip();
            }
            else
            {
                ToolTip = null;
            }
            
            return retVal;
        }
    }
}
