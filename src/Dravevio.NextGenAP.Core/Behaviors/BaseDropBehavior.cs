using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Dravevio.NextGenAP.Controls.Models.DropInfos;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Messages.UserInterface;
using Dravevio.NextGenAP.Core.Models;
using Dravevio.Tools.Common.Messaging;

namespace Dravevio.NextGenAP.Core.Behaviors
{
    /// <summary>
    /// Lets <typeparamref name="T"/> elements be dropped on the associated object, a host or a list. An element that is
    /// an item of the target is moved; one from a host dropped on a list is removed from its host; any other is copied
    /// into the target.
    /// </summary>
    /// <typeparam name="T">Type of the dropped elements</typeparam>
    public abstract class BaseDropBehavior<T> : Behavior<FrameworkElement> where T : BaseElement
    {
        /// <summary>
        /// The distance from the edge of the scroll viewer within which a drag scrolls it.
        /// </summary>
        private const double AutoScrollMargin = 20;

        /// <summary>
        /// Gets the associated object as an items control, or null when it is none.
        /// </summary>
        protected ItemsControl AssociatedObjectItemsControl => AssociatedObject as ItemsControl;

        /// <inheritdoc />
        protected override void OnAttached()
        {
            AssociatedObject.AllowDrop = true;
            AssociatedObject.DragOver += OnDragOver;
            AssociatedObject.Drop += OnDrop;
        }

        /// <inheritdoc />
        protected override void OnDetaching()
        {
            AssociatedObject.DragOver -= OnDragOver;
            AssociatedObject.Drop -= OnDrop;
        }

        /// <summary>
        /// Gets the drop info of the dragged data when the behavior takes it, or null.
        /// </summary>
        protected abstract BaseElementDropInfo PreviewAssociatedObjectOnDrop(DragEventArgs dragEventArgs);

        /// <summary>
        /// Creates the element that lands on the target for a dropped element that is not one of its items.
        /// </summary>
        protected abstract BaseElement CreateNewElement(BaseElementDropInfo elementDropInfo);

        /// <summary>
        /// Called after a new element has landed on the target.
        /// </summary>
        /// <param name="element">The new element</param>
        /// <param name="originalElement">The dragged element</param>
        /// <param name="mousePosition">The drop position relative to the target</param>
        protected abstract void AssociatedObjectOnNewElementDropEnd(BaseElement element, BaseElement originalElement, Point mousePosition);

        /// <summary>
        /// Called when an item of the target has been dropped on it again, at <paramref name="mousePosition"/>.
        /// </summary>
        protected virtual void AssociatedObjectOnExistingElementDrop(BaseElement element, Point mousePosition)
        {
            // Hook for subclasses.
        }

        /// <summary>
        /// Called when an element of a host has been dropped on <paramref name="dropTargetElement"/>, which is no host.
        /// </summary>
        protected virtual void AssociatedObjectOnRemovingExistingElementDrop(BaseElement element, FrameworkElement dropTargetElement)
        {
            // Hook for subclasses.
        }

        /// <summary>
        /// Puts a new element into the target's items; elements that are placed by their snapping behavior are not.
        /// </summary>
        protected virtual void UpdateAssociatedObjectItemsControl(BaseElement element)
        {
            // Hook for subclasses.
        }

        /// <summary>
        /// Shows, when the behavior takes the dragged data, that it may be dropped here, and scrolls the scroll viewer of
        /// the target when the mouse is at its right or bottom edge, publishing an <see cref="AutoScrollMessage"/> so that
        /// the host grows. The other drop behaviors of the target leave the effect alone.
        /// </summary>
        protected virtual void AssociatedObjectOnDragOver(DragEventArgs dragEventArgs)
        {
            if (PreviewAssociatedObjectOnDrop(dragEventArgs) == null)
            {
                return;
            }

            dragEventArgs.Effects = DragDropEffects.Move;

            var scrollViewer = AssociatedObject.GetParent<ScrollViewer>();
            if (scrollViewer == null)
            {
                return;
            }

            var position = dragEventArgs.GetPosition(scrollViewer);
            if (position.X > scrollViewer.ViewportWidth - AutoScrollMargin)
            {
                scrollViewer.LineRight();
                Messager.Instance.Publish(new AutoScrollMessage(scrollViewer, AutoScrollMessage.ScrollingDirection.Right));
            }
            else if (position.Y > scrollViewer.ViewportHeight - AutoScrollMargin)
            {
                scrollViewer.LineDown();
                Messager.Instance.Publish(new AutoScrollMessage(scrollViewer, AutoScrollMessage.ScrollingDirection.Down));
            }
        }

        private void OnDragOver(object sender, DragEventArgs e)
        {
            AssociatedObjectOnDragOver(e);
        }

        private void OnDrop(object sender, DragEventArgs e)
        {
            var dropInfo = PreviewAssociatedObjectOnDrop(e);
            if (dropInfo == null)
            {
                return;
            }

            e.Handled = true;
            var element = dropInfo.Element;
            var mousePosition = e.GetPosition(AssociatedObject);

            if (AssociatedObjectItemsControl != null && AssociatedObjectItemsControl.Items.Contains(element))
            {
                AssociatedObjectOnExistingElementDrop(element, mousePosition);
                return;
            }

            if (!(AssociatedObject is BaseHost) && element.GetParent<BaseHost>() != null)
            {
                AssociatedObjectOnRemovingExistingElementDrop(element, AssociatedObject);
                return;
            }

            var newElement = CreateNewElement(dropInfo);
            if (newElement == null)
            {
                return;
            }

            UpdateAssociatedObjectItemsControl(newElement);
            AssociatedObjectOnNewElementDropEnd(newElement, element, mousePosition);
        }
    }
}
