/*
 * Draws a boolean diagram output as a closed arrow-shaped polygon with a notch cut into its left
 * edge, optionally labelled with its short name, and keeps a check box two-way bound to its Value.
 * The static constructor measures one BooleanIoElement and one instance of this class, and stores
 * their default sizes in shared static fields that the figure geometry and InitializeElement read.
 * OnRender goes through Render, which can also draw at an offset, and the fill, border and text
 * brushes are picked from named resources by IsSelected.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.Abstract.Primitives;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements;
using Dravevio.NextGenAP.Controls.Resources;
using Core.Lib.Extensions;

namespace Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs
{
    public class BooleanDiagramOutput : BaseDiagramOutputElement<bool>
    {
        /// <summary>
        /// Throwaway elements measured once by the static constructor only to read their default
        /// sizes.
        /// </summary>
        private static volatile BooleanIoElement _blockIoElement;
        private static volatile BooleanDiagramOutput _booleanDiagramOutput;
        /// <summary>
        /// Default size of the measured BooleanIoElement, used for the notch and as the base of
        /// this type's default size.
        /// </summary>
        private static Size _arrowSize;
        /// <summary>
        /// Default size of the measured instance of this type; it stays zero until the static
        /// constructor reaches its last step.
        /// </summary>
        private static Size _figureSize;
        internal readonly BooleanValueCheckBoxControl ValueCheckBox = new BooleanValueCheckBoxControl();

        /// <summary>
        /// The io element is measured first because InitializeElement reads _arrowSize, which must
        /// be set before the instance below is created and measured.
        /// </summary>
        static BooleanDiagramOutput()
        {
            if (_blockIoElement == null)
            {
                _blockIoElement = new BooleanIoElement();
                _blockIoElement.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                _blockIoElement.DetachBehaviors();
                _arrowSize = _blockIoElement.DefaultSize;
            }

            if (_booleanDiagramOutput == null)
            {
                _booleanDiagramOutput = new BooleanDiagramOutput();
                _booleanDiagramOutput.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                _booleanDiagramOutput.DetachBehaviors();
                _figureSize = _booleanDiagramOutput.DefaultSize;
            }
        }

        // Whether the static constructor has measured the default elements; false only while it runs, when the
        // boolean io element it measures must not build a diagram output placeholder (its shadow would enter this type again).
        internal static bool IsMeasured => _figureSize != default;

        public BooleanDiagramOutput()
        {
            ValueCheckBox.DataContext = this;

            // With this element as Source and TwoWay mode, toggling the check box writes back into
            // Value, and changes to Value update the box.
            var binding = new Binding(nameof(Value)) { Source = this, Mode = BindingMode.TwoWay };

            ValueCheckBox.SetBinding(ToggleButton.IsCheckedProperty, binding);
        }

        protected override void InitializeElement()
        {
            // For example, an arrow size of 10 x 8 gives a default size of 15 x 16.
            _defaultSize = new Size(_arrowSize.Width * 1.5, _arrowSize.Height * 2);
        }

        public static PathFigure GetFigure()
        {
            var size = _figureSize;
            var gapSize = _arrowSize;
            // Vertical inset of the notch. With a 15 x 16 figure and a 10 x 8 arrow, gap is (16 -
            // 8) / 2 - 0.5 = 3.5, so the left edge runs up from (0, 16) to (0, 12.5), in to the
            // notch tip at (3.33, 8), and back out to (0, 3.5).
            var gap = (size.Height - gapSize.Height) / 2 - 0.5;
            var pathFigure = new PathFigure();
            var points = new List<Point>
                             {
                                 new Point(0, 0),
                                 new Point(size.Width / 1.7, 0),
                                 new Point(size.Width, size.Height / 2),
                                 new Point(size.Width / 1.7, size.Height),
                                 new Point(0, size.Height),
                                 new Point(0, size.Height - gap),
                                 new Point(gapSize.Width / 3, size.Height / 2),
                                 new Point(0, gap)
                             };

            // The true argument makes every segment stroked, so the border pen draws the whole
            // outline.
            var polyLineSegment = new PolyLineSegment(points, true);
            pathFigure.Segments.Add(polyLineSegment);
            // Closing the figure joins the last point (0, gap) back to the origin.
            pathFigure.IsClosed = true;

            return pathFigure;
        }

        public override Brush FillBrush
        {
            get
            {
                return IsSelected ? FindResource("sys_codicolour_connector_arrowfill_sel") as Brush : FindResource("sys_codicolour_connector_arrowfill_unsel") as Brush;
            }
        }

        public override Brush BorderBrush
        {
            get
            {
                return IsSelected ? FindResource("sys_codicolour_element_highlight_border_sel") as Brush : FindResource("sys_codicolour_element_highlight_border_unsel") as Brush;
            }
        }

        /// <summary>
        /// Draws the figure with its top-left corner at (x, y). The Pop at the end undoes the
        /// pushed translation, so the two calls must stay paired.
        /// </summary>
        public void Render(DrawingContext drawingContext, double x, double y)
        {
            drawingContext.PushTransform(new TranslateTransform(x, y));

            const int fontSize = 11;

            var textColor = IsSelected ? FindResource("sys_codicolour_text_default_sel") as Brush : FindResource("sys_codicolour_text_default_unsel") as Brush;
            var figure = GetFigure();

            drawingContext.DrawGeometry(FillBrush, new Pen(BorderBrush, 1), new PathGeometry(new List<PathFigure> { figure }));

            var text = ShortName ?? string.Empty;
            // Long names are cut with an ellipsis. With a default width of 15 the limit is 2 * 15
            // / 3 + 4 = 14.
            var formattedText = new FormattedText(text, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, ResourceConstants.DefaultTypeface, fontSize, textColor, this.GetPixelsPerDip())
            {
                Trimming = TextTrimming.CharacterEllipsis,
                MaxTextWidth = 2 * DefaultSize.Width / 3 + 4
            };

            // Nothing is drawn for a blank name or any display mode other than Normal, even though
            // the formatted text is always built.
            if (!string.IsNullOrWhiteSpace(ShortName) && DisplayMode == IoDisplayMode.Normal)
            {
                // The text starts a third of the width in, minus 4, and is centred vertically on
                // the figure.
                drawingContext.DrawText(formattedText, new Point(DefaultSize.Width / 3 - 4, DefaultSize.Height / 2 - formattedText.Height / 2));
            }

            drawingContext.Pop();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Render(drawingContext, 0, 0);
        }

        /// <summary>
        /// Replaces the caller's figure with a freshly built one rather than changing the one
        /// passed in.
        /// </summary>
        public override void DrawDiagramOutputElement(ref PathFigure figure)
        {
            figure = GetFigure();
        }

        protected override BaseBlockIoElement GetMatchingBlockIoElementInternal()
        {
            // The matching block element gets this output's DisplayName.
            return new BooleanIoElement(DisplayName);
        }

        protected override Brush GetLabelBackgroundBrush()
        {
            return FindResource("sys_codicolour_connectorfield_background_default_unsel") as Brush;
        }

        protected override Brush GetLabelTextBoxBackgroundBrush()
        {
            return FindResource("sys_codicolour_connectorfield_background_focus_unsel") as Brush;
        }

        protected override Brush GetLabelForegroundBrush()
        {
            return FindResource("sys_codicolour_connectorfield_text_default_unsel") as Brush;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            var size = base.MeasureOverride(constraint);
            // The tooltip is cleared on every measure pass, after the base measure has run.
            ToolTip = null;

            return size;
        }
    }
}
