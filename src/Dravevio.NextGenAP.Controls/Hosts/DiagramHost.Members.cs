using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.BlockElements;
using Dravevio.NextGenAP.Controls.Hosts.CustomAdorners;
using Dravevio.NextGenAP.Controls.Models;
using Dravevio.NextGenAP.Controls.SequenceElements;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Models;

namespace Dravevio.NextGenAP.Controls.Hosts
{
    public partial class DiagramHost
    {
        /// <summary>
        /// The sequence state the diagram belongs to.
        /// </summary>
        private SequenceStateElement _parentSequenceState;

        /// <summary>
        /// The zoom factor of the diagram.
        /// </summary>
        private double _diagramScale = 1.0;

        /// <summary>
        /// Whether a rubber band has just selected: the host's handler of the same mouse-up keeps that selection.
        /// </summary>
        private bool _isRubberBandSelection;

        /// <summary>
        /// Gets or sets whether the host is a copy of a diagram made for printing.
        /// </summary>
        public bool IsPrintCopy { get; set; }

        /// <summary>
        /// Zooms the diagram by <see cref="DiagramScale"/>, after setting it to 1 when <paramref name="setDefaultZoom"/> is set.
        /// </summary>
        public void ZoomToDefault(bool setDefaultZoom)
        {
            if (setDefaultZoom)
            {
                DiagramScale = 1.0;
            }

            // The scale goes into the layout transform, so the scroll viewer sees the scaled size:
            // a 400 by 300 diagram at scale 1.5 takes 600 by 450.
            LayoutTransform = new ScaleTransform(DiagramScale, DiagramScale);
        }

        /// <summary>
        /// Removes the connections whose ends are no longer on the diagram.
        /// </summary>
        public void TrimConnections()
        {
            // The matching connections are copied to a list first, so RemoveConnection does not
            // change the collection while it is being enumerated. A connection goes when either of
            // its ends has left the diagram.
            Connections.Where(c => !IsOnDiagram(c.OutputElement) || !IsOnDiagram(c.InputElement)).ToList().ForEach(RemoveConnection);
        }

        /// <summary>
        /// Lays the diagram out again, so that its size fits its elements.
        /// </summary>
        public void UpdateDiagramSizes()
        {
            // UpdateLayout alone may do nothing while the measure is still valid; invalidating it
            // first makes the size be computed now rather than on a later layout pass.
            InvalidateMeasure();
            UpdateLayout();
        }

        /// <summary>
        /// Lays the diagram out again and draws its connections anew.
        /// </summary>
        public void UpdateDiagram()
        {
            UpdateDiagramSizes();
            // Layout comes first so the connections are drawn between the ends' new positions.
            RefreshConnectionsWithoutRecalculation(Connections);
        }

