namespace Dravevio.NextGenAP.Controls.Behaviors
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Documents;
    using Dravevio.NextGenAP.Controls.BlockElements;
    using Dravevio.NextGenAP.Controls.Hosts;
    using Dravevio.NextGenAP.Controls.Hosts.CustomAdorners;
    using Dravevio.NextGenAP.Controls.Messages.ElementDroppedMessages;
    using Dravevio.NextGenAP.Controls.Models;
    using Dravevio.NextGenAP.Core.Models;
    using Dravevio.Tools.Common.Messaging;
    using System.Windows.Interactivity;


    /// <summary>
    /// Behavior for block-id element.
    /// Allows the user to snap the block into a connection between two blocks
    /// </summary>
    public class BlockSnappingBehavior : Behavior<BlockElement>
    {
        // Reference to the associated object
        BlockElement _associatedBlockElement;

        /// <summary>
        /// Every block receives these messages, and each handler acts only when the message element
        /// equals the associated block. OnDetaching removes all three subscriptions.
        /// </summary>
        protected override void OnAttached()
        {
            Messager.Instance.Subscribe<NewBlockDroppedMessage>(this.NewElementDropped);
            Messager.Instance.Subscribe<ExistingBlockDroppedMessage>(this.ExistingElementDropped);
            this._associatedBlockElement = this.AssociatedObject;
            Messager.Instance.Subscribe<ExistingBlockDroppedToShelfMessage>(this.ExistingElementDroppedOnShelf);
        }

        protected override void OnDetaching()
        {
            Messager.Instance.Unsubscribe<ExistingBlockDroppedToShelfMessage>(this.ExistingElementDroppedOnShelf);
            Messager.Instance.Unsubscribe<NewBlockDroppedMessage>(this.NewElementDropped);
            Messager.Instance.Unsubscribe<ExistingBlockDroppedMessage>(this.ExistingElementDropped);
        }

        /// <summary>
        /// Called when a new element is dropped
        /// </summary>
        /// <param name="message">Message containing the element and the drop coordinates</param>
        public void NewElementDropped(NewBlockDroppedMessage message)
        {
            if (message.Element is not BlockElement blockElement) return;
            if (blockElement.Equals(this._associatedBlockElement))
                this.SnapBlockIntoExistingConnection(blockElement, message.MousePosition);
        }

        /// <summary>
        /// Moves the block to the available block position closest to the drop point
        /// </summary>
        /// <param name="blockElement">The dropped block</param>
        /// <param name="mousePosition">The drop coordinates</param>
        /// <param name="isExisting">True if the block was already part of the diagram</param>
        private void SnapBlockIntoExistingConnection(BlockElement blockElement, Point mousePosition, bool isExisting = false)
        {
            var availableBlockPositions = DiagramHostHelper.Resolve().LastAvailableBlockPositions;

            var host = this.AssociatedObject.GetParent<DiagramHost>();
            if (host == null)
            {
                Logger.Instance.Error("Snapping failed: no diagram host found");
                return;
            }

            // Center on the size BlockPositionsAdorner centered on: the dragged block's, not the size of a new copy that has not been laid out
            var draggedBlock = AdornerLayer.GetAdornerLayer(host)?.GetAdorners(host)?.OfType<BlockPositionsAdorner>().FirstOrDefault()?.DraggedBlockElement ?? this._associatedBlockElement;
            // The mouse marks the block's center. Mouse (200, 150) with a 100 by 60 block gives
            // the corner (150, 120).
            var leftTopCorner = new Point(mousePosition.X - draggedBlock.ActualWidth / 2, mousePosition.Y - draggedBlock.ActualHeight / 2);

            // Calculation of Point closest from the available block positions
            var closestBlockPosition = availableBlockPositions
                .OrderBy(x => x.DistanceTo(leftTopCorner))
                .FirstOrDefault();

            // A block already at the closest position returns before the undo save, so a drop that
            // moves nothing adds no undo step.
            if (blockElement.X == closestBlockPosition.X && blockElement.Y == closestBlockPosition.Y) return;

            // Only moving a block that is already in the diagram is saved for undo here. A new
            // block is not.
            if (isExisting)
            {
                UndoRedo.Instance.SaveStateToUndoStack("CommandExistingConnectionToUndoStack", -1, -1);
            }

            blockElement.X = closestBlockPosition.X;
            blockElement.Y = closestBlockPosition.Y;

            // Correction and the diagram update run after X and Y change and before the
            // connections are gathered, so those connections reflect the final position.
            blockElement.CorrectionForSnapping();
            DiagramHostHelper.Resolve().GetHost().UpdateDiagram();

            var lastConnections = host.GetConnectionsOfBlockAndCrossingConnections(blockElement);

            // With no connections of the block and none crossing it, nothing is refreshed.
            if (!lastConnections.Any()) return;

            host.RefreshConnections(lastConnections);
        }

        /// <summary>
        /// Called when a existing element is dropped
        /// </summary>
        /// <param name="message">Message containing the element and the drop coordinates</param>
        public void ExistingElementDropped(ExistingBlockDroppedMessage message)
        {
            if (message.Element is not BlockElement blockElement) return;
            if (blockElement.Equals(this._associatedBlockElement))
                this.SnapBlockIntoExistingConnection(blockElement, message.MousePosition, true);
        }

        private void ExistingElementDroppedOnShelf(ExistingBlockDroppedToShelfMessage message)
        {
            if (message.Element is not BlockElement element) return;
            if (!element.Equals(this._associatedBlockElement)) return;

            var host = this.AssociatedObject.GetParent<DiagramHost>();
            if (host is null) return;
            element.DeleteElement(true, out var isDeleted, true);
            // The inspector is cleared and the host re-measured even when nothing was deleted.
            // Sequence connections are refreshed only after an actual delete.
            ElementInspector.InspectedElement = null;
            host.InvalidateMeasure();
            if (!isDeleted) return;
            host.ParentSequenceState?.SequenceHost?.RefreshConnections(host.ParentSequenceState.SequenceHost.Connections);
        }
    }
}
