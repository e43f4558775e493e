/*
 * Works out how far the diagram's blocks, their outputs, connections and stand-alone I/O elements
 * reach, so that the host can be arranged larger than the space it is offered and stay scrollable.
 * It also turns selection changes and mouse-up clicks into IsSelected flags, connection refreshes
 * and inspector updates. The extent methods only ever raise running maxima with Math.Max or
 * comparisons, so they can be combined without shrinking a result. OnMouseUp depends on
 * _isRubberBandSelection being set before the button is released, and it clears that flag on each
 * call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.BlockElements;
using Dravevio.NextGenAP.Controls.Components;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.Tools.Common.Localization;

namespace Dravevio.NextGenAP.Controls.Hosts
{
    public partial class DiagramHost
    {
        /// <summary>
        /// Raises the caller's maxX and maxY to cover every block and the output elements hanging
        /// off it. The values are passed by ref and only grow, so the caller chooses the starting
        /// values. Each block is measured with unbounded size so that DesiredSize holds its natural
        /// size before it is read.
        /// </summary>
        private void DeterminePosition(ref double maxX, ref double maxY)
        {
            foreach (BlockElement item in GetBlockElements().ToList())
            {
                item.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                maxX = Math.Max(maxX, item.X + item.DesiredSize.Width);
                maxY = Math.Max(maxY, item.Y + item.DesiredSize.Height);
                if (item.OutputPlaceholder == null || item.OutputPlaceholder.IoElement == null)
                {
                    continue;
                }
                BaseBlockIoElement ioElement = item.OutputPlaceholder.IoElement as BaseBlockIoElement;
                if (ioElement == null)
                {
                    continue;
                }
                // The block's own output element counts for one third of its width past the
                // block's right edge. For example, X=100, width 200 and an element 90 wide give
                // 100+200+30=330.
                maxX = Math.Max(maxX, item.X + item.DesiredSize.Width + ioElement.DesiredSize.Width * 1.0 / 3.0);
                if (ioElement.DiagramOutputPlaceholder != null && ioElement.DiagramOutputPlaceholder.IoElement != null)
                {
                    var linkedElement = ioElement.DiagramOutputPlaceholder.IoElement;
                    maxX = Math.Max(maxX, item.X + item.DesiredSize.Width + linkedElement.DesiredSize.Width);
                    if (linkedElement.IsEditMode)
                    {
                        maxX = Math.Max(maxX, item.X + item.DesiredSize.Width + linkedElement.DesiredSize.Width + linkedElement.GetLabelSize().Width);
                        // In edit mode the linked element sits vertically centred on the output
                        // element. Its display label height is then swapped for the taller edit
                        // label height to find where the label ends.
                        double bottom = item.Y + ioElement.Y + ioElement.DesiredSize.Height / 2.0 - linkedElement.DesiredSize.Height / 2.0 - linkedElement.GetDisplayLabelSize().Height + linkedElement.GetLabelSize().Height;
                        maxY = Math.Max(maxY, bottom);
                    }
                    else
                    {
                        // Outside edit mode the linked element or its label, whichever is wider,
                        // sets the right edge.
                        maxX = Math.Max(maxX, item.X + item.DesiredSize.Width + Math.Max(linkedElement.DesiredSize.Width, linkedElement.GetLabelSize().Width));
                    }
                }
                List<BlockIoPlaceholder> additionalOutputs = item.GetAdditionalOutputs().ToList();
                if (!additionalOutputs.Any())
                {
                    continue;
                }
                // Additional outputs are measured on their own and merged only through Math.Max,
                // so their zero starting values cannot lower the maxima already found.
                DeterminePositionForOutputsOnly(additionalOutputs, out double x, out double y);
                maxX = Math.Max(maxX, x);
                maxY = Math.Max(maxY, y);
            }
        }

        /// <summary>
        /// Does the same ref-based widening for I/O elements that belong to no block. In edit mode
        /// an element's label can reach lower than its own bottom.
        /// </summary>
        private void DeterminePositionForStandAloneElements(ref double maxX, ref double maxY)
        {
            foreach (BaseBlockIoElement standAloneIoElement in GetStandAloneIoElements())
            {
                standAloneIoElement.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                double right = standAloneIoElement.X + standAloneIoElement.DesiredSize.Width;
                if (right > maxX)
                {
                    maxX = right;
                }
                double bottom = standAloneIoElement.Y + standAloneIoElement.DesiredSize.Height;
                if (bottom > maxY)
                {
                    maxY = bottom;
                }
                if (!standAloneIoElement.IsEditMode)
                {
                    continue;
                }
                // Measures the edit label from the element's Y, with the display label height
                // replaced by the edit label height.
                bottom = standAloneIoElement.Y - standAloneIoElement.GetDisplayLabelSize().Height + standAloneIoElement.GetLabelSize().Height;
                if (bottom > maxY)
                {
                    maxY = bottom;
                }
            }
        }

        /// <summary>
        /// Placeholder coordinates are relative to their parent block, so the parent's X and Y are
        /// added to get diagram positions. The out values start at zero, so the result is never
        /// below 0.
        /// </summary>
        private void DeterminePositionForOutputsOnly(List<BlockIoPlaceholder> outputPlaceholders, out double maxX, out double maxY)
        {
            maxX = 0.0;
            maxY = 0.0;
            foreach (BlockIoPlaceholder outputPlaceholder in outputPlaceholders)
            {
                double right = outputPlaceholder.X + outputPlaceholder.ParentBlock.X;
                double bottom = outputPlaceholder.Y + outputPlaceholder.ParentBlock.Y;
                // A placeholder without an element is skipped, and its position adds nothing to
                // the maxima.
                if (outputPlaceholder.IoElement == null)
                {
                    continue;
                }
                if (outputPlaceholder.IoElement is BaseBlockIoElement baseBlockIoElement && baseBlockIoElement.DiagramOutputPlaceholder != null && baseBlockIoElement.DiagramOutputPlaceholder.IoElement != null)
                {
                    // Here the output element counts for two thirds of its width, unlike the one
                    // third used in DeterminePosition.
                    right += baseBlockIoElement.DesiredSize.Width * 2.0 / 3.0;
                    if (baseBlockIoElement.DiagramOutputPlaceholder.IoElement.IsEditMode)
                    {
                        right += baseBlockIoElement.DiagramOutputPlaceholder.IoElement.DesiredSize.Width + baseBlockIoElement.DiagramOutputPlaceholder.IoElement.GetLabelSize().Width;
                        // Only the last placeholder in the list gets the edit-label extension
                        // downward. Earlier ones keep the bottom given by the placeholder's own Y.
                        if (outputPlaceholder.Equals(outputPlaceholders.LastOrDefault()))
                        {
                            bottom += baseBlockIoElement.DesiredSize.Height / 2.0 - baseBlockIoElement.DiagramOutputPlaceholder.IoElement.DesiredSize.Height / 2.0 - baseBlockIoElement.DiagramOutputPlaceholder.IoElement.GetDisplayLabelSize().Height + baseBlockIoElement.DiagramOutputPlaceholder.IoElement.GetLabelSize().Height;
                        }
                    }
                    else
                    {
                        right += Math.Max(baseBlockIoElement.DiagramOutputPlaceholder.IoElement.DesiredSize.Width, baseBlockIoElement.DiagramOutputPlaceholder.IoElement.GetLabelSize().Width);
                        // Outside edit mode the bottom is pushed down by half the output element's
                        // height plus half the linked element's height.
                        bottom += baseBlockIoElement.DesiredSize.Height / 2.0 + baseBlockIoElement.DiagramOutputPlaceholder.IoElement.DesiredSize.Height / 2.0;
                    }
                }
                if (right > maxX)
                {
                    maxX = right;
                }
                if (bottom > maxY)
                {
                    maxY = bottom;
                }
            }
        }

        private Size GetMaxSize()
        {
            // DefaultIfEmpty makes Max return 0 when there are no connections, instead of throwing
            // on an empty sequence. Only each connection's Position is used, not its size.
            double maxX = Connections.OfType<BaseElement>().Select(elem => elem.Position.X).DefaultIfEmpty().Max();
            double maxY = Connections.OfType<BaseElement>().Select(elem => elem.Position.Y).DefaultIfEmpty().Max();
            List<BlockElement> blocks = GetBlockElements().ToList();
            // In pop-out mode input placeholders can stick out, so each one's offset plus its
            // parent block's position and full size is counted.
            if (blocks.Any(elem => elem.ConnectionModeType == ConnectionModeType.PopOut))
            {
                double inputsMaxX = blocks.SelectMany(elem => elem.InputPlaceholders).Select(line => line.X + line.ParentBlock.X + line.ParentBlock.DesiredSize.Width).DefaultIfEmpty().Max();
                double inputsMaxY = blocks.SelectMany(elem => elem.InputPlaceholders).Select(line => line.Y + line.ParentBlock.Y + line.ParentBlock.DesiredSize.Height).DefaultIfEmpty().Max();
                maxX = Math.Max(maxX, inputsMaxX);
                maxY = Math.Max(maxY, inputsMaxY);
            }
            // Adds a fixed 120-unit margin. A furthest point at (500, 300) gives (620, 420).
            return new Size(maxX + 120.0, maxY + 120.0);
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            base.ArrangeOverride(arrangeBounds);
            // Never returns less than the offered bounds. With bounds of 800×600 and a content
            // size of 620×900, the result is 800×900.
            return new Size(Math.Max(arrangeBounds.Width, GetMaxSize().Width), Math.Max(arrangeBounds.Height, GetMaxSize().Height));
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            foreach (ISelectable current in e.AddedItems.OfType<ISelectable>())
            {
                current.SetIsSelectedProperty(value: true);
                // A selected item that is not a BlockElement reaches the inspector check as null.
                DetermineSelectionInspectorVisibility(current as BlockElement);
            }
            // While Ctrl is held, deselected items keep their IsSelected flag, so a
            // multi-selection builds up.
            if (!Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
            {
                foreach (ISelectable removed in e.RemovedItems.OfType<ISelectable>())
                {
                    removed.SetIsSelectedProperty(value: false);
                }
            }
            base.OnSelectionChanged(e);
        }

        public void UpdateElementInspector()
        {
            DetermineSelectionInspectorVisibility(GetBlockElements().FirstOrDefault(p => p.IsSelected));
        }

        public void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A plain click clears the selection, but a rubber-band selection or a Ctrl-click
            // keeps it.
            if (!_isRubberBandSelection && !Keyboard.IsKeyDown(Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
            {
                UnselectAll();
            }
            CloseAllValueInverterLists();
            // After a rubber band, no click selection of the element under the mouse.
            OnSelectExecute onSelectExecute = _isRubberBandSelection ? null : GetSelectionDelegate(e.OriginalSource.GetType());
            // The non-selection handler is looked up even after a rubber band, so non-selectable
            // targets still react.
            OnNonSelectExecute onNonSelectExecute = GetNonSelectionDelegate(e.OriginalSource.GetType());
            // The flag is cleared before the handlers run, so the next click is treated as a
            // normal click.
            _isRubberBandSelection = false;
            if (onSelectExecute != null)
            {
                onSelectExecute((ISelectable)e.OriginalSource);
                // Selecting only redraws the connections, while the non-selection branch below
                // recalculates them through RefreshConnections.
                RefreshConnectionsWithoutRecalculation(Connections);
            }
            else if (onNonSelectExecute != null)
            {
                onNonSelectExecute((INonSelectable)e.OriginalSource);
                RefreshConnections(Connections, null, false);
            }
            else
            {
                RefreshConnectionsWithoutRecalculation(Connections);
            }
            // Runs after the handlers so the inspector reflects the first block that ends up
            // selected.
            UpdateElementInspector();
            // The event is passed to the sequence state only when the host itself raised it and a
            // parent sequence state exists.
            if (!(sender is DiagramHost) || ParentSequenceState == null)
            {
                return;
            }
            OnSequenceStateMouseUp(ParentSequenceState, sender, e);
        }
    }
}
