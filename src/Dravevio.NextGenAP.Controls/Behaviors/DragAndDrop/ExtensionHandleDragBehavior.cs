using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Dravevio.NextGenAP.Controls.Abstract.Primitives;
using Dravevio.NextGenAP.Controls.BlockElements;
using Dravevio.NextGenAP.Controls.Hosts;
using Dravevio.NextGenAP.Controls.Hosts.CustomAdorners;
using Dravevio.NextGenAP.Controls.Models.DropInfos;
using Dravevio.NextGenAP.Core.Behaviors;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Messages.UserInterface;
using Dravevio.NextGenAP.Core.Models;
using Dravevio.Tools.Common.Messaging;
using System.Windows.Input;
using Core.Lib.BaseClass;

namespace Dravevio.NextGenAP.Controls.Behaviors.DragAndDrop
{
    /// <inheritdoc />
    /// <summary>
    /// Class containing logic for input/output/extension drag support
    /// </summary>
    public partial class ExtensionHandleDragBehavior : BaseDragBehavior<ExtensionHandle>
    {
        /// <inheritdoc />
        /// <summary>
        /// On behavior attached
        /// </summary>
        protected override void OnAttached()
        {
            base.OnAttached();

            // The north-south cursor signals that the handle is dragged up or down.
            AssociatedObject.Cursor = Cursors.ScrollNS;
        }

        /// <inheritdoc />
        /// <summary>
        /// Method returning data object to be dragged
        /// </summary>
        /// <param name="mouseEventArgs">Mouse event args</param>
        /// <param name="draggingStartingPoint">Dragging starting point</param>
        protected override void SendRequestToGetDataObject(MouseEventArgs mouseEventArgs, Point draggingStartingPoint)
        {
            var extensionHandle = AssociatedObject as ExtensionHandle;
            if (extensionHandle == null)
                return;

            // The drop info is stored under the BaseElementDropInfo type key, which is the key
            // ExtensionHandleDropBehavior reads back, so both sides must use the same key.
            var dataObject = new DataObject();

            var elementDropInfo = new ExtensionHandleDropInfo(extensionHandle);
            dataObject.SetData(typeof(BaseElementDropInfo), elementDropInfo);

            // The data object is not returned; it goes to message subscribers together with the
            // handle and the mouse event.
            Messager.Instance.Publish(new DataObjectOfDraggedElementFetchedMessage(extensionHandle,
                mouseEventArgs, dataObject, extensionHandle));
        }

        /// <inheritdoc />
        /// <summary>
        /// Method creating new adorner for specific drag behavior
        /// </summary>
        protected override AdornerLayer CreateAdorner(BaseElement draggedElement)
        {
            // Get frameworkElement which provide as the drag source
            BaseDragBehavior.DragScope = Application.Current.MainWindow.Content as FrameworkElement;

            var blockElement = AssociatedObject.GetParent<BlockElement>();

            // Get host to get adorner layer
            var host = blockElement.GetParent<DiagramHost>();

            // If the block is not placed inside a DiagramHost, no adorner is created
            if (host == null)
            {
                Logger.Instance.Error("Extension handle is not placed inside a diagram host");
                return null;
            }

            var adornerLayer = AdornerLayer.GetAdornerLayer(host);

            // The adorner is shared through a static member and is tied to the element it adorns,
            // so it is reused only for the same host and rebuilt for another one.
            if (ExtensionHandleAdorner == null ||
                ExtensionHandleAdorner.AdornedElement != host)
            {
                ExtensionHandleAdorner = new ExtensionHandleAdorner(host);
            }

            // The block to copy is set on every drag, even when the adorner is reused.
            ExtensionHandleAdorner.SetElementForCopy(blockElement);

            // Add adorner to layer
            adornerLayer.Add(ExtensionHandleAdorner);

            // return the adorner layer
            return adornerLayer;
        }

        /// <inheritdoc />
        /// <summary>
        /// Override to add additional logic to remove target adorner
        /// </summary>
        /// <param name="layer"></param>
        protected override void RemoveAdorner(AdornerLayer layer)
        {
            // The shared adorner is removed while still referenced; it is cleared only after the
            // base removal.
            layer.Remove(ExtensionHandleAdorner);

            base.RemoveAdorner(layer);

            // The drop is over: the drop behavior of the diagram no longer follows this adorner.
            ExtensionHandleAdorner = null;
        }

        /// <inheritdoc />
        /// <summary>
        /// On drag occurring
        /// Drag event is capture trough preview - the event is raised before the drag event
        /// </summary>
        /// <param name="mouseEventArgs">Dragging mouse event</param>
        protected override void PreviewAssociatedObjectOnDrag(MouseEventArgs mouseEventArgs)
        {
            var extensionHandle = AssociatedObject as ExtensionHandle;

            // The start point is measured against the parent block, so a handle outside a block
            // gets no update.
            var blockElement = extensionHandle?.GetParent<BlockElement>();
            if (blockElement == null)
                return;

            // Update adorner
            ExtensionHandleAdorner?.SetStartDraggingPoint(mouseEventArgs.GetPosition(blockElement));
        }
    }
}
