/*
 * Handles drops of sequence state elements only. It reads the payload under the
 * BaseElementDropInfo key and accepts it only as a SequenceStateElementDropInfo. A new drop saves
 * an undo state, deep-copies the dragged element, adds the copy to the items control and publishes
 * a NewSequenceStateDroppedMessage with the mouse position. Removing an existing element publishes
 * a message that sends it to the shelf. Dropping an existing element in place does nothing.
 */
using System.Windows;
using Dravevio.NextGenAP.Controls.BlockElements;
using Dravevio.NextGenAP.Controls.Messages.ElementDroppedMessages;
using Dravevio.NextGenAP.Controls.Models.DropInfos;
using Dravevio.NextGenAP.Controls.SequenceElements;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Behaviors;
using Dravevio.NextGenAP.Core.Models;
using Dravevio.Tools.Common.Messaging;

namespace Dravevio.NextGenAP.Controls.Behaviors.DragAndDrop;

public class SequenceStateElementDropBehavior: BaseDropBehavior<BlockElement>
{
    #region Public Methods

    protected override BaseElementDropInfo PreviewAssociatedObjectOnDrop(DragEventArgs dragEventArgs)
    {
        // The as cast gives null for any other drop info, for example a BlockElementDropInfo, so
        // only sequence state payloads come through.
        return dragEventArgs.Data.GetData(typeof(BaseElementDropInfo)) as SequenceStateElementDropInfo ;
    }

    /// <summary>
    /// Send existing element from current to shelf
    /// </summary>
    /// <param name="element"></param>
    /// <param name="dropTargetElement"></param>
    protected override void AssociatedObjectOnRemovingExistingElementDrop(BaseElement element, FrameworkElement dropTargetElement)
    {
        Messager.Instance.Publish(new ExistingSequenceStateDroppedToShelfMessage(element));
    }

    /// <summary>
    /// The body is empty, so dropping an existing element onto this target changes nothing here.
    /// </summary>
    protected override void AssociatedObjectOnExistingElementDrop(BaseElement element, Point mousePosition)
    {

    }

    protected override void UpdateAssociatedObjectItemsControl(BaseElement element)
    {
        // The element is added straight to Items.
        AssociatedObjectItemsControl.Items.Add(element);
    }

    protected override BaseElement CreateNewElement(BaseElementDropInfo elementDropInfo)
    {
        var dropInfo = elementDropInfo as SequenceStateElementDropInfo;

        if (dropInfo == null)
        {
            return null;
        }

        // The undo snapshot is saved only after the payload has been confirmed as a sequence
        // state, and before the copy is made.
        UndoRedo.Instance.SaveStateToUndoStack(UiTexts.UndoMoving, -1, -1);
        // The copy is a separate instance from the dragged source element. The result is null if
        // the copy is not a SequenceStateElement.
        return dropInfo.Element.DeepCopy() as SequenceStateElement;
    }

    /// <summary>
    /// Send new element from shelf to current
    /// </summary>
    /// <param name="element"></param>
    /// <param name="originalElement"></param>
    /// <param name="mousePosition"></param>
    protected override void AssociatedObjectOnNewElementDropEnd(BaseElement element, BaseElement originalElement, Point mousePosition)
    {
        Messager.Instance.Publish(new NewSequenceStateDroppedMessage(element, mousePosition));
    }
    #endregion
}
