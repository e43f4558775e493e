using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.Hosts;
using Dravevio.NextGenAP.Controls.Hosts.CustomAdorners;
using Dravevio.NextGenAP.Controls.Messages.ElementDroppedMessages;
using Dravevio.NextGenAP.Controls.Models.DropInfos;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Behaviors;
using Dravevio.NextGenAP.Core.Messages.UserInterface;
using Dravevio.NextGenAP.Core.Models;
using Dravevio.Tools.Common.Messaging;

namespace Dravevio.NextGenAP.Controls.Behaviors.DragAndDrop;

/// <summary>
/// Drag behavior for <see cref="BaseIoElement" />.
/// </summary>
/// <seealso cref="BaseDragBehavior{BaseIoElement}" />
public class IoElementDragBehavior : BaseDragBehavior<BaseIoElement>
{
    /// <inheritdoc />
    protected override void OnAttached()
    {
        base.OnAttached();

        // Paired with the unsubscribe in OnDetaching, so a detached behavior stops receiving fetch
        // results.
        Messager.Instance.Subscribe<DraggedElementFetchedMessage>(OnDraggedElementFetchedMessageReceived);
    }

    /// <inheritdoc />
    protected override void OnDetaching()
    {
        base.OnDetaching();

        Messager.Instance.Unsubscribe<DraggedElementFetchedMessage>(OnDraggedElementFetchedMessageReceived);
    }

    /// <inheritdoc />
    protected override void SendRequestToGetDataObject(MouseEventArgs mouseEventArgs, Point draggingStartingPoint)
    {
        if (AssociatedObject is BaseIoElement element)
        {
            var dataObject = new DataObject();
            var elementDropInfo = new IoElementDropInfo(element);

            // The data is stored under the base drop-info type rather than IoElementDropInfo, so
            // drop targets that ask for BaseElementDropInfo find it whatever the concrete element
            // kind.
            dataObject.SetData(typeof(BaseElementDropInfo), elementDropInfo);

            // Whether we are dragging or clicking, this will publish a messages to other behavior with the
            // DataObject.
            Messager.Instance.Publish(new DataObjectOfDraggedElementFetchedMessage(element, mouseEventArgs, dataObject, element));
        }
        else if (AssociatedObject is ItemsControl itemsControl)
        {
            // If the AssociatedObject is an items control, send a message to fetch dragged element information. This will
            // create a copy of the host of the clicked element, since this will be the dragged element, and fetch the new
            // element. The copies are so that we don't lose the originals when starting a drag operation that could be
            // cancelled leaving the shelf empty.
            var host = SequenceHostHelper.Resolve().GetHost();

            // Without a sequence host nothing is published and the drag never starts.
            if (host != null)
            {
                Messager.Instance.Publish(new FetchDraggedElementMessage(host.Channel, host.DriveNode, itemsControl, mouseEventArgs, draggingStartingPoint));
            }
        }
    }

    /// <summary>
    /// Executes the <see cref="DraggedElementFetchedMessage" />.
    /// </summary>
    /// <param name="draggedElementFetchedMessage">
    /// The dragged element fetched message. This message is the fetching of the 'dragged' element in another context. This will copy
    /// the host of the clicked element so that we don't lose the clicked element when dragging and subsequently cancelling the drag action.
    /// </param>
    private void OnDraggedElementFetchedMessageReceived(DraggedElementFetchedMessage draggedElementFetchedMessage)
    {
        // Prepare the adornment for drag&drop.
        if (AssociatedObject.Equals(draggedElementFetchedMessage.ItemsControl))
        {
            // This handler runs in every attached instance, so the check above keeps only the
            // behavior whose items control asked for the fetch. Fetched elements that are not
            // BaseIoElement are ignored here.
            if (draggedElementFetchedMessage.Element is BaseIoElement element)
            {
                var dataObject = new DataObject();
                var elementDropInfo = new IoElementDropInfo(element);

                dataObject.SetData(typeof(BaseElementDropInfo), elementDropInfo);
                // The items control is the source, but the fetched copy is the dragged element, so
                // a cancelled drag leaves the original on the shelf.
                Messager.Instance.Publish(new DataObjectOfDraggedElementFetchedMessage(draggedElementFetchedMessage.ItemsControl, draggedElementFetchedMessage.MouseEventArgs, dataObject, element));
            }
        }
    }

    /// <summary>
    /// Called when an element has been dropped, this will remove the adornment from the screen.
    /// </summary>
    protected override void OnDroppedElement()
    {
        var diagramHost = DiagramHostHelper.Resolve().GetHost();
        
        // Both position adorners are cleared, since a drop ends whichever one the drag showed.
        IoElementPositionsAdorner.ClearAdorner(diagramHost);
        DiagramOutputPositionsAdorner.ClearAdorner(diagramHost);
    }
}