        /// <summary>
        /// Hides the diagram while the diagram of another sequence state is maximized.
        /// </summary>
        public void SetVisibilityOnSequenceMode(bool isMaximized)
        {
            Visibility = isMaximized ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Joins the sequence states anew from their state transition outputs, e.g. after one of them was deleted.
        /// </summary>
        public void RecalculateSequence()
        {
            // A diagram outside a sequence state, or one whose state has no sequence host, has no
            // sequence to join.
            var sequenceHost = ParentSequenceState?.SequenceHost;
            if (sequenceHost == null)
            {
                return;
            }

            // The connections are restored before they are refreshed, so the refresh draws the
            // joined set.
            sequenceHost.RestoreConnections();
            sequenceHost.RefreshConnections(sequenceHost.Connections);
        }

        /// <summary>
        /// Connects an additional output of a block anew to the block's output, after laying the block out so that both
        /// are on it and the additional output has its place.
        /// </summary>
        public void ResetDynamicConnectionsBetween(BlockIoPlaceholder output, BlockIoPlaceholder additionalOutput)
        {
            // Laid out first so both placeholders have their current positions before the wire is
            // routed.
            UpdateLayout();
            // An existing connection is removed first, so the pair is never joined twice.
            var existing = GetConnection(output, additionalOutput);
            if (existing != null)
            {
                RemoveConnection(existing);
            }

            var connection = AddConnection(output, additionalOutput);
            // AddConnection may give null; then there is nothing to route or to queue.
            if (connection != null)
            {
                RefreshConnections(new List<BaseConnectionElement> { connection });
                // Before the host is loaded the block is not arranged yet: OnLoaded routes the wire again.
                if (!IsLoaded)
                {
                    ConnectionsWaitingRefresh.Add(connection);
                }
            }
        }

        /// <summary>
        /// Removes what the diagram draws for a placeholder that is about to go: its connections and those of its diagram output.
        /// </summary>
        public void RemoveInkCanvasElement(BlockIoPlaceholder placeholder)
        {
            RemoveConnections(placeholder);

            // Only block io elements carry a diagram output placeholder; other io elements leave
            // nothing more to remove.
            if (placeholder.IoElement is BaseBlockIoElement ioElement && ioElement.DiagramOutputPlaceholder != null)
            {
                RemoveConnections(ioElement.DiagramOutputPlaceholder);
            }
        }

        /// <summary>
        /// Gets whether <paramref name="element"/> fits <paramref name="target"/>: an io element fits an input placeholder
        /// of its type, a diagram output fits a block output it may be attached to.
        /// </summary>
        private bool CompatiblePlaceholders(BaseElement element, BaseElement target)
        {
            switch (target)
            {
                case BlockIoPlaceholder placeholder:
                    // IsSubclassOf is false for the type itself, so the exact type is checked
                    // first.
                    return placeholder.IoElementType == element.GetType() || element.GetType().IsSubclassOf(placeholder.IoElementType);
                // A block output only fits a diagram output element; every other pairing, and any
                // target that is neither, gives false.
                case BaseIoElement output when element is BaseDiagramOutputElement diagramOutput:
                    return diagramOutput.IsValidForBlockOutput(output);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Squared distance keeps the order of distances without a square root: from (0,0) to (3,4)
        /// it is 25, not 5.
        /// </summary>
        private static double GetSquareDistance(Point first, Point second)
        {
            return (first - second).LengthSquared;
        }

        /// <summary>
        /// Gets the size of the diagram for printing: all its elements and connections.
        /// </summary>
        private Size PrintModeDesired()
        {
            // Starting at 0 means an empty diagram still gets a 10 by 10 size.
            double x = 0;
            double y = 0;

            DeterminePosition(ref x, ref y);
            DeterminePositionForStandAloneElements(ref x, ref y);

            // Connections may route beyond the elements, so their farthest points can widen the
            // size too.
            if (Connections.Any())
            {
                x = Math.Max(x, FindBiggestX(Connections));
                y = Math.Max(y, FindBiggestY(Connections));
            }

            // A margin of 10 on the right and bottom: a farthest point at (300, 200) gives 310 by
            // 210.
            return new Size(x + 10, y + 10);
        }

        /// <summary>
        /// Gets the placeholders the connections of a block or a stand-alone io element may end at, in an order a copy of
        /// it shares; null where it has none.
        /// </summary>
        private static IEnumerable<BlockIoPlaceholder> GetConnectionEnds(BaseElement element)
        {
            if (element is BaseBlockIoElement ioElement)
            {
                // The diagram output placeholder may be null; it is kept so every io element
                // yields two entries.
                return new[] { ioElement.Placeholder, ioElement.DiagramOutputPlaceholder };
            }

            // Anything that is neither a block io element nor a block throws here on the cast.
            var block = (BlockElement)element;
            // Inputs, then the output, then the additional outputs, each followed by its io
            // element's diagram output placeholder or null. The nulls keep the entries of the
            // original and its copy matched one to one.
            return block.InputPlaceholders.Append(block.OutputPlaceholder).Concat(block.GetAdditionalOutputs())
                .SelectMany(p => new[] { p, (p?.IoElement as BaseBlockIoElement)?.DiagramOutputPlaceholder });
        }

        /// <summary>
        /// Shows the selected block in the element inspector; with no block selected (null), the inspector publishes its
        /// "not found" document.
        /// </summary>
        private void DetermineSelectionInspectorVisibility(BlockElement block)
        {
            // The description is requested only when another block is inspected, so selecting the
            // same block again does not fetch it anew.
            if (block != ElementInspector.InspectedElement)
            {
                ElementInspector.GetDescription(block);
            }

            ElementInspector.InspectedElement = block;
        }

        /// <summary>
        /// Makes the sequence state of the clicked diagram the selected and active state of its sequence chart.
        /// </summary>
        private void OnSequenceStateMouseUp(SequenceStateElement state, object sender, MouseButtonEventArgs e)
        {
            var sequenceHost = state.SequenceHost;
            if (sequenceHost == null)
            {
                return;
            }

            // Selected first, then made active.
            sequenceHost.SelectSequenceState(state);
            sequenceHost.ActiveSequenceState = state;
        }

        /// <summary>
        /// Restores a maximized diagram when it goes.
        /// </summary>
        private void OnHostMinimized()
        {
            IsMaximized = false;
        }

        /// <summary>
        /// Keeps the maximize button in the visible corner of the scroll viewer while it scrolls.
        /// </summary>
        private void AdaptHostPositionsToScrollPosition()
        {
            var scrollViewer = this.GetParent<ScrollViewer>();
            if (scrollViewer == null)
            {
                return;
            }

            // Removing before adding keeps a single handler however often this runs.
            scrollViewer.ScrollChanged -= OnScrollChanged;
            scrollViewer.ScrollChanged += OnScrollChanged;
        }

        private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            CanvasButtonsAdorner.Refresh(this);
        }

        /// <summary>
        /// Scrolls the selected element into view.
        /// </summary>
        private void ScreenScroll()
        {
            SelectedElement?.BringIntoView();
        }

        /// <summary>
        /// Makes the sequence state of the loaded diagram the selected and active state.
        /// </summary>
        private void UpdateSeqStateSelection()
        {
            if (ParentSequenceState != null)
            {
                // Null event args are passed: the handler does not read them.
                OnSequenceStateMouseUp(ParentSequenceState, this, null);
            }
        }

        /// <summary>
        /// Lets the diagram fill at least the viewport of its scroll viewer.
        /// </summary>
        private void AdjustMinSize()
        {
            var scrollViewer = this.GetParent<ScrollViewer>();
            if (scrollViewer == null)
            {
                return;
            }

            // Before the scroll viewer is laid out its viewport is 0, which sets no minimum.
            MinWidth = scrollViewer.ViewportWidth;
            MinHeight = scrollViewer.ViewportHeight;
        }

        /// <summary>
        /// Adds the adorners that show where dragged io elements and diagram outputs may be dropped.
        /// </summary>
        private void AdaptDropTargetPlaceholderState()
        {
            IoElementPositionsAdorner.Initialize(this);
            DiagramOutputPositionsAdorner.Initialize(this);
        }

        /// <summary>
        /// Draws a diagram in print mode on white, with its elements in print mode.
        /// </summary>
        private void AdjustHostIfInPrintMode()
        {
            if (!IsPrintMode)
            {
                return;
            }

            Background = Brushes.White;
            RecalculateConnections();
        }

        /// <summary>
        /// Gets whether <paramref name="end"/>, an end of a connection, is on the diagram: a placeholder of one of its
        /// blocks, or the placeholder of one of its stand-alone io elements.
        /// </summary>
        private bool IsOnDiagram(BaseElement end)
        {
            // Ends that are not placeholders must themselves be items of the diagram.
            if (!(end is BlockIoPlaceholder placeholder))
            {
                return Items.Contains(end);
            }

            // A placeholder of a block is on the diagram when its block is; one without a block
            // must belong to a stand-alone io element, as its placeholder or its diagram output
            // placeholder.
            return placeholder.ParentBlock != null
                ? Items.Contains(placeholder.ParentBlock)
                : GetStandAloneIoElements().Any(io => io.Placeholder == placeholder || io.DiagramOutputPlaceholder == placeholder);
        }
    }
}
