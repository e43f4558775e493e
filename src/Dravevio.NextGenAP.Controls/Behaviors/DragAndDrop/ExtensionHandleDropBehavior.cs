using System;
using System.Linq;
using System.Windows;
using Dravevio.NextGenAP.Controls.Abstract.Primitives;
using Dravevio.NextGenAP.Controls.BlockElements;
using Dravevio.NextGenAP.Controls.Extensions;
using Dravevio.NextGenAP.Controls.Hosts;
using Dravevio.NextGenAP.Controls.Messages.ElementDroppedMessages;
using Dravevio.NextGenAP.Controls.Models.DropInfos;
using Dravevio.NextGenAP.Core.Behaviors;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Models;
using Dravevio.Tools.Common.Messaging;
using Core.Lib.BaseClass;

namespace Dravevio.NextGenAP.Controls.Behaviors.DragAndDrop
{
    /// <inheritdoc />
    /// <summary>
    /// Class giving behavior to extension handle dropping
    /// </summary>
    public class ExtensionHandleDropBehavior : BaseDropBehavior<ExtensionHandle>
    {
        /// <inheritdoc />
        /// <summary>
        /// Method returning the drop info of the dropped extension handle
        /// </summary>
        protected override BaseElementDropInfo PreviewAssociatedObjectOnDrop(DragEventArgs dragEventArgs) =>
            dragEventArgs.Data.GetData(typeof(BaseElementDropInfo)) as ExtensionHandleDropInfo;

        /// <inheritdoc />
        /// <summary>
        /// Method defines logic to create new element
        /// </summary>
        protected override BaseElement CreateNewElement(BaseElementDropInfo elementDropInfo) =>
            elementDropInfo.Element;

        /// <inheritdoc />
        /// <summary>
        /// Method defining what must be performed when it's on drag over
        /// </summary>
        /// <param name="dragEventArgs">Drag event args</param>
        protected override void AssociatedObjectOnDragOver(DragEventArgs dragEventArgs)
        {
            // Update only if the extensionHandleBehavior is used
            if (ExtensionHandleDragBehavior.ExtensionHandleAdorner != null)
            {
                // The shared adorner is set only between CreateAdorner and RemoveAdorner, so other
                // drags skip this; it follows the pointer in this element's coordinates.
                ExtensionHandleDragBehavior.ExtensionHandleAdorner.Visibility = Visibility.Visible;
                var point = dragEventArgs.GetPosition(AssociatedObject);
                ExtensionHandleDragBehavior.ExtensionHandleAdorner.UpdateAdorner(point);
            }

            // Call base
            base.AssociatedObjectOnDragOver(dragEventArgs);
        }


        /// <inheritdoc />
        /// <summary>
        /// Method defining what must be performed after the creation of new element
        /// </summary>
        /// <param name="element">Element that is resulting from drop operation</param>
        /// <param name="originalElement">Element that has initiated the drag</param>
        /// <param name="mousePosition">Mouse position</param>
        protected override void AssociatedObjectOnNewElementDropEnd(BaseElement element, BaseElement originalElement, Point mousePosition)
        {
            // Without the shared adorner there is no new input count to read, so the drop changes
            // nothing.
            if (ExtensionHandleDragBehavior.ExtensionHandleAdorner == null)
                return;
            
            var blockElement = element.GetParent<BlockElement>();

            var newCount = ExtensionHandleDragBehavior.ExtensionHandleAdorner.GetNewInputCount();

            // An unchanged count returns before the undo snapshot, so a drag that changes nothing
            // leaves no undo entry.
            if (newCount == blockElement.InputPlaceholders.Count)
                return;

            // The snapshot is taken before SetInputCount so undo restores the previous input
            // count.
            UndoRedo.Instance.SaveStateToUndoStack("Change block input count", -1, -1);
            
            blockElement.SetInputCount(newCount, true);
            
            // Listeners hear of the new block size only after the input count has been applied.
            Messager.Instance.Publish(new BlockSizeChangedMessage(blockElement, (DiagramHost)(FrameworkElement)AssociatedObject));
        }
    }
}
