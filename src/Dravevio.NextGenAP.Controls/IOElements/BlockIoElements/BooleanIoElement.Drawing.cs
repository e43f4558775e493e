/*
 * Draws and lays out a boolean input or output element of a block diagram: an arrow-shaped
 * pentagon with its short name, a check box bound two-way to its value, and an optional value
 * inverter placed to its left. The inverter is created on first read of ValueInverter, and only
 * for a stand-alone input or for an output without a parent block. Measure widens the element by
 * the inverter's width plus 3. Arrange, the pivot point and the viewer placement all use that same
 * offset. Brushes come from resources chosen by selection state and by whether a short name is
 * set.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using System.Windows.Data;
using System.Linq;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Core;
using System.Windows.Media.TextFormatting;
using Dravevio.NextGenAP.Controls.BlockElements.IoPlaceholders;
using Dravevio.NextGenAP.Controls.Abstract.Primitives;
using Core.Lib.Extensions;
using Dravevio.NextGenAP.Controls.Resources;
using Dravevio.NextGenAP.Core.BaseClasses;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Dravevio.NextGenAP.Controls.Extensions;

namespace Dravevio.NextGenAP.Controls.IOElements.BlockIoElements
{
    public partial class BooleanIoElement : BaseBlockIoElement<bool>
    {
        /// <summary>
        /// Shared instance that the static GetFigure reads its default size from, since a static
        /// method has no instance of its own.
        /// </summary>
        private static BooleanIoElement _defaultIoElement = new BooleanIoElement();

        /// <summary>
        /// Check box used as the value viewer; the constructor binds its IsChecked two-way to
        /// Value.
        /// </summary>
        internal readonly BooleanValueCheckBoxControl BooleanValueEditor;

        private ValueInverter _valueInverter;
        public ValueInverter ValueInverter
        {
            get
            {
                // A cached inverter is returned first; until one exists, every read runs the
                // checks below again.
                if (_valueInverter != null)
                    return _valueInverter;

                if (Placeholder == null)
                    return _valueInverter;

                // Matches the input-typed BooleanOutputPlaceholder that ConvertsToStandAloneInput
                // installs.
                var isInputOfOutputPlaceholder = Placeholder.GetType() == typeof(BooleanOutputPlaceholder) && Placeholder.Type == BlockIoPlaceholderType.Input;
                // Apart from that case, an inverter is only created for an output placeholder with
                // no parent block; otherwise the still-null field is returned.
                if (!isInputOfOutputPlaceholder && (Placeholder.Type != BlockIoPlaceholderType.Output || Placeholder.ParentBlock != null))
                    return _valueInverter;

                _valueInverter = new ValueInverter();
                // Keeps the inverter's IsSelected in step with the element's.
                var b = new Binding(nameof(IsSelected)) { Source = this };
                _valueInverter.SetBinding(IsSelectedProperty, b);

                return _valueInverter;
            }
            protected set
            {
                _valueInverter = value;
            }
        }

        public BooleanIoElement()
        {
            Binding btnBinding;
            // TwoWay, so toggling the check box writes back to Value and not only the other way
            // round.
            btnBinding = new Binding(
                nameof(BaseBlockIoElement<bool>.Value))
            { Source = this, Mode = BindingMode.TwoWay };

            BooleanValueEditor = new BooleanValueCheckBoxControl();

            IsReadOnlyInDiagram = true;
            ToolTipService.SetPlacement(this, PlacementMode.Mouse);
            ToolTipService.SetShowDuration(this, 360000);
            ToolTipService.SetInitialShowDelay(this, 600);

            BooleanValueEditor.DataContext = this;
            ToolTipService.SetShowOnDisabled(this, true);
            BooleanValueEditor.SetBinding(ToggleButton.IsCheckedProperty, btnBinding);
            // This may leave DiagramOutputPlaceholder unset; see CreateDiagramOutputPlaceholder.
            CreateDiagramOutputPlaceholder();
        }

        /// <summary>
        /// Runs the name and short-name constructor first, then appends the groups.
        /// </summary>
        public BooleanIoElement(string name, string shortName, IEnumerable<Type> allowedIoGroups) : this(name, shortName) => AllowedIoGroups.AddRange(allowedIoGroups);

        protected override UIElement GetValueViewer() => BooleanValueEditor;

        protected override Size MeasureOverride(Size constraint)
        {
            var elementSize = base.MeasureOverride(constraint);

            if (ValueInverter != null)
            {
                // Removing before adding keeps the inverter a single child across repeated measure
                // passes and moves it to the end of the collection.
                InternalChildren.Remove(ValueInverter);
                InternalChildren.Add(ValueInverter);

                ValueInverter.Measure(constraint);
                // The inverter sits outside the shape with a 3-unit gap; for example, an inverter
                // 12 wide makes the element 15 wider.
                elementSize.Width += ValueInverter.InverterItemSize.Width + 3;
            }

            ToolTip = null;

            return elementSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {

            // The negative x places the inverter left of the element's own origin, using the same
            // 3-unit gap counted in MeasureOverride.
            if (ValueInverter != null)
                ValueInverter.Arrange(new Rect(-ValueInverter.DesiredSize.Width - 3, 0, ValueInverter.DesiredSize.Width, ValueInverter.DesiredSize.Height));

            return base.ArrangeOverride(arrangeBounds);
        }

        protected override void OnRender(DrawingContext drawingContext) => Render(drawingContext, 0, 0);

        public override void DrawInputPlaceholder(PathFigure figure, Point startPoint)
        {
            var phDrawingData = GetInputPlaceholderDrawingData(startPoint);

            // Appends the segments to the caller's figure instead of replacing it, so they
            // continue its outline.
            phDrawingData.PathSegments.ToList().ForEach(s => figure.Segments.Add(s));
        }

        public override PlaceholderDrawingData GetInputPlaceholderDrawingData(Point startPoint)
        {
            // The tip is one third of the default width. For a default size of 60x20 and a start Y
            // of 20, the segments run to (20, 10) and then (0, 0). X values are absolute and not
            // offset by startPoint.X.
            var widthOfPlaceholder = _defaultSize.Width / 3.0;
            var heightOfPlaceholder = _defaultSize.Height;

            var result = new PlaceholderDrawingData();
            result.StartingPoint = startPoint;
            result.BorderBrush = BorderBrush;

            PathSegmentCollection pathSegmentCollection = new PathSegmentCollection();
            pathSegmentCollection.Add(new LineSegment(new Point(widthOfPlaceholder, startPoint.Y - heightOfPlaceholder / 2.0), true));
            pathSegmentCollection.Add(new LineSegment(new Point(0, startPoint.Y - heightOfPlaceholder), true));
            result.PathSegments = pathSegmentCollection;

            return result;
        }

        public override void DrawBlockIoElement(ref PathFigure figure) => figure = GetFigure();

        /// <summary>
        /// Builds a rectangle two thirds wide ending in a point at mid-height. For a size of 60x30
        /// the points are (0,0), (40,0), (60,15), (40,30) and (0,30). The figure is closed back to
        /// the start.
        /// </summary>
        public static PathFigure GetFigure()
        {
            var size = _defaultIoElement.DefaultSize;

            var points = new List<Point>()
            {
                new Point(0, 0),
                new Point(2.0*size.Width/3.0, 0),
                new Point(size.Width, size.Height/2.0),
                new Point(2.0* size.Width/3.0, size.Height),
                new Point(0, size.Height)
            };

            var figure = new PathFigure();
            figure.Segments.Add(new PolyLineSegment(points, true));
            figure.IsClosed = true;
            return figure;
        }
        public override Brush FillBrush
        {
            get
            {
                // The selection colour applies only when a short name exists; without one, the
                // "taken" brush is shown even when the element is selected.
                if (IsSelected && !string.IsNullOrEmpty(ShortName))
                    return this.FindResource("CadSelectable") as Brush;

                if (string.IsNullOrEmpty(ShortName))
                {
                    return this.FindResource("CadInputPlaceTaken") as Brush;
                }
                else
                {
                    return this.FindResource("CadInputPlaceValid") as Brush;
                }
            }
        }
        public override Brush BorderBrush
        {
            get
            {
                if (IsSelected)
                    return this.FindResource("CadSelectableUnit") as Brush;

                return this.FindResource("CadInputPlaceValidUnit") as Brush;
            }
        }

        /// <summary>
        /// Draws the shape offset by (x, y); the transform pushed here must be matched by the Pop
        /// at the end.
        /// </summary>
        public void Render(DrawingContext drawingContext, double x, double y)
        {
            Brush foreground;
            PathFigure figure;

            if (IsSelected)
            {
                foreground = this.FindResource("CadSelectable") as Brush;
            }
            else
            {
                foreground = this.FindResource("CadInputPlaceValid") as Brush;
            }
            figure = GetFigure();

            drawingContext.PushTransform(new TranslateTransform(x, y));

            // The border is one unit thicker when selected.
            var borderThickness = IsSelected ? 3 : 2;
            drawingContext.DrawGeometry(FillBrush, new Pen(BorderBrush, borderThickness), new PathGeometry(new List<PathFigure>() { figure }));

            var useShortName = !string.IsNullOrWhiteSpace(ShortName);
            // Text is drawn only when the short name has visible characters and DisplayMode is at
            // its default value.
            if (useShortName && DisplayMode == default)
            {
                double fontSize = 11;
                // Long names are cut with an ellipsis to fit 2 units less than the default width.
                FormattedText text = new FormattedText(ShortName, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, ResourceConstants.DefaultTypeface, fontSize, foreground, this.GetPixelsPerDip())
                {
                    Trimming = TextTrimming.CharacterEllipsis,
                    MaxTextWidth = DefaultSize.Width - 2
                };

                // Starts 1 unit in from the left and is centred vertically on the default height.
                Point textPosition = new Point(1, DefaultSize.Height / 2.0 - text.Height / 2.0);

                drawingContext.DrawText(text, textPosition);
            }

            drawingContext.Pop();
        }

        protected override Brush GetLabelBackgroundBrush() => this.FindResource("CadInputPlaceValid") as Brush;

        protected override Brush GetLabelTextBoxBackgroundBrush() => this.FindResource("CadBackgroundApp") as Brush;

        protected override Brush GetLabelForegroundBrush() => this.FindResource("CadBackgroundApp") as Brush;

        public override void ConvertsToStandAloneInput()
        {
            // Replacing the placeholder can make the ValueInverter getter create an inverter on
            // its next read. An existing diagram output placeholder is reused and only re-pointed
            // to this element.
            Placeholder = new BooleanOutputPlaceholder();
            if (DiagramOutputPlaceholder == null)
                DiagramOutputPlaceholder = new BooleanDiagramOutputPlaceholder();
            DiagramOutputPlaceholder.ParentIoElement = this;
        }

        public override Point GetPivotPoint()
        {
            var point = base.GetPivotPoint();

            // Moves the pivot to the inverter's left edge so connections attach outside it.
            if (ValueInverter != null)
                return new Point(point.X - ValueInverter.DesiredSize.Width - 3, point.Y);

            return point;
        }

        public override BaseElement DeepCopy()
        {
            // Returns null when the base copy is not a BooleanIoElement.
            if (!(base.DeepCopy() is BooleanIoElement newB))
                return null;

            if (ValueInverter != null)
                newB.ValueInverter = ValueInverter.DeepCopy() as ValueInverter;

            return newB;
        }

        protected override void SetPrintMode(bool printModeValue)
        {
            base.SetPrintMode(printModeValue);

            // Print mode is forwarded so the inverter draws the same way as the element.
            if (ValueInverter != null)
                ValueInverter.IsPrintMode = printModeValue;
        }

        protected override void ArrangeViewer(UIElement element, Size arrangeBounds)
        {
            double marginToRemove;

            if (element == null)
            {
                return;
            }

            // Measured with unlimited space to get the viewer's natural size.
            element.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

            marginToRemove = 0;
            if (ValueInverter != null)
            {
                // The inverter's width and gap are excluded, so the viewer is positioned over the
                // shape alone.
                marginToRemove = ValueInverter.DesiredSize.Width + 3;
            }

            // Centres the viewer on one third of the shape's width, plus 1, and vertically. For
            // example, with a width of 75, a 12-wide inverter (margin 15) and a viewer 14 wide, x
            // = 60/3 − 7 + 1 = 14.
            element.Arrange(new Rect((DesiredSize.Width - marginToRemove) / 3.0 - element.DesiredSize.Width / 2.0 + 1, DesiredSize.Height / 2.0 - element.DesiredSize.Height / 2.0, element.DesiredSize.Width, element.DesiredSize.Height));
        }
    }
}
