/*
 * Implements deletion, rubber-band selection, default block placement and work-mode refresh for
 * the diagram canvas of one sequence state. A delete command that reaches a host other than the
 * selected state's host is passed on to the selected state's host. That host removes the selected
 * block inputs, diagram outputs, blocks and stand-alone io elements, saving one undo snapshot
 * before the first removal. The connections freed along the way are collected and passed to
 * RefreshConnections, and the sequence host redraws its own connections when a state transition
 * was removed. Delete with nothing selected instead sends a message asking for the whole sequence
 * state to be removed, unless it is the base program state.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.BlockElements;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.BooleanDiagramOutputs;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Models;
using Dravevio.NextGenAP.Controls.Messages.AppMessages;
using Dravevio.NextGenAP.Controls.SequenceElements;
using Dravevio.Tools.Common.Messaging;

namespace Dravevio.NextGenAP.Controls.Hosts
{
    public partial class DiagramHost : BaseConnectionHost
    {
        #region DeleteCommand

        /// <summary>
        /// Entry point of the Delete command. Deletion only works through the host of the currently
        /// selected sequence state, and an empty selection turns the command into a request to
        /// delete that state.
        /// </summary>
        public override void DeleteCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            if (ParentSequenceState?.SequenceHost == null)
            {
                Logger.Instance.Warning("Delete is not possible because no sequence element is assigned.");
                return;
            }

            if (ParentSequenceState.SequenceHost.SelectedSequenceState == null)
            {
                return;
            }

            // The command may arrive at any state's host, so it is forwarded to the selected
            // state's diagram and this host does nothing itself.
            if (!ParentSequenceState.Equals(ParentSequenceState.SequenceHost.SelectedSequenceState))
            {
                ParentSequenceState.SequenceHost.SelectedSequenceState.DiagramHost?
                    .DeleteCommandExecute(sender, e);
                return;
            }

            // elementSelected decides whether the selection or the whole state is deleted.
            // modifiactionChanged makes sure only one undo snapshot is saved per command.
            // connectionsDeleted and sateTransitionFound choose the refresh steps at the end.
            var elementSelected = false;
            var modifiactionChanged = false;
            var connectionsDeleted = false;
            var sateTransitionFound = false;
            var blockConnections = new List<BaseConnectionElement>();
            var connections = new List<BaseConnectionElement>();

            // The loop runs over a copy because the DeleteElement calls below can remove children
            // from the canvas while it runs.
            foreach (var block in Children.OfType<BaseElement>().ToList())
            {
                switch (block)
                {
                    case BlockElement blockElement:
                    {
                        foreach (var ioPlaceholder in blockElement.InputPlaceholders)
                        {
                            if (ioPlaceholder.IoElement == null) continue;
                            var blockIo = ioPlaceholder.IoElement as BaseBlockIoElement;
                            if (blockIo == null) continue;
                            if (!blockIo.IsSelected) continue;

                            elementSelected = true;
                            // The undo snapshot is taken before the first removal, so one undo
                            // restores everything this command deletes.
                            if (!modifiactionChanged)
                            {
                                UndoRedo.Instance.SaveStateToUndoStack("Save current state", -1, -1);
                            }

                            // The connections that belonged to the removed input are kept so that
                            // RefreshConnections can rebuild the routing afterwards.
                            blockConnections.AddRange(blockIo.DeleteElement(false, false));
                            connectionsDeleted = true;
                            ioPlaceholder.InvalidateVisual();
                            ioPlaceholder.UpdateLayout();
                            modifiactionChanged = true;
                        }

                        // A selected main output is not deleted here. It only counts as a
                        // selection, so Delete does not fall through to deleting the sequence
                        // state.
                        if (blockElement.OutputPlaceholder?.IoElement?.IsSelected == true)
                        {
                            elementSelected = true;
                        }

                        // The main output and any additional outputs are handled alike. Empty
                        // placeholders give null entries, which the loop skips.
                        var blockOutputs = new List<BaseBlockIoElement>();
                        if (blockElement.OutputPlaceholder != null)
                        {
                            blockOutputs.Add(blockElement.OutputPlaceholder.IoElement
                                as BaseBlockIoElement);
                        }

                        blockOutputs.AddRange(blockElement.GetAdditionalOutputs().Select(
                            x => x.IoElement as BaseBlockIoElement));

                        foreach (var blockOutput in blockOutputs)
                        {
                            if (blockOutput == null) continue;
                            if (blockOutput.IsSelected)
                            {
                                elementSelected = true;
                            }

                            var element = blockOutput.DiagramOutputPlaceholder.IoElement as BaseDiagramOutputElement;
                            if (element == null) continue;
                            // A diagram output is removed when it is selected itself or when the
                            // diagram output hanging from it is selected.
                            if (!element.IsSelected &&
                                element.DiagramOutputPlaceholder?.IoElement?.IsSelected != true)
                            {
                                continue;
                            }

                            elementSelected = true;
                            if (!modifiactionChanged)
                            {
                                UndoRedo.Instance.SaveStateToUndoStack("Save current state", -1, -1);
                            }

                            connections.AddRange(element.DeleteElement(false, false));
                            connectionsDeleted = true;
                            blockOutput.DiagramOutputPlaceholder.InvalidateVisual();
                            blockOutput.DiagramOutputPlaceholder.UpdateLayout();
                            // One list-changed message is published for each removed diagram
                            // output.
                            Messager.Instance.Publish(new DiagramOutputListChangedMessage());
                            modifiactionChanged = true;
                            // The type check is exact, so only a StateTransitionDiagramOutput
                            // itself, not a subclass, triggers the refresh of the sequence host's
                            // connections.
                            if (element.GetType() == typeof(StateTransitionDiagramOutput))
                            {
                                sateTransitionFound = true;
                            }
                        }

                        if (blockElement.IsSelected)
                        {
                            elementSelected = true;
                            if (!modifiactionChanged)
                            {
                                UndoRedo.Instance.SaveStateToUndoStack("Save current state", -1, -1);
                            }

                            // connectionFound reports a state-transition connection on the block,
                            // and this also requires the sequence host to redraw.
                            blockConnections.AddRange(blockElement.DeleteElement(false, out var connectionFound, false));
                            if (connectionFound)
                            {
                                sateTransitionFound = true;
                            }

                            connectionsDeleted = true;
                            modifiactionChanged = true;
                        }

                        // The selected element is cleared for every block visited, whether or not
                        // anything on it was deleted.
                        SelectedElement = null;
                        blockElement.InvalidateVisual();
                        blockElement.UpdateLayout();
                        break;
                    }
                    // Stand-alone io elements sit directly on the canvas. Their deletion sets
                    // modifiactionChanged but not connectionsDeleted, so they only lead to a
                    // redraw without recalculation.
                    case BaseBlockIoElement baseBlockIoElement when baseBlockIoElement.IsSelected:
                    {
                        elementSelected = true;
                        if (!modifiactionChanged)
                        {
                            UndoRedo.Instance.SaveStateToUndoStack("Save current state", -1, -1);
                        }

                        baseBlockIoElement.DeleteStandAloneInput(false);
                        modifiactionChanged = true;
                        break;
                    }
                }
            }

            // With nothing selected in a state other than the base program state, the command
            // means deleting the state itself. In the base state it only clears the io selection
            // and redraws.
            if (!elementSelected &&
                !ParentSequenceState.SequenceHost.SelectedSequenceState.Equals(
                    ParentSequenceState.SequenceHost.BaseProgramSequenceState))
            {
                Messager.Instance.Publish(new DeleteSequenceStateRequestMessage(
                    ParentSequenceState.SequenceHost.Channel,
                    ParentSequenceState.SequenceHost.DriveNode,
                    ParentSequenceState.SequenceHost
                        .SelectedSequenceState));
                return;
            }

            UnselectAllIoElements();
            // The connections are recalculated only when connections were removed, and the
            // collected lists tell RefreshConnections which ones went away.
            if (connectionsDeleted)
            {
                RefreshConnections(connections, blockConnections, false);
            }
            else
            {
                RefreshConnectionsWithoutRecalculation(Connections);
            }

            // The sequence host's connections are refreshed only after a state transition was
            // removed.
            if (!sateTransitionFound)
            {
                return;
            }

            if (ParentSequenceState?.SequenceHost == null)
            {
                return;
            }

            ParentSequenceState.SequenceHost.RefreshConnections(
                ParentSequenceState.SequenceHost.Connections, null, false);
        }

        #endregion

        /// <summary>
        /// Replaces the current selection with the canvas elements whose X,Y point lies inside
        /// rect. Elements that are not ISelectable are left out, and so are elements whose logical
        /// parent is not this host, such as io elements nested in blocks.
        /// </summary>
        internal void SelectElementsInRect(Rect rect)
        {
            UnselectAll();
            var elements = this.GetAllLogicalChildrenOfType<BaseElement>().ToList();
            var toBeSelected = elements.Where(b => rect.Contains(b.X, b.Y)).ToList();
            var toUnselected = toBeSelected.Where(b => !(b is ISelectable)).ToList();
            var toUnselectedBlocktype = toBeSelected.Where(b => b.Parent != this).ToList();
            toBeSelected = toBeSelected.Except(toUnselected).ToList();
            toBeSelected = toBeSelected.Except(toUnselectedBlocktype).ToList();
            foreach (var item in toBeSelected)
            {
                // Each element is selected through the delegate registered for its runtime type.
                // Types with no delegate stay unselected.
                var selectionAction = GetSelectionDelegate(item.GetType());
                if (selectionAction != null)
                {
                    selectionAction.Invoke((ISelectable)item);
                }
            }

            // The first block in the rectangle becomes SelectedElement, or null when the rectangle
            // holds no block.
            SelectedElement = toBeSelected.OfType<BlockElement>().FirstOrDefault();
            RefreshConnectionsWithoutRecalculation(Connections);
            // Marks that the current selection came from a rubber band rather than a click.
            _isRubberBandSelection = true;
        }

        /// <summary>
        /// Moves every block still at exactly (0,0) to the next free column. A block with either
        /// coordinate non-zero keeps its place.
        /// </summary>
        public void ValidatePositionsOfBlocks()
        {
            var blocks = GetBlockElements().ToList();
            foreach (var block in blocks)
            {
                if (block.X != 0)
                {
                    continue;
                }

                if (block.Y != 0)
                {
                    continue;
                }

                var nextPos = CalculateNextPosition(blocks);
                block.SetValue(Canvas.LeftProperty, nextPos.X);
                block.SetValue(Canvas.TopProperty, nextPos.Y);
            }
        }

        /// <summary>
        /// Finds the first column, starting at x=210 and stepping by 270, that has no block X in
        /// [x, x+200), and always uses y=60. With blocks at X 210 and 500, the column at 210 is
        /// taken, 480 is taken because 500 falls in [480,680), and the result is (750,60).
        /// </summary>
        private Point CalculateNextPosition(List<BlockElement> blocks)
        {
            var nextY = 60;
            var nextX = 210;
            while (true)
            {
                // Blocks at X 0 never fall in a tested range, so the blocks being placed do not
                // block a column.
                if (!blocks.Any(b => b.X >= nextX && b.X < nextX + 200))
                {
                    break;
                }

                nextX += 270;
            }

            return new Point(nextX, nextY);
        }

        // How the io elements show themselves in the work mode: values while the diagram is not edited, names while it is.
        internal IoDisplayMode WorkModeDisplayMode => WorkMode is ApWorkMode.Edit or ApWorkMode.Diagram ? IoDisplayMode.Normal : IoDisplayMode.Value;

        public void OnWorkModeChanged()
        {
            // The stand-alone io elements and the diagram outputs follow the work mode, as the blocks' io elements do.
            GetStandAloneIoElements().Concat<BaseIoElement>(GetAllDiagramOutputElements()).ToList().ForEach(io => io.DisplayMode = WorkModeDisplayMode);
            // After the display modes are set, each kind of element gets its own WorkModeChanged
            // call: blocks, stand-alone io, block io, diagram outputs and inputs.
            GetBlockElements().ToList().ForEach(iel => iel.WorkModeChanged());
            GetStandAloneIoElements().ToList().ForEach(iel => iel.WorkModeChanged());
            GetBlockIoElements().ForEach(iel => iel.WorkModeChanged());
            GetAllDiagramOutputElements().ToList().ForEach(iel => iel.WorkModeChanged());
            GetAllInputs().ToList()
                .ForEach(iel => iel.WorkModeChanged());
        }
    }
}
