/*
 * Handles dragging of a block element. When a drag starts, it puts a positions adorner, tagged
 * with the dragged block, on the diagram host's adorner layer. When the drag ends, it takes that
 * adorner off before the base end-of-drag handling runs. To hand the drag off, it wraps the block
 * in a BlockElementDropInfo stored under the BaseElementDropInfo type key and publishes it through
 * the messenger with the mouse event. After a drop, it clears the adorner from the host through a
 * static helper.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using Dravevio.NextGenAP.Controls.BlockElements;
using Dravevio.NextGenAP.Controls.Hosts;
using Dravevio.NextGenAP.Controls.Hosts.CustomAdorners;
using Dravevio.NextGenAP.Controls.Models.DropInfos;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Behaviors;
using Dravevio.NextGenAP.Core.Messages.UserInterface;
using Dravevio.NextGenAP.Core.Models;
using Dravevio.Tools.Common.Messaging;

namespace Dravevio.NextGenAP.Controls.Behaviors.DragAndDrop;

/// <summary>
/// Behavior to perform block element dragging operation
/// </summary>
public class BlockElementDragBehavior : BaseDragBehavior<BlockElement>
{
    #region Overriden Methods

    protected override void PreviewAssociatedObjectOnDrag(MouseEventArgs mouseEventArgs)
    {
        // The cast can give null. In that case the adorner is still added below, but no dragged
        // element is set on it.
        var blockElement = AssociatedObject as BlockElement;
        var diagramHost = DiagramHostHelper.Resolve().GetHost();

        // Without a diagram host there is no adorner layer to draw on, so the drag preview is
        // skipped.
        if (diagramHost is null)
        {
            return;
        }

        // A new adorner is created only when none exists or the current one adorns a different
        // element. Otherwise the instance from this element's earlier drag is reused.
        if (PositionAdorner is null || PositionAdorner.AdornedElement != blockElement)
        {
            PositionAdorner = new BlockPositionsAdorner();
        }

        // The layer is taken from the diagram host, not the block, so the adorner draws over the
        // whole diagram. GetAdornerLayer returns null when the host has no adorner layer above it.
        var sideAreaAdornerLayer = AdornerLayer.GetAdornerLayer(diagramHost);

        if (blockElement is not null)
        {
            ((BlockPositionsAdorner) PositionAdorner).DraggedBlockElement = blockElement;
        }

        if (sideAreaAdornerLayer is not null)
        {
            sideAreaAdornerLayer.Add(PositionAdorner);
        }
    }

    protected override void AssociatedObjectOnDragEnd(MouseEventArgs mouseEventArgs)
    {
        var diagramHost = DiagramHostHelper.Resolve().GetHost();
        if (diagramHost is null)
        {
            return;
        }

        var sideAreaAdornerLayer = AdornerLayer.GetAdornerLayer(diagramHost);
        if (sideAreaAdornerLayer is not null)
        {
            // This removes the same PositionAdorner instance that was added when the drag started.
            sideAreaAdornerLayer.Remove(PositionAdorner);
        }

        base.AssociatedObjectOnDragEnd(mouseEventArgs);
    }

    protected override void SendRequestToGetDataObject(MouseEventArgs mouseEventArgs, Point draggingStartingPoint)
    {
        var blockElement = AssociatedObject as BlockElement;
        if (blockElement is null)
        {
            return;
        }

        var dataObject = new DataObject();
        var elementDropInfo = new BlockElementDropInfo(blockElement);
        // The type key must match the one the drop behaviors read with GetData.
        dataObject.SetData(typeof(BaseElementDropInfo), elementDropInfo);
        Messager.Instance.Publish(new DataObjectOfDraggedElementFetchedMessage(blockElement, mouseEventArgs, dataObject, blockElement));
    }

    /// <summary>
    /// Removes the Block Position Adorner
    /// </summary>
    protected override void OnDroppedElement()
    {
        BlockPositionsAdorner.ClearAdorner(DiagramHostHelper.Resolve().GetHost());
    }
    #endregion
}
