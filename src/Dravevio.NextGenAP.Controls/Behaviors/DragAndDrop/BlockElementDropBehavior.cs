namespace Dravevio.NextGenAP.Controls.Behaviors.DragAndDrop
{
    using System.Windows;
    using Dravevio.NextGenAP.Controls.BlockElements;
    using Dravevio.NextGenAP.Controls.Messages.ElementDroppedMessages;
    using Dravevio.NextGenAP.Controls.Models.DropInfos;
    using Dravevio.NextGenAP.Core.BaseClasses;
    using Dravevio.NextGenAP.Core.Behaviors;
    using Dravevio.NextGenAP.Core.Models;
    using Dravevio.Tools.Common.Messaging;

    /// <summary>
    /// Drop behavior class for block elements
    /// </summary>
    public class BlockElementDropBehavior : BaseDropBehavior<BlockElement>
    {
        /// <inheritdoc />
        protected override BaseElementDropInfo PreviewAssociatedObjectOnDrop(DragEventArgs dragEventArgs)
        {
            // The payload is stored under the base drop info type, so it is read by that key; the
            // cast yields null when the payload is another kind of drop info.
            return dragEventArgs.Data.GetData(typeof(BaseElementDropInfo)) as BlockElementDropInfo;
        }

        /// <inheritdoc />
        protected override void AssociatedObjectOnRemovingExistingElementDrop(BaseElement element, FrameworkElement dropTargetElement)
        {
            // Announce that an existing block was dropped back to the shelf
            Messager.Instance.Publish(new ExistingBlockDroppedToShelfMessage(element));
        }

        /// <inheritdoc />
        protected override void AssociatedObjectOnExistingElementDrop(BaseElement element, Point mousePosition)
        {
            // Announce that an existing block was dropped at the mouse position
            Messager.Instance.Publish(new ExistingBlockDroppedMessage(element, mousePosition));
        }

        /// <inheritdoc />
        protected override void UpdateAssociatedObjectItemsControl(BaseElement element)
        {
            AssociatedObjectItemsControl.Items.Add(element);
        }

        /// <inheritdoc />
        protected override BaseElement CreateNewElement(BaseElementDropInfo elementDropInfo)
        {
            // Downcast info object to block element drop info object
            if (!(elementDropInfo is BlockElementDropInfo info))
            {
                // Returning before the undo save keeps the undo stack unchanged for non-block
                // payloads.
                return null;
            }

            // This runs only for block drop infos, so other payloads push no undo entry. The state
            // is saved before the copy is made and returned for adding.
            UndoRedo.Instance.SaveStateToUndoStack(RobotApplicationResources.UndoredoCommandName_AddHostBlock, -1, -1);

            // Return a copy of the block element or null
            return info.Element.DeepCopy() as BlockElement;
        }

        /// <inheritdoc />
        protected override void AssociatedObjectOnNewElementDropEnd(BaseElement element, BaseElement originalElement, Point mousePosition)
        {
            // Announce that a new block was dropped at the mouse position
            Messager.Instance.Publish(new NewBlockDroppedMessage(element, mousePosition));
        }
    }
}
