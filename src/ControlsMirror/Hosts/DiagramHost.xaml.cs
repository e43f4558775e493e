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

        public override void DeleteCommandExecute(object sender, ExecutedRoutedEventArgs e)
        {
            if (ParentSequenceState?.ParentSequenceElement == null)
            {
                Logger.Instance.Warning("Delete is not possible because no sequence element is assigned.");
                return;
            }

            if (ParentSequenceState.ParentSequenceElement.SelectedSequenceState == null)
            {
                return;
            }

            if (!ParentSequenceState.Equals(ParentSequenceState.ParentSequenceElement.SelectedSequenceState))
            {
                ParentSequenceState.ParentSequenceElement.SelectedSequenceState.DiagramHost?
                    .DeleteCommandExecute(sender, e);
                return;
            }

            var elementSelected = false;
            var modifiactionChanged = false;
            var connectionsDeleted = false;
            var sateTransitionFound = false;
            var blockConnections = new List<BaseConnectionElement>();
            var connections = new List<BaseConnectionElement>();

            foreach (var block in Children.OfType<BaseElement>().ToList())
            {
                switch (block)
                {
                    case BlockElement blockElement:
                    {
                        foreach (var ioPlaceholder in blockElement.InputPlaceholders)
                        {
                            if (ioPlaceholder.ConnectedIo == null) continue;
                            var blockIo = ioPlaceholder.ConnectedIo as BaseBlockIoElement;
                            if (blockIo == null) continue;
                            if (!blockIo.IsSelected) continue;

                            elementSelected = true;
                            if (!modifiactionChanged)
                            {
                                UndoRedo.Instance.SaveStateToUndoStack("Save current state", -1, -1);
                            }

                            blockConnections.AddRange(blockIo.DeleteElement(false, false));
                            connectionsDeleted = true;
                            ioPlaceholder.InvalidateVisual();
                            ioPlaceholder.UpdateLayout();
                            modifiactionChanged = true;
                        }

                        if (blockElement.ExecutionOutputPlaceholder?.ConnectedIo?.IsSelected == true)
                        {
                            elementSelected = true;
                        }

                        var blockOutputs = new List<BaseBlockIoElement>();
                        if (blockElement.ExecutionOutputPlaceholder != null)
                        {
                            blockOutputs.Add(blockElement.ExecutionOutputPlaceholder.ConnectedIo
                                as BaseBlockIoElement);
                        }

                        blockOutputs.AddRange(blockElement.GetAdditionalOutputs().Select(
                            x => x.ConnectedIo as BaseBlockIoElement));

                        foreach (var blockOutput in blockOutputs)
                        {
                            if (blockOutput == null) continue;
                            if (blockOutput.IsSelected)
                            {
                                elementSelected = true;
                            }

                            var element = blockOutput.DiagramOutputPlaceholder.ConnectedIo as BaseDiagramOutputElement;
                            if (element == null) continue;
                            if (!element.IsSelected &&
                                element.DisplaySourcePlaceholder?.ConnectedIo?.IsSelected != true)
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
                            Messager.Instance.Publish(new DiagramOutputListChangedMessage());
                            modifiactionChanged = true;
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

                            blockConnections.AddRange(blockElement.DeleteElement(false, out var connectionFound, false));
                            if (connectionFound)
                            {
                                sateTransitionFound = true;
                            }

                            connectionsDeleted = true;
                            modifiactionChanged = true;
                        }

                        SelectedElement = null;
                        blockElement.InvalidateVisual();
                        blockElement.UpdateLayout();
                        break;
                    }
                    case BaseBlockIoElement baseBlockIoElement when baseBlockIoElement.IsSelected:
                    {
                        elementSelected = true;
                        if (!modifiactionChanged)
                        {
                            UndoRedo.Instance.SaveStateToUndoStack("Save current state", -1, -1);
                        }

                        DeleteStandAloneIoElement(baseBlockIoElement, false);
                        modifiactionChanged = true;
                        break;
                    }
                }
            }

            if (!elementSelected &&
                !ParentSequenceState.ParentSequenceElement.SelectedSequenceState.Equals(
                    ParentSequenceState.ParentSequenceElement.InitialSequenceState))
            {
                Messager.Instance.Publish(new DeleteSequenceStateRequestMessage(
                    ParentSequenceState.ParentSequenceElement.UserDefinedSequenceStateName,
                    ParentSequenceState.ParentSequenceElement.SequenceElementName,
                    (SequenceStateElement)ParentSequenceState.ParentSequenceElement
                        .SelectedSequenceState));
                return;
            }

            UnselectAllIoElements();
            if (connectionsDeleted)
            {
                RefreshConnections(connections, blockConnections, false);
            }
            else
            {
                RefreshConnectionsWithoutRecalculation(Connections);
            }

            if (!sateTransitionFound)
            {
                return;
            }

            if (ParentSequenceState?.ParentSequenceElement == null)
            {
                return;
            }

            ParentSequenceState.ParentSequenceElement.RefreshConnections(
                ParentSequenceState.ParentSequenceElement.Connections, null, false);
        }

        #endregion

        internal void SelectElementsInRect(Rect rect)
        {
            UnselectAll();
            var elements = this.GetAllLogicalChildrenOfType<BaseElement>().ToList();
            var toBeSelected = elements.Where(b => rect.Contains(b.XPosition, b.YPosition)).ToList();
            var toUnselected = toBeSelected.Where(b => !(b is ISelectable)).ToList();
            var toUnselectedBlocktype = toBeSelected.Where(b => b.Parent != this).ToList();
            toBeSelected = toBeSelected.Except(toUnselected).ToList();
            toBeSelected = toBeSelected.Except(toUnselectedBlocktype).ToList();
            foreach (var item in toBeSelected)
            {
                var selectionAction = GetSelectionDelegate(item.GetType());
                if (selectionAction != null)
                {
                    selectionAction.Invoke((ISelectable)item);
                }
            }

            var newSelectedElement = toBeSelected.OfType<BlockElement>().FirstOrDefault();
            SelectedElement = newSelectedElement;
            RefreshConnectionsWithoutRecalculation(Connections);
        }

        public void ValidatePositionsOfBlocks()
        {
            var blocks = GetBlockElements().ToList();
            foreach (var block in blocks)
            {
                if (block.XPosition != 0)
                {
                    continue;
                }

                if (block.YPosition != 0)
                {
                    continue;
                }

                var nextPos = CalculateNextPosition(blocks);
                block.SetValue(Canvas.LeftProperty, nextPos.X);
                block.SetValue(Canvas.TopProperty, nextPos.Y);
            }
        }

        private Point CalculateNextPosition(List<BlockElement> blocks)
        {
            var nextY = 60;
            var nextX = 210;
            while (true)
            {
                if (!blocks.Any(b => b.XPosition >= nextX && b.XPosition < nextX + 200))
                {
                    break;
                }

                nextX += 270;
            }

            return new Point(nextX, nextY);
        }

        public void OnWorkModeChanged()
        {
            GetBlockElements().ToList().ForEach(iel => iel.WorkModeChanged());
            GetStandAloneIoElements().ToList().ForEach(iel => iel.WorkModeChanged());
            GetBlockIoElements().ForEach(iel => iel.WorkModeChanged());
            GetAllDiagramOutputElements().ToList().ForEach(iel => iel.WorkModeChanged());
            GetIoElements().ToList()
                .ForEach(iel => iel.WorkModeChanged());
        }
    }
}
