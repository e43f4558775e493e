namespace Dravevio.NextGenAP.Controls.Behaviors.DragAndDrop
{
    using System.Windows;
    using System.Windows.Controls;
    using Dravevio.NextGenAP.Controls.Abstract;
    using Dravevio.NextGenAP.Controls.Hosts;
    using Dravevio.NextGenAP.Controls.Messages.AppMessages;
    using Dravevio.NextGenAP.Controls.Models.DropInfos;
    using Dravevio.NextGenAP.Core.BaseClasses;
    using Dravevio.NextGenAP.Core.Behaviors;
    using Dravevio.NextGenAP.Core.Models;
    using Dravevio.NextGenAP.Core.Unmanaged;
    using Dravevio.Tools.Common.Messaging;

    /// <summary>
    /// <see cref="BaseDropBehavior{Element}"/> for works Diagram output list
    /// </summary>
    public class DiagramOutputListDropBehavior : BaseDropBehavior<BaseIoElement>
    {
        /// <inheritdoc />
        protected override BaseElementDropInfo PreviewAssociatedObjectOnDrop(DragEventArgs dragEventArgs)
        {
            // The as-cast yields null when the data is absent or is another kind of drop info.
            return dragEventArgs.Data.GetData(typeof(BaseElementDropInfo)) as IoElementDropInfo;
        }

        /// <inheritdoc />
        protected override BaseElement CreateNewElement(BaseElementDropInfo elementDropInfo)
        {
            // The dragged element itself is passed on, not a copy as in IoElementDropBehavior.
            return elementDropInfo.Element;
        }

        /// <inheritdoc />
        protected override void AssociatedObjectOnRemovingExistingElementDrop(BaseElement element, FrameworkElement dropTargetElement)
        {
            // A block output sits in its diagram: the application is asked for the diagram output under the mouse as well
            AssociatedObjectOnNewElementDropEnd(element, element, MouseHelper.GetPosition(dropTargetElement));
        }

        /// <inheritdoc />
        protected override void AssociatedObjectOnNewElementDropEnd(BaseElement element, BaseElement originalElement, Point mousePosition)
        {
            // A target that is not an ItemsControl, or a missing sequence host, ends the drop
            // without publishing anything.
            if (!(this.AssociatedObject is ItemsControl outputElementsList))
            {
                return;
            }

            var sequenceHost = SequenceHostHelper.Resolve().GetHost();
            if (sequenceHost == null)
            {
                return;
            }

            // Request the diagram output for the channel and drive node of the sequence host
            Messager.Instance.Publish(new FetchDiagramOutputFromShelfMessage(sequenceHost.Channel, sequenceHost.DriveNode, outputElementsList, element as BaseIoElement, mousePosition));
        }
    }
}
