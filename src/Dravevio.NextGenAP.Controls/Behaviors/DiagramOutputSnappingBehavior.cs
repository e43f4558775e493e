/*
 * A WPF behavior on a diagram output element listens on the app-wide messenger for I/O element
 * drops and reacts only when the dropped element equals the one it is attached to. A drop onto a
 * diagram adds the output to the block slot that DiagramHostHelper recorded as the closest
 * available position and detaches it from its former slot. It then lays the block out again and
 * refreshes the affected connections. A drop onto the shelf deletes the output instead. Both paths
 * finish by publishing a DiagramOutputListChangedMessage.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.BlockElements;
using Dravevio.NextGenAP.Controls.Hosts;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.BooleanDiagramOutputs;
using Dravevio.NextGenAP.Controls.Messages.AppMessages;
using Dravevio.NextGenAP.Controls.Messages.ElementDroppedMessages;
using Dravevio.NextGenAP.Controls.SequenceElements;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Models;
using Dravevio.Tools.Common.Messaging;
using Core.Lib.BaseClass;

namespace Dravevio.NextGenAP.Controls.Behaviors
{
    public class DiagramOutputSnappingBehavior : System.Windows.Interactivity.Behavior<BaseDiagramOutputElement>
    {
        /// <summary>
        /// Holds the AssociatedObject captured in OnAttached; every handler compares incoming
        /// elements against it, so only the matching behavior acts.
        /// </summary>
        private BaseDiagramOutputElement sourceDiagramOutput;

        protected override void OnAttached()
        {
            Messager.Instance.Subscribe<NewIoElementDroppedMessage>(NewIoElementDropped);
            sourceDiagramOutput = AssociatedObject;
            Messager.Instance.Subscribe<ExistingIoElementDroppedMessage>(ExistingIoElementDropped);
            Messager.Instance.Subscribe<ExistingIoElementDroppedToShelfMessage>(ExistingIoElementDroppedToShelf);
        }

        protected override void OnDetaching()
        {
            // Each handler subscribed in OnAttached is removed here, so a detached behavior stops
            // reacting to drops.
            Messager.Instance.Unsubscribe<NewIoElementDroppedMessage>(NewIoElementDropped);
            Messager.Instance.Unsubscribe<ExistingIoElementDroppedToShelfMessage>(ExistingIoElementDroppedToShelf);
            Messager.Instance.Unsubscribe<ExistingIoElementDroppedMessage>(ExistingIoElementDropped);
        }

        public void ExistingIoElementDropped(ExistingIoElementDroppedMessage message)
        {
            var receivedElement = message.Element as BaseIoElement;

            // Messages about any other element are ignored, and a non-I/O element casts to null
            // and fails this check as well.
            if (!Equals(receivedElement, sourceDiagramOutput))
                return;

            // re-connect
            ConnectIoElementAndDiagramOutput(receivedElement, message.OriginalElement);
        }

        public void ExistingIoElementDroppedToShelf(ExistingIoElementDroppedToShelfMessage message)
        {
            var receivedElement = message.Element as BaseDiagramOutputElement;

            if (receivedElement == null)
                return;

            if (!Equals(receivedElement, sourceDiagramOutput))
                return;

            // The owning I/O element is read before DeleteElement so that it can be measured and
            // redrawn afterwards.
            UIElement oldIoElement = receivedElement.DiagramOutputPlaceholder.ParentIoElement;

            receivedElement.DeleteElement(true, true);
            oldIoElement.InvalidateMeasure();
            oldIoElement.InvalidateVisual();

            Messager.Instance.Publish(new DiagramOutputListChangedMessage());
        }

        public void NewIoElementDropped(NewIoElementDroppedMessage message)
        {
            var receivedElement = message.Element as BaseIoElement;

            if (!Equals(receivedElement, sourceDiagramOutput))
                return;

            ConnectIoElementAndDiagramOutput(receivedElement, message.OriginalElement);
        }

        /// <summary>
        /// The target slot comes from DiagramHostHelper's
        /// LastClosestAvailableDiagramOutputPosition, not from the message. The method returns
        /// without changes when either element is not a diagram output, no position is recorded, or
        /// the slot's type check fails.
        /// </summary>
        private void ConnectIoElementAndDiagramOutput(BaseIoElement sourceIo, BaseIoElement originalElement)
        {
            if (sourceIo == null)
                return;

            BaseDiagramOutputElement newDiagramOutput = sourceIo as BaseDiagramOutputElement;
            BaseDiagramOutputElement originalDiagramOutput = originalElement as BaseDiagramOutputElement;

            if (newDiagramOutput == null || originalDiagramOutput == null)
                return;

            var diagramHost = DiagramHostHelper.Resolve().GetHost();
            BlockIoPlaceholder lastClosestLocation = DiagramHostHelper.Resolve().LastClosestAvailableDiagramOutputPosition;

            if (lastClosestLocation == null)
                return;

            // IsSubclassOf is strict. For example, if IoElementType were BaseDiagramOutputElement,
            // a StateTransitionDiagramOutput would pass, but an element whose type is exactly
            // IoElementType would be rejected.
            if (!sourceIo.GetType().IsSubclassOf(lastClosestLocation.IoElementType))
                return;

            BaseBlockIoElement targetBlockIoElement = lastClosestLocation.ParentIoElement as BaseBlockIoElement;

            StateTransitionDiagramOutput stateTransitionDiagramOutput = newDiagramOutput as StateTransitionDiagramOutput;
            List<BaseConnectionElement> updatedConnections = new List<BaseConnectionElement>();

            try
            {
                if (targetBlockIoElement.Placeholder.ParentBlock != null)
                {
                    // Collects the parent block's diagram output slots: one under its main output
                    // and one per additional output. If the original element already sits in any
                    // of them, it was dropped on its own block and nothing changes.
                    List<BlockIoPlaceholder> possibleIoLocations = new List<BlockIoPlaceholder> { ((BaseBlockIoElement)targetBlockIoElement.Placeholder.ParentBlock.OutputPlaceholder.IoElement).DiagramOutputPlaceholder };
                    possibleIoLocations.AddRange(targetBlockIoElement.Placeholder.ParentBlock.GetAdditionalOutputs()
                                                                                                             .Select(x => ((BaseBlockIoElement)x.IoElement).DiagramOutputPlaceholder));
                    if (possibleIoLocations.Any(x => x.IoElement == originalElement))
                        return;

                    // Undo state is saved only after the same-block check, so a drop that changes
                    // nothing adds no undo entry.
                    UndoRedo.Instance.SaveStateToUndoStack("DiagramOutputSnappingBehavior.OnAttached", -1, -1);

                    // State transition outputs are added through AddStateTransitionOutput and all
                    // other outputs through AddDiagramOutput. The connections each call returns
                    // are collected for the final refresh.
                    if (stateTransitionDiagramOutput != null)
                        updatedConnections.AddRange(targetBlockIoElement.Placeholder.ParentBlock.AddStateTransitionOutput(stateTransitionDiagramOutput));
                    else
                        updatedConnections.AddRange(targetBlockIoElement.Placeholder.ParentBlock.AddDiagramOutput(newDiagramOutput));
                }
            }
            catch (System.ArgumentException)
            {
                // An ArgumentException from adding the output ends the move before any layout,
                // detach or notification work.
                return;
            }

            targetBlockIoElement.InvalidateMeasure();
            targetBlockIoElement.InvalidateVisual();

            DiagramHost parentHost = targetBlockIoElement.GetParent<DiagramHost>();

            if (parentHost == null)
            {
                Logger.Instance.Error("Diagram host of the target block element could not be found.");
                return;
            }

            // Runs only when the original output still has a slot holding something other than
            // sourceIo, meaning the output is moving away from another place.
            if (originalDiagramOutput.DiagramOutputPlaceholder != null && !originalDiagramOutput.DiagramOutputPlaceholder.IoElement.Equals(sourceIo))
            {
                BaseBlockIoElement oldBlockIoElement = originalDiagramOutput.DiagramOutputPlaceholder.ParentIoElement as BaseBlockIoElement;

                if (oldBlockIoElement == null)
                {
                    Logger.Instance.Error("Original diagram output has no block element.");
                    return;
                }

                // remove old connection
                var oldConnection = parentHost.GetConnections(oldBlockIoElement.Placeholder).FirstOrDefault();

                if (oldConnection != null)
                {
                    var possibleConnectionsFromInput = parentHost.Connections.Where(x => x.OutputElement.Equals(oldConnection.OutputElement) && !x.Equals(oldConnection))
                                                                 .ToList();
                    updatedConnections.AddRange(possibleConnectionsFromInput);
                }

                // remove old output
                DetachDiagramOutput(originalDiagramOutput);

                (originalDiagramOutput.DiagramOutputPlaceholder.ParentIoElement as BaseBlockIoElement).Placeholder.RaiseEvent(new RoutedEventArgs(BaseElement.ConnectionsChangedEvent));

                // A moved state transition output also drops its connection to the host's parent
                // sequence state.
                if (stateTransitionDiagramOutput != null)
                    stateTransitionDiagramOutput.RemoveStateTransitionConnection(diagramHost.ParentSequenceState, true);
            }

            // The target block is arranged at its current X and Y with its desired size, so the
            // new slot has a layout position before connections are refreshed.
            targetBlockIoElement.Arrange(new Rect(targetBlockIoElement.X, targetBlockIoElement.Y, targetBlockIoElement.DesiredSize.Width, targetBlockIoElement.DesiredSize.Height));

            // Only the connections gathered in updatedConnections are refreshed.
            parentHost.RefreshConnections(updatedConnections, null, false);

            Messager.Instance.Publish(new DiagramOutputListChangedMessage());
        }

        /// <summary>
        /// Clears the output's slot and re-lays out the I/O element that owned it. A null output or
        /// placeholder makes this a no-op, and ParentIoElement is read through the same placeholder
        /// after the slot is cleared.
        /// </summary>
        private void DetachDiagramOutput(BaseDiagramOutputElement diagramOutput)
        {
            if (diagramOutput == null || diagramOutput.DiagramOutputPlaceholder == null)
                return;

            diagramOutput.DiagramOutputPlaceholder.SetIoElement(null);

            UIElement parentIoElement = diagramOutput.DiagramOutputPlaceholder.ParentIoElement;
            parentIoElement.InvalidateMeasure();
            parentIoElement.InvalidateVisual();
        }
    }
}
