/*
 * Draws a numeric diagram output as a WPF element: an outline with a rounded right side and an arc
 * on its left edge. The outline is filled and bordered with brushes that change with selection,
 * and the short name is written inside. The static constructor measures one numeric block io
 * element and one instance of this type. The sizes it captures set every instance's default size
 * and the static outline built by GetFigure. Render draws the outline and label at a given offset,
 * OnRender and DrawDiagramOutputElement reuse it, and GetBounds places the element relative to its
 * parent block.
 */
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements;
using Dravevio.NextGenAP.Controls.Resources;
using Core.Lib.Extensions;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs
{
    public class NumericDiagramOutput : BaseDiagramOutputElement<double>
    {
        private static volatile NumericIoElement _defaultBlockIo;
        private static volatile NumericDiagramOutput _defaultSelf;
        private static Size defaultSelfSize, blocklessSelfSize;

        /// <summary>
        /// The block io element must be measured first, because the instance created next reads
        /// blocklessSelfSize in InitializeElement; in the other order that instance would get a
        /// zero default size.
        /// </summary>
        static NumericDiagramOutput()
        {
            // we have to measure such an IO elements without a block or with a small block and a lot of text but can't know the size so
            // we instanciate a block and use its dimensions (apart from height) so we are guaranteed a nice shaped diagram output.
            if (_defaultBlockIo == null)
            {
                (_defaultBlockIo = new NumericIoElement()).Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

                _defaultBlockIo.DetachBehaviors();

                blocklessSelfSize = _defaultBlockIo.DefaultSize;
            }

            if (_defaultSelf == null)
            {
                (_defaultSelf = new NumericDiagramOutput()).Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

                _defaultSelf.DetachBehaviors();

                defaultSelfSize = _defaultSelf.DefaultSize;
            }
        }

        // Whether the static constructor has measured the default elements; false only while it runs, when the
        // numeric io element it measures must not build a diagram output placeholder (its shadow would enter this type again).
        internal static bool IsMeasured => defaultSelfSize != default;

        public NumericDiagramOutput()
            : base()
        {
            InitializeElement();
        }
        protected override void InitializeElement()
        {
            // The default size keeps the block width and doubles the block height, so a 60 by 20
            // block io element gives 60 by 40.
            _defaultSize = new Size(blocklessSelfSize.Width, blocklessSelfSize.Height * 2);
        }

        /// <summary>
        /// The outline depends only on the static sizes captured by the static constructor, never
        /// on the instance's own size, so every instance gets the same shape.
        /// </summary>
        public static PathFigure GetFigure()
        {
            Size selfSize = defaultSelfSize, blockIoSize = blocklessSelfSize;
            // This is half the extra height minus half a pixel: a self height of 40 over a block
            // height of 20 gives 9.5.
            double borderRadius = ((selfSize.Height - blockIoSize.Height) / 2) - 0.5;

            var pathFigure = new PathFigure();

            pathFigure.Segments.Add(new LineSegment(new Point(0, 0), true));
            // The top edge stops at width / 1.7, and the clockwise arc from there down to the
            // bottom forms the rounded right side.
            pathFigure.Segments.Add(new LineSegment(new Point(selfSize.Width / 1.7, 0), true));
            pathFigure.Segments.Add(new ArcSegment(new Point(selfSize.Width / 1.7, selfSize.Height), new Size(selfSize.Width / 1.7, selfSize.Height / 2), 0, false, SweepDirection.Clockwise, true));
            pathFigure.Segments.Add(new LineSegment(new Point(selfSize.Width / 1.7, selfSize.Height), true));
            pathFigure.Segments.Add(new LineSegment(new Point(0, selfSize.Height), true));
            pathFigure.Segments.Add(new LineSegment(new Point(0, selfSize.Height - borderRadius), true));
            // The arc climbs the left edge from height minus borderRadius back up to borderRadius;
            // with the numbers above it runs from y 30.5 to 9.5, and closing the figure joins it
            // to the start.
            pathFigure.Segments.Add(new ArcSegment(new Point(0, borderRadius), new Size(blockIoSize.Width / 3, blockIoSize.Height / 2), 0, false, SweepDirection.Counterclockwise, true));

            pathFigure.IsClosed = true;

            return pathFigure;
        }

        public override Brush FillBrush
        {
            get
            {
                // When the resource is not a Brush, the as cast returns null instead of throwing.
                return IsSelected ? FindResource("DiagramIoFillBrushSelected") as Brush : FindResource("DiagramIoFillBrush") as Brush;
            }
        }

        public override Brush BorderBrush
        {
            get
            {
                return IsSelected ? FindResource("DiagramIoBorderBrushSelected") as Brush : FindResource("DiagramIoBorderBrush") as Brush;
            }
        }

        public void Render(DrawingContext drawingContext, double x, double y)
        {
            Brush foreground;
            string text;
            int emSize;
            PathFigure pathFigure;
            FormattedText formattedText;

            foreground = IsSelected ? this.FindResource("DiagramIoForegroundBrushSelected") as Brush : this.FindResource("DiagramIoForegroundBrush") as Brush;
            pathFigure = GetFigure();

            // Every drawing below is offset by (x, y), and the Pop at the end must stay paired
            // with this push.
            drawingContext.PushTransform(new TranslateTransform(x, y));
            drawingContext.DrawGeometry(FillBrush, new Pen(BorderBrush, 1), new PathGeometry(new List<PathFigure>() { pathFigure }));

            // The name is drawn only in parameter-name mode and only when it has visible
            // characters.
            if (!string.IsNullOrWhiteSpace(ShortName) && DisplayMode == IoDisplayMode.ParameterName)
            {
                emSize = 11;
                text = ShortName ?? string.Empty;

                formattedText = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, ResourceConstants.DefaultTypeface, emSize, foreground, this.GetPixelsPerDip());

                formattedText.Trimming = TextTrimming.CharacterEllipsis;
                // With a default width of 60, the text starts at x 22 and is trimmed with an
                // ellipsis beyond 44 units, then centred vertically.
                formattedText.MaxTextWidth = 2 * DefaultSize.Width / 3 + 4;

                drawingContext.DrawText(formattedText, new Point(DefaultSize.Width / 3 + 2, DefaultSize.Height / 2 - formattedText.Height / 2));
            }

            drawingContext.Pop();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Render(drawingContext, 0, 0);
        }

        public override void DrawDiagramOutputElement(ref PathFigure figure)
        {
            figure = GetFigure();
        }

        protected override BaseBlockIoElement GetMatchingBlockIoElementInternal()
        {
            // The block counterpart carries over this output's display name.
            return new NumericIoElement(DisplayName);
        }

        public override Rect GetBounds()
        {
            // X and Y are relative to the parent block, so they are added to its position; the
            // width gets 5 extra units, e.g. a block at (100, 50) with X 10, Y 5 and desired width
            // 60 gives a rect at (110, 55) that is 65 wide.
            return new Rect(DiagramOutputPlaceholder.ParentBlock.X + X, DiagramOutputPlaceholder.ParentBlock.Y + Y, DesiredSize.Width + 5, DesiredSize.Height);
        }

        protected override Brush GetLabelBackgroundBrush()
        {
            return FindResource("DiagramOutputLabelBackgroundBrush") as Brush;
        }

        protected override Brush GetLabelTextBoxBackgroundBrush()
        {
            return this.FindResource("DiagramOutputLabelTextBoxForegroundBrush") as Brush;
        }

        protected override Brush GetLabelForegroundBrush()
        {
            return FindResource("DiagramOutputLabelForegroundBrush") as Brush;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            var size = base.MeasureOverride(constraint);

            // The tooltip is cleared after every measure, so none stays on the element after
            // layout.
            ToolTip = null;

            return size;
        }
    }
}
