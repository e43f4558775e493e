using System.Windows;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.Messages.ElementDroppedMessages;
using Dravevio.NextGenAP.Controls.Models.DropInfos;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Behaviors;
using Dravevio.NextGenAP.Core.Models;
using Dravevio.Tools.Common.Messaging;

namespace Dravevio.NextGenAP.Controls.Behaviors.DragAndDrop;

/// <summary>
/// Drop behavior for <see cref="BaseIoElement" />.
/// </summary>
/// <seealso cref="BaseDropBehavior{BaseIoElement}" />
public class IoElementDropBehavior : BaseDropBehavior<BaseIoElement>
{
    /// <inheritdoc />
    protected override BaseElementDropInfo PreviewAssociatedObjectOnDrop(DragEventArgs dragEventArgs)
    {
        // This check if there is a dragged element before continuing.
        if (dragEventArgs.Data.GetData(typeof(BaseElementDropInfo)) is not IoElementDropInfo dragState)
        {
            return null;
        }

        // This check if the element is already used.
        if (dragState.Element.IsUsed)
        {
            // Returning null here, as for missing drop info, refuses an element that is already in
            // use.
            return null;
        }
        
        return dragState;
    }

    /// <summary>
    /// Removes the existing element that has been dropped.
    /// </summary>
    /// <param name="element">The element.</param>
    /// <param name="dropTargetElement">The drop target element.</param>
    protected override void AssociatedObjectOnRemovingExistingElementDrop(BaseElement element, FrameworkElement dropTargetElement)
    {
        // Dropping an existing element on the shelf only publishes a message. The subscribers
        // decide whether it is removed.
        Messager.Instance.Publish(new ExistingIoElementDroppedToShelfMessage(element, dropTargetElement));
    }

    /// <summary>
    /// Addresses the existing element drop.
    /// </summary>
    /// <param name="element">The element.</param>
    /// <param name="mousePosition">The mouse position.</param>
    protected override void AssociatedObjectOnExistingElementDrop(BaseElement element, Point mousePosition)
    {
        // The same element is passed as both element and original, because an existing element is
        // moved rather than copied.
        Messager.Instance.Publish(new ExistingIoElementDroppedMessage(element as BaseIoElement, element as BaseIoElement, mousePosition));
    }

    /// <summary>
    /// Addresses the new element drop start.
    /// </summary>
    /// <param name="elementDropInfo">The element state.</param>
    /// <returns>
    /// The element.
    /// </returns>
    protected override BaseElement CreateNewElement(BaseElementDropInfo elementDropInfo)
    {
        var element = (BaseIoElement)elementDropInfo.Element;
        // A deep copy is placed, never the dragged element itself, so the source can be dropped
        // again.
        var elementToReturn = (BaseIoElement)element.DeepCopy();

        // GiP #66422 can't check typeof(element) is BaseBlockIoElement because some IO element type are derived from a
        // intermediate no abstract class.
        if (elementToReturn is BaseBlockIoElement)
        {
            var baseBlockIoElement = (BaseBlockIoElement)element;
            var blockIoElementToReturn = (BaseBlockIoElement)elementToReturn;

            // Each allowed group of the original is added only if the copy lacks it, so groups the
            // copy already holds are not duplicated.
            foreach (var type in baseBlockIoElement.AllowedIoGroups)
            {
                if (!blockIoElementToReturn.AllowedIoGroups.Contains(type))
                {
                    blockIoElementToReturn.AllowedIoGroups.Add(type);
                }
            }

            return blockIoElementToReturn;
        }
        else
        {
            return elementToReturn;
        }
    }

    /// <summary>
    /// Addresses the new element drop.
    /// </summary>
    /// <param name="element">The element.</param>
    /// <param name="originalElement">The originalElement.</param>
    /// <param name="mousePosition">The mouse position.</param>
    protected override void AssociatedObjectOnNewElementDropEnd(BaseElement element, BaseElement originalElement, Point mousePosition)
    {
        // The copy and the dragged original are passed separately, unlike for an existing element.
        Messager.Instance.Publish(new NewIoElementDroppedMessage(element as BaseIoElement, originalElement as BaseIoElement, mousePosition));
    }
}
