/*
 * Handles dragging of a sequence state element. A payload is produced only while the element's
 * diagram host is in ApCreateRun work mode. The element is then wrapped in a
 * SequenceStateElementDropInfo stored under the BaseElementDropInfo type key, and the data object
 * is published with the mouse event. After a drop, the sequence state positions adorner is cleared
 * from the sequence host.
 */
using System.Windows;
using System.Windows.Input;
using Dravevio.NextGenAP.Controls.Hosts;
using Dravevio.NextGenAP.Controls.Hosts.CustomAdorners;
using Dravevio.NextGenAP.Controls.Models.DropInfos;
using Dravevio.NextGenAP.Controls.SequenceElements;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Behaviors;
using Dravevio.NextGenAP.Core.Messages.UserInterface;
using Dravevio.NextGenAP.Core.Models;
using Dravevio.Tools.Common.Messaging;

namespace Dravevio.NextGenAP.Controls.Behaviors.DragAndDrop;

public class SequenceStateElementDragBehavior: BaseDragBehavior<SequenceStateElement>
{
    #region Public Methods

    protected override void SendRequestToGetDataObject(MouseEventArgs mouseEventArgs, Point draggingStartingPoint)
    {
        var sequenceStateElement = AssociatedObject as SequenceStateElement;
        if (sequenceStateElement is null)
        {
            return;
        }

        // In every other work mode nothing is published, so this element yields no data object for
        // the drag.
        if (sequenceStateElement.DiagramHost.WorkMode != ApWorkMode.ApCreateRun)
        {
            return;
        }

        var dataObject = new DataObject();
        var elementDropInfo = new SequenceStateElementDropInfo(sequenceStateElement);
        // This uses the same key the drop behavior reads, so the drop side can recognise the
        // payload as a sequence state.
        dataObject.SetData(typeof(BaseElementDropInfo), elementDropInfo);
        Messager.Instance.Publish(new DataObjectOfDraggedElementFetchedMessage(sequenceStateElement, mouseEventArgs, dataObject, sequenceStateElement));
    }

    /// <summary>
    /// Removes the SequenceState Position Adorner
    /// </summary>
    protected override void OnDroppedElement()
    {
        SequenceStatePositionsAdorner.ClearAdorner(SequenceHostHelper.Resolve().GetHost());
    }
    #endregion
}
