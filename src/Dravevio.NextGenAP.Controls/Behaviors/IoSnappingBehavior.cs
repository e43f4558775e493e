/*
 * Attaches to an IO element and reacts when that element is dropped on the diagram or on a shelf,
 * acting on messages from the shared Messager. Each handler ignores messages about other elements.
 * A drop goes to HandleElementDropped, which reads the closest placeholder or free position that
 * DiagramHostHelper last cached and snaps the element there, then rewires its connections. A drop
 * on the IO shelf deletes the element. A block output dropped on the diagram-output shelf gets an
 * animated copy of the chosen diagram output added to its block. Subscriptions made in OnAttached
 * are released in OnDetaching, so both must change together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.BlockElements;
using Dravevio.NextGenAP.Controls.BlockElements.IoPlaceholders;
using Dravevio.NextGenAP.Controls.Hosts;
using Dravevio.NextGenAP.Controls.Hosts.CustomAdorners;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs.BooleanDiagramOutputs;
using Dravevio.NextGenAP.Controls.Messages.AppMessages;
using Dravevio.NextGenAP.Controls.Messages.ElementDroppedMessages;
using Dravevio.NextGenAP.Core.Animation;
using Dravevio.NextGenAP.Core.Animation.AnimationParameters;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Models;
using Dravevio.NextGenAP.Core.Unmanaged;
using Dravevio.Tools.Common.Messaging;
using Core.Lib.BaseClass;

namespace Dravevio.NextGenAP.Controls.Behaviors
{
    public class IoSnappingBehavior : System.Windows.Interactivity.Behavior<BaseIoElement>
    {
        /// <summary>
        /// Holds the element captured at attach time; every handler compares message elements
        /// against it by reference.
        /// </summary>
        private BaseIoElement AssociatedElement;

        protected override void OnAttached()
        {
            AssociatedElement = AssociatedObject;
            // Each subscription here has a matching unsubscribe in OnDetaching, so a new message
            // type needs an entry in both.
            Messager.Instance.Subscribe<NewIoElementDroppedMessage>(NewIoElementDropped);
            Messager.Instance.Subscribe<ExistingIoElementDroppedMessage>(ExistingIoElementDropped);
            Messager.Instance.Subscribe<BlockOutputDroppedToDiagramOutputShelfMessage>(BlockOutputDroppedToDiagramOutputShelf);
            Messager.Instance.Subscribe<ExistingIoElementDroppedToShelfMessage>(ExistingIoElementDroppedToShelf);
        }

        protected override void OnDetaching()
        {
            Messager.Instance.Unsubscribe<NewIoElementDroppedMessage>(NewIoElementDropped);
            Messager.Instance.Unsubscribe<BlockOutputDroppedToDiagramOutputShelfMessage>(BlockOutputDroppedToDiagramOutputShelf);
            Messager.Instance.Unsubscribe<ExistingIoElementDroppedMessage>(ExistingIoElementDropped);            
            Messager.Instance.Unsubscribe<ExistingIoElementDroppedToShelfMessage>(ExistingIoElementDroppedToShelf);
        }

        public void NewIoElementDropped(NewIoElementDroppedMessage message)
        {
            // An element that is not a BaseIoElement becomes null, which fails the reference check
            // below and is ignored.
            var droppedElement = message.Element as BaseIoElement;

            if (droppedElement == AssociatedElement)
            {
                HandleElementDropped(droppedElement, message.OriginalElement);
            }
        }

        public void ExistingIoElementDropped(ExistingIoElementDroppedMessage message)
        {
            // Takes the same path as a new drop; the original element is passed on so it can be
            // detached from where it came from.
            var droppedElement = message.Element as BaseIoElement;
            
            if (droppedElement != AssociatedElement)
            {
                return;
            }

            HandleElementDropped(droppedElement, message.OriginalElement);
        }

        public void ExistingIoElementDroppedToShelf(ExistingIoElementDroppedToShelfMessage message)
        {
            var element = message.Element as BaseBlockIoElement;

            if (element == null || element != AssociatedElement)
            {
                return;
            }

            // Read before the type check so the same value decides both the early return and the
            // block-bound deletion below.
            BlockElement blockElement = element.Placeholder.ParentBlock;

            // Outputs that belong to a block are never deleted. The comparison uses exact types,
            // so subclasses of these placeholders do not match here.
            if ((element.Placeholder.GetType() == typeof(NumericOutputPlaceholder) || element.Placeholder.GetType() == typeof(BooleanOutputPlaceholder)) && blockElement != null)
            {
                return;
            }

            DiagramHost ownerHost = element.GetParent<DiagramHost>();

            if (ownerHost == null)
            {
                Logger.Instance.Error(Resources.Strings.Resources.ERROR_OWNER_DIAGRAM_HOST_IS_NULL);

                return;
            }

            // An input held by a block is deleted and the block remeasured and redrawn to close
            // the gap.
            if (blockElement != null)
            {
                element.DeleteElement(true, true);
                blockElement.InvalidateMeasure();
                blockElement.InvalidateVisual();                
                return;
            }

            // A stand-alone element dropped onto a diagram output is kept.
            if (message.DropTargetElement is BaseDiagramOutputElement)
            {
                return;
            }

            element.DeleteStandAloneInput(true);
            ownerHost.InvalidateMeasure();
        }
        
        private void HandleElementDropped(BaseIoElement element, BaseIoElement originalElement)
        {
            // A cast in the caller may yield null, so a non-IO message element stops here.
            if (element == null)
            {
                return;
            }

            BaseBlockIoElement baseBlockIoElement = element as BaseBlockIoElement;
            BaseBlockIoElement originalBlockIoElement = originalElement as BaseBlockIoElement;

            // Only block IO elements can be snapped; both the dropped and the original element
            // must qualify.
            if (baseBlockIoElement == null || originalBlockIoElement == null)
            {
                return;
            }

            // Both values come from DiagramHostHelper's cache. A cached placeholder takes priority
            // over a free position.
            var ioElementPlaceholder = DiagramHostHelper.Resolve().LastClosestAvailableIoElementPosition;
            Rect closestAvailablePosition = DiagramHostHelper.Resolve().LastClosestAvailableStandAlonePosition;

            if (ioElementPlaceholder != null)
            {
                SnapToPlaceholder(ioElementPlaceholder, originalBlockIoElement, baseBlockIoElement);
                return;
            }

            // Both coordinates must be strictly positive. The negated form also rejects NaN: for
            // example, (0, 40) or (NaN, 10) returns without moving anything.
            if (!(closestAvailablePosition.X > 0.0) || !(closestAvailablePosition.Y > 0.0))
            {
                return;
            }
            
            SnapToFreePosition(baseBlockIoElement, originalBlockIoElement, new Point(closestAvailablePosition.X, closestAvailablePosition.Y));                    
        }

        private void SnapToPlaceholder(BlockIoPlaceholder placeholder, BaseBlockIoElement originalElement, BaseBlockIoElement droppedElement)
        {
            // The host is found through the target block, because the dropped element may not be
            // in the visual tree yet.
            DiagramHost ownerHost = placeholder.ParentBlock.GetParent<DiagramHost>();

            if (ownerHost == null)
            {
                return;
            }

            // If the original element is the IO element of any block's additional output, the drop
            // is ignored.
            if (
                ownerHost.GetBlockElements().
                    SelectMany(x => x.GetAdditionalOutputs()).Select(x => x.IoElement).Any(
                        x => x == originalElement))
            {
                return;
            }
          
            // The original is detached and the dropped element's diagram output is cleared before
            // it is placed, so it never shows in two places.
            RemoveFromParent(originalElement);
            ClearDiagramOutput(droppedElement);
            try
            {
                // Output placeholders do not receive the element, but the block is still
                // remeasured and its connections updated.
                if (placeholder.Type != BlockIoPlaceholderType.Output)
                {
                    placeholder.SetIoElement(droppedElement);
                }
            }
            catch (ArgumentException)
            {
                // A rejected element leaves the block unmeasured and the connections untouched,
                // but the original has already been detached.
                return;
            }

            placeholder.ParentBlock.InvalidateMeasure();
            placeholder.ParentBlock.InvalidateVisual();            

            UpdateConnections(originalElement, droppedElement, placeholder);
        }

        private void SnapToFreePosition(BaseBlockIoElement element, BaseBlockIoElement originalElement, Point closestAvailablePosition)
        {
            RemoveFromParent(originalElement);

            // Converted before it is positioned, so it is laid out as a stand-alone input.
            element.ConvertsToStandAloneInput();

            DiagramHost ownerHost = element.GetParent<DiagramHost>();

            if (ownerHost == null)
            {
                // An element that has no host yet is added to the host DiagramHostHelper resolves.
                ownerHost = DiagramHostHelper.Resolve().GetHost();
                ownerHost.Items.Add(element);
            }

            element.X = closestAvailablePosition.X;
            element.Y = closestAvailablePosition.Y;
                       
            // Only connections near the new position are refreshed; nothing is passed as removed.
            List<BaseConnectionElement> baseConnection = ownerHost.GetConnectionsInArea(element);
            
            if (baseConnection.Any())
            {                              
                    ownerHost.RefreshConnections(baseConnection, null, false);
            }
        }

        private void RemoveFromParent(BaseBlockIoElement originalElement)
        {
            DiagramHost ownerHost = originalElement.GetParent<DiagramHost>();

            if (ownerHost == null)
            {
                return;
            }

            // With no parent block the element is stand-alone, so it is just removed from the
            // host's items.
            if (originalElement.Placeholder.ParentBlock == null)
            {
                ownerHost.Items.Remove(originalElement);
                return;
            }

            // Output placeholders keep their element; only inputs are emptied.
            if (originalElement.Placeholder.Type == BlockIoPlaceholderType.Output)
            {
                return;
            }

            originalElement.Placeholder.SetIoElement(null);
            originalElement.Placeholder.ParentBlock.InvalidateMeasure();
            originalElement.Placeholder.ParentBlock.InvalidateVisual();                        
        }

        private void UpdateConnections(BaseBlockIoElement originalElement, BaseBlockIoElement droppedElement, BlockIoPlaceholder placeholder)
        {
            DiagramHost ownerHost = placeholder.GetParent<DiagramHost>();

            if (ownerHost == null)
            {
                Logger.Instance.Error(Resources.Strings.Resources.ERROR_OWNER_DIAGRAM_HOST_IS_NULL);

                return;
            }

            List<BaseConnectionElement> addedConnections = new List<BaseConnectionElement>();
            List<BaseConnectionElement> removedConnections = new List<BaseConnectionElement>();
            // Every connection the target already has is queued for removal when the host
            // refreshes at the end.
            List<BaseConnectionElement> placeholderConnections = ownerHost.GetConnections(placeholder);

            if (placeholderConnections.Any())
            {
                removedConnections.AddRange(placeholderConnections);
            }

            BlockIoPlaceholder sourcePlaceholder = null;

            // For an input, the first connection's output side is taken as the source so it can be
            // notified too.
            if (placeholder.Type == BlockIoPlaceholderType.Input)
            {
                BaseConnectionElement firstConnection = placeholderConnections.FirstOrDefault();

                if (firstConnection != null)
                {
                    sourcePlaceholder = firstConnection.OutputElement as BlockIoPlaceholder;
                }
            }

            // This covers an element with no previous placeholder, or one dropped back as itself.
            // The target input's connections are dropped, and both ends are notified.
            if (originalElement.Placeholder == null || originalElement == droppedElement)
            {
                if (placeholder.IoElement != null && placeholder.Type == BlockIoPlaceholderType.Input)
                {
                    ownerHost.RemoveConnections(placeholder);

                    RoutedEventArgs removedArgs = new RoutedEventArgs(BaseElement.ConnectionsChangedEvent);
                    placeholder.RaiseEvent(removedArgs);
                    sourcePlaceholder?.RaiseEvent(removedArgs);
                }

                ownerHost.RefreshConnections(addedConnections, removedConnections, false);
                return;
            }

            // Dropped onto its own placeholder: nothing changes, and no refresh runs.
            if (placeholder == originalElement.Placeholder)
            {
                return;
            }

            // The host makes no connection when there is none to move.
            if (string.IsNullOrEmpty(originalElement.ShortName)
                && ownerHost.AddConnection(originalElement.Placeholder, placeholder) is BaseConnectionElement connection)
            {
                // The new connection runs from the original placeholder to the target and is
                // passed to the refresh as added.
                addedConnections.Add(connection);
            }

            // An input moved to another input leaves its old placeholder empty. When ShortName is
            // set, the target's connections are removed rather than moved.
            if (placeholder.Type == BlockIoPlaceholderType.Input && originalElement.Placeholder.Type == BlockIoPlaceholderType.Input)
            {
                originalElement.Placeholder.SetIoElement(null);
                originalElement.Placeholder.ParentBlock.InvalidateMeasure();
                originalElement.Placeholder.ParentBlock.InvalidateVisual();

                if (!string.IsNullOrEmpty(originalElement.ShortName))
                {
                    ownerHost.RemoveConnections(placeholder);
                }
            }

            // One args instance notifies the target, the old placeholder and, if found, the
            // source.
            RoutedEventArgs changedArgs = new RoutedEventArgs(BaseElement.ConnectionsChangedEvent);
            placeholder.RaiseEvent(changedArgs);
            originalElement.Placeholder.RaiseEvent(changedArgs);
            sourcePlaceholder?.RaiseEvent(changedArgs);

            ownerHost.RefreshConnections(addedConnections, removedConnections, false);
        }

        private void ClearDiagramOutput(BaseBlockIoElement element)
        {
            // An element with no diagram output placeholder needs no cleanup.
            if (element.DiagramOutputPlaceholder == null)
            {
                return;
            }

            // Only a real diagram output element is removed, and only then is the list-changed
            // message sent. The placeholder reference below is cleared in either case.
            if (element.DiagramOutputPlaceholder.IoElement is BaseDiagramOutputElement)
            {
                element.RemoveDiagramOutput();
                Messager.Instance.Publish(new DiagramOutputListChangedMessage());
            }

            element.DiagramOutputPlaceholder = null;
            element.InvalidateMeasure();
            element.InvalidateVisual();
        }

        private void BlockOutputDroppedToDiagramOutputShelf(BlockOutputDroppedToDiagramOutputShelfMessage message)
        {
            var element = message.Element as BaseBlockIoElement;

            // A null element is not filtered by association, so any attached instance clears the
            // diagram-output adorner on the resolved host.
            if (element == null)
            {
                DiagramOutputPositionsAdorner.ClearAdorner(DiagramHostHelper.Resolve().GetHost());
                return;
            }

            if (element != AssociatedElement)
            {
                return;
            }
            
            DiagramHost ownerHost = element.GetParent<DiagramHost>();

            if (ownerHost == null)
            {
                Logger.Instance.Error(Resources.Strings.Resources.ERROR_OWNER_DIAGRAM_HOST_IS_NULL);

                return;
            }

            // The IO position hints are cleared before any check that can end the drop early.
            IoElementPositionsAdorner.ClearAdorner(ownerHost);

            if (message.TargetDiagramOutput == null || element.DiagramOutputPlaceholder == null)
            {
                return;
            }

            // IsSubclassOf is strict: a target whose type equals IoElementType exactly is
            // rejected.
            if (!message.TargetDiagramOutput.GetType().IsSubclassOf(element.DiagramOutputPlaceholder.IoElementType))
            {
                return;
            }

            // A deep copy is added, so the shelf's template stays unattached.
            BaseDiagramOutputElement baseDiagramOutputElement = message.TargetDiagramOutput.DeepCopy() as BaseDiagramOutputElement;

            if (baseDiagramOutputElement == null)
            {
                return;
            }
            
            Point mousePosition = MouseHelper.GetPosition(ownerHost).ToDpiSavePoint(ownerHost);
            BlockElement parentBlock = element.GetParent<BlockElement>();
            // The mouse point is shifted up by the block and element Y offsets. With block Y 100
            // and element Y 20, the vertical offset passed is -120, so the slide starts at the
            // pointer relative to the element.
            Point pointFromMouse = parentBlock != null ? mousePosition.Translate(0, -parentBlock.Y - element.Y) : mousePosition.Translate(0, -element.Y);

            // On Loaded, the copy slides from the pointer to its place over 700 ms while fading in
            // over 600 ms.
            AnimationManager.SetAnimationOnEvent(baseDiagramOutputElement, AnimationEvents.Loaded, new AggregateAnimationParameters(new BaseAnimationParameters[]
            {
                new TranslateAnimationParameters(TimeSpan.FromMilliseconds(700), pointFromMouse, new Point(0, 0)),
                new OpacityAnimationParameters(TimeSpan.FromMilliseconds(600), 0, 1)
            }));

            List<BaseConnectionElement> diagramOutputConnections = new List<BaseConnectionElement>();

            // Without a parent block nothing is added, yet the element is still arranged and the
            // list-changed message still sent.
            if (parentBlock != null)
            {
                // State transition outputs go through their own block method; every other output
                // uses AddDiagramOutput.
                if (baseDiagramOutputElement is StateTransitionDiagramOutput)
                {
                    diagramOutputConnections.AddRange(parentBlock.AddStateTransitionOutput(baseDiagramOutputElement));                        
                }
                else
                    diagramOutputConnections.AddRange(parentBlock.AddDiagramOutput(baseDiagramOutputElement));
            }

            // Re-arranged at its current position and desired size to take the new output into
            // account.
            element.Arrange(new Rect(element.X, element.Y, element.DesiredSize.Width, element.DesiredSize.Height));

            // Only connections created for the new output are refreshed.
            if (diagramOutputConnections.Any())            
               ownerHost.RefreshConnections(diagramOutputConnections, null, false);            

            // Published asynchronously here, while ClearDiagramOutput publishes the same message
            // synchronously.
            Messager.Instance.PublishAsync(new DiagramOutputListChangedMessage());
        }
    }
}
