/*
 * A boolean diagram output drawn as a state-transition marker: an outline with a notched left edge
 * plus an inner arrow, with an optional "short name + order" label. All geometry is built from two
 * static sizes that the static constructor measures once from prototype elements, so every
 * instance draws the same shape regardless of its own layout. Its Order links it to a sequence
 * state. Setting ParentState copies that state's order. The add and remove methods find the host
 * state with the same Order and create or delete the connection from a given state to it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.Resources;
using Dravevio.NextGenAP.Controls.SequenceElements;
using Dravevio.NextGenAP.Core.BaseClasses;
using Core.Lib.Extensions;

namespace Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.BooleanDiagramOutputs
{
    public class StateTransitionDiagramOutput : BooleanDiagramOutput
    {
        #region Private Fields
        /// <summary>
        /// Prototype elements exist only to supply the reference sizes used by the geometry methods
        /// and InitializeElement.
        /// </summary>
        private static readonly BooleanIoElement DefaultElement;
        private static readonly StateTransitionDiagramOutput DefaultStateTransitionDiagramOutput;
        private static readonly Size DefaultElementSize;
        private static readonly Size DefaultStateElementSize;
        private SequenceStateElement _parentState;
        #endregion

        #region Constructors
        /// <summary>
        /// DefaultElementSize is assigned before the prototype output is built, so anything in its
        /// setup that reads it, such as InitializeElement, sees the measured value. Both prototypes
        /// are measured with unlimited space and then have their behaviors detached, since they
        /// serve only as size sources.
        /// </summary>
        static StateTransitionDiagramOutput()
        {
            DefaultElement = new BooleanIoElement();
            DefaultElement.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            DefaultElement.DetachBehaviors();
            DefaultElementSize = DefaultElement.DefaultSize;

            DefaultStateTransitionDiagramOutput = new StateTransitionDiagramOutput();
            DefaultStateTransitionDiagramOutput.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            DefaultStateTransitionDiagramOutput.DetachBehaviors();
            // With InitializeElement's scaling, a 40 x 20 boolean element gives a 60 x 40 state
            // element size.
            DefaultStateElementSize = DefaultStateTransitionDiagramOutput.DefaultSize;
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Assigning null keeps the current Order; a non-null state overwrites Order with the
        /// state's order.
        /// </summary>
        public SequenceStateElement ParentState
        {
            get
            {
                return _parentState;
            }

            set
            {
                _parentState = value;

                if(_parentState != null)
                {
                    Order = _parentState.Order;
                }
            }
        }

        protected override void InitializeElement()
        {
            // Example: a 40 x 20 default boolean size gives a 60 x 40 default size.
            _defaultSize = new Size(DefaultElementSize.Width * 1.5, DefaultElementSize.Height * 2);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Traces the rectangle clockwise from the top-left, then cuts an inward chevron into the
        /// left edge. With a 60 x 40 figure and a 40-wide target, the last points are (0,30),
        /// (13.3,20), (0,10). The figure is left open, so the gap between (0,10) and (0,0) closes
        /// only when filled.
        /// </summary>
        public PathFigure GetFigure()
        {
            var figureSize = DefaultStateElementSize;
            var targetSize = DefaultElementSize;
            var points = new List<Point>
                             {
                                 new Point(0,0),
                                 new Point(figureSize.Width, 0),
                                 new Point(figureSize.Width, figureSize.Height),
                                 new Point(0, figureSize.Height),
                                 new Point(0, figureSize.Height - 10), 
                                 new Point(targetSize.Width / 3, figureSize.Height / 2),
                                 new Point(0, 10), 
                             };

            var f = new PathFigure();
            f.Segments.Add(new PolyLineSegment(points, true));
            f.IsClosed = false;
            return f;
        }

        public static PathFigure GetInnerFigure()
        {
            var figureSize = DefaultStateElementSize;
            var targetSize = DefaultElementSize;
            // Example: (40 - 20) / 2 - 0.5 = 9.5, so the inner notch spans y 9.5 to 30.5, just
            // outside the shaft edges at 10 and 30.
            var arrowDisplacement = (figureSize.Height - targetSize.Height) / 2 - 0.5;
            // The shaft runs 10 px inside the top and bottom edges to x = width / 1.7, widens to 5
            // px for the head, and ends in a tip at the right middle. It then returns along the
            // left edge with the same notch tip as the outline.
            var points = new List<Point>
                             {
                                 new Point(0, 10),
                                 new Point(figureSize.Width / 1.7, 10),
                                 new Point(figureSize.Width / 1.7, 5), 
                                 new Point(figureSize.Width, figureSize.Height /2),
                                 new Point(figureSize.Width / 1.7, figureSize.Height - 5), 
                                 new Point(figureSize.Width / 1.7, figureSize.Height - 10),
                                 new Point(0, figureSize.Height - 10),
                                 new Point(0, figureSize.Height - arrowDisplacement),
                                 new Point(targetSize.Width / 3, figureSize.Height / 2), 
                                 new Point(0, arrowDisplacement),
                             };

            var f = new PathFigure();
            f.Segments.Add(new PolyLineSegment(points, true));
            f.IsClosed = false;
            return f;
        }

        /// <summary>
        /// Fill and border use the same resource pair, differing only by selection. FindResource
        /// throws if the key is absent.
        /// </summary>
        public override Brush FillBrush
        {
            get { return IsSelected ? FindResource("InOutElementBorderSelected") as Brush : FindResource("InOutElementBorder") as Brush; }
        }

        public override Brush BorderBrush
        {
            get { return IsSelected ? FindResource("InOutElementBorderSelected") as Brush : FindResource("InOutElementBorder") as Brush; }
        }

        /// <summary>
        /// The outline is filled with the border brush and the arrow with the inner brush, both
        /// with a zero-width pen. The background brush becomes the text colour.
        /// </summary>
        public void Render(DrawingContext drawingContext, double x, double y)
        {
            var backgroundBrush = IsSelected ? FindResource("InOutElementBackgroundSelected") as Brush : FindResource("InOutElementBackground") as Brush;
            var border = IsSelected ? FindResource("InOutElementBorderSelected") as Brush : FindResource("InOutElementBorder") as Brush;
            var innerBrush = IsSelected ? FindResource("InOutDiagramOutputElementBackgroundSelected") as Brush : FindResource("InOutDiagramOutputElementBackground") as Brush;
            var figure = GetFigure();
            var innerFigure = GetInnerFigure();

            // The translation offsets every following draw call by (x, y) until the matching Pop
            // below.
            drawingContext.PushTransform(new TranslateTransform(x, y));
            drawingContext.DrawGeometry(border, new Pen(BorderBrush, 0), new PathGeometry(new List<PathFigure> { figure }));
            drawingContext.DrawGeometry(innerBrush, new Pen(BorderBrush, 0), new PathGeometry(new List<PathFigure> { innerFigure }));

            if (!string.IsNullOrWhiteSpace(ShortName) && DisplayMode == IoDisplayMode.Detailed)
            {
                var fontSize = 11;

                // A non-positive order adds no digits, so ShortName "T" with Order 3 shows "T3"
                // and with Order 0 shows "T".
                var orderText = Order <= 0 ? string.Empty : Order.ToString(System.Globalization.CultureInfo.CurrentUICulture);
                var formattedText = new FormattedText(ShortName + orderText, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, ResourceConstants.DefaultTypeface, fontSize, backgroundBrush, this.GetPixelsPerDip())
                {
                    Trimming = TextTrimming.CharacterEllipsis
                };

                // For a 60-wide default size, the text may span 44 px starting at x 16, just left
                // of the notch tip, and is centred vertically. Longer text ends in an ellipsis.
                formattedText.MaxTextWidth = 2 * DefaultSize.Width / 3 + 4;

                drawingContext.DrawText(formattedText, new Point(DefaultSize.Width / 3 - 4, DefaultSize.Height / 2 - formattedText.Height / 2));
            }

            // Must stay paired with PushTransform, or later drawing on the same context stays
            // shifted.
            drawingContext.Pop();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Render(drawingContext, 0, 0);
        }

        /// <summary>
        /// Replaces the caller's figure with a freshly built outline; the incoming value is
        /// ignored.
        /// </summary>
        public void DrawDiagramOutputElement(ref PathFigure figure)
        {
            figure = this.GetFigure();
        }

        protected override BaseBlockIoElement GetMatchingBlockIoElementInternal()
        {
            return new BooleanIoElement(DisplayName);
        }

        protected override Brush GetLabelBackgroundBrush()
        {
            return FindResource("DiagramOutputBackground") as Brush;
        }

        protected override Brush GetLabelTextBoxBackgroundBrush()
        {
            return FindResource("DiagramOutputLabelTextBoxBackground") as Brush;
        }

        protected override Brush GetLabelForegroundBrush()
        {
            return FindResource("DiagramOutputForeground") as Brush;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            var size = base.MeasureOverride(constraint);
            // Cleared after every measure pass, so this output never keeps a tooltip that the base
            // measurement sets.
            ToolTip = null;
            return size;
        }

        /// <summary>
        /// Does nothing when the state or its host is missing. The target is the first host state
        /// whose Order equals this output's Order. The host is refreshed and remeasured only when
        /// AddConnection returns a connection.
        /// </summary>
        public void AddStateTransitionConnection(SequenceStateElement sequenceStateElement)
        {
            if(sequenceStateElement == null)
            {
                return;
            }

            if(sequenceStateElement.SequenceHost == null)
            {
                return;
            }

            var states = sequenceStateElement.SequenceHost.Items.OfType<SequenceStateElement>();
            var targetElement = states.FirstOrDefault(b => b.Order == Order);

            if(targetElement != null)
            {
                var connection = sequenceStateElement.SequenceHost.AddConnection(sequenceStateElement, targetElement);

                if(connection != null)
                {
                    sequenceStateElement.SequenceHost.RefreshConnections(sequenceStateElement.SequenceHost.Connections, null, false);
                    sequenceStateElement.SequenceHost.InvalidateMeasure();
                }
            }
        }

        /// <summary>
        /// Returns false when the state, host, target or connection is missing, or when the
        /// connection is still in use. It returns true only after the connection has been removed.
        /// Passing false for updateConnections skips the refresh and remeasure, so several removals
        /// can share one refresh.
        /// </summary>
        public bool RemoveStateTransitionConnection(SequenceStateElement sequenceStateElement, bool updateConnections = true)
        {
            if(sequenceStateElement == null)
            {
                return false;
            }

            if(sequenceStateElement.SequenceHost == null)
            {
                return false;
            }

            var states = sequenceStateElement.SequenceHost.Items.OfType<SequenceStateElement>();
            var targetElement = states.FirstOrDefault(b => b.Order == Order);

            if (targetElement == null)
            {
                return false;
            }

            var connection = sequenceStateElement.SequenceHost.GetConnection(sequenceStateElement,
                targetElement);

            if (connection == null)
            {
                return false;
            }

            bool isConnectionUnused = true;
            // Scans the diagram host rather than the sequence host. Any state-transition output
            // whose Order equals the target's order keeps the connection in place.
            foreach(var diagOut in sequenceStateElement.DiagramHost.GetAllDiagramOutputElements())
            {
                var stateTransition = diagOut as StateTransitionDiagramOutput;
                if(stateTransition == null)
                {
                    continue;
                }

                if(stateTransition.Order == targetElement.Order)
                {
                    isConnectionUnused = false;
                    break;
                }
            }

            if(isConnectionUnused)
            {
                sequenceStateElement.SequenceHost.Items.Remove(connection);

                if(updateConnections)
                {
                    sequenceStateElement.SequenceHost.RefreshConnections(sequenceStateElement.SequenceHost.Connections, null, false);
                    sequenceStateElement.SequenceHost.InvalidateMeasure();
                }
            }

            return isConnectionUnused;
        }

        #endregion

        #region Base Method Overrides
        /// <summary>
        /// Setting ParentState through the property also copies the state's Order onto the copy.
        /// The copy shares the same state reference instead of cloning it.
        /// </summary>
        public override BaseElement DeepCopy()
        {
            StateTransitionDiagramOutput stateTransitionDiagramOutput = base.DeepCopy() as StateTransitionDiagramOutput;
            if(stateTransitionDiagramOutput == null)
            {
                return null;
            }

            stateTransitionDiagramOutput.ParentState = ParentState;
            return stateTransitionDiagramOutput;
        }
        #endregion
    }
}
