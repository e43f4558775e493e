using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interactivity;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Core.Messages.UserInterface;
using Dravevio.Tools.Common.Messaging;

namespace Dravevio.NextGenAP.Core.Behaviors
{
    /// <summary>
    /// What the drag behaviors share.
    /// </summary>
    public abstract class BaseDragBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Gets or sets the element the mouse may drag over during a drag: it accepts drops for the time of the drag and
        /// its adorners are redrawn as the mouse moves.
        /// </summary>
        public static FrameworkElement DragScope { get; set; }
    }

    /// <summary>
    /// Drags <typeparamref name="T"/> elements, or elements out of a list: once the mouse has moved past the drag
    /// threshold with the left button down, the subclass publishes the data of the dragged element in a
    /// <see cref="DataObjectOfDraggedElementFetchedMessage"/>, and the behavior runs the drag and drop operation with it.
    /// </summary>
    /// <typeparam name="T">Type of the dragged elements</typeparam>
    public abstract class BaseDragBehavior<T> : BaseDragBehavior where T : BaseElement
    {
        private Point _draggingStartingPoint;
        private bool _isMouseDown;
        private bool _isDragging;
        private AdornerLayer _dragAdornerLayer;

        /// <summary>
        /// Gets or sets the adorner that shows where the dragged element may land.
        /// </summary>
        public Adorner PositionAdorner { get; set; }

        /// <inheritdoc />
        protected override void OnAttached()
        {
            // The innermost dragged element starts the drag: the events bubble, and a started drag handles the move.
            AssociatedObject.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnMouseLeftButtonDown), true);
            AssociatedObject.MouseMove += OnMouseMove;
            AssociatedObject.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnMouseLeftButtonUp), true);
            Messager.Instance.Subscribe<DataObjectOfDraggedElementFetchedMessage>(OnDataObjectOfDraggedElementFetched);
        }

        /// <inheritdoc />
        protected override void OnDetaching()
        {
            AssociatedObject.RemoveHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnMouseLeftButtonDown));
            AssociatedObject.MouseMove -= OnMouseMove;
            AssociatedObject.RemoveHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(OnMouseLeftButtonUp));
            Messager.Instance.Unsubscribe<DataObjectOfDraggedElementFetchedMessage>(OnDataObjectOfDraggedElementFetched);
        }

        /// <summary>
        /// Called when a drag starts, once the adorner of the drag has been added and before the drag and drop operation
        /// runs.
        /// </summary>
        protected virtual void PreviewAssociatedObjectOnDrag(MouseEventArgs mouseEventArgs)
        {
            // Hook for subclasses.
        }

        /// <summary>
        /// Requests the data of the dragged element: publishes a <see cref="DataObjectOfDraggedElementFetchedMessage"/>
        /// whose source is the associated object, at once or when the element has been fetched.
        /// </summary>
        protected abstract void SendRequestToGetDataObject(MouseEventArgs mouseEventArgs, Point draggingStartingPoint);

        /// <summary>
        /// Adds the adorner that follows the drag; none by default.
        /// </summary>
        /// <returns>The adorner layer it was added to, or null</returns>
        protected virtual AdornerLayer CreateAdorner(BaseElement draggedElement)
        {
            return null;
        }

        /// <summary>
        /// Removes the adorners of the drag from <paramref name="layer"/> and redraws it.
        /// </summary>
        protected virtual void RemoveAdorner(AdornerLayer layer)
        {
            if (PositionAdorner != null)
            {
                layer.Remove(PositionAdorner);
            }

            layer.Update();
        }

        /// <summary>
        /// Called when the dragged element has been dropped or the drag was cancelled.
        /// </summary>
        protected virtual void OnDroppedElement()
        {
            // Hook for subclasses.
        }

        /// <summary>
        /// Ends the drag: the mouse is released and the next press can start a new drag.
        /// </summary>
        protected virtual void AssociatedObjectOnDragEnd(MouseEventArgs mouseEventArgs)
        {
            _isMouseDown = false;
            _isDragging = false;

            if (AssociatedObject != null && AssociatedObject.IsMouseCaptured)
            {
                AssociatedObject.ReleaseMouseCapture();
            }
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _isMouseDown = true;
            _draggingStartingPoint = e.GetPosition(AssociatedObject);
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // A drag of an inner element swallows the mouse-up: a move with the button released ends the press.
            _isMouseDown &= e.LeftButton == MouseButtonState.Pressed;
            if (!_isMouseDown || _isDragging || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            var offset = e.GetPosition(AssociatedObject) - _draggingStartingPoint;
            if (System.Math.Abs(offset.X) < SystemParameters.MinimumHorizontalDragDistance
                && System.Math.Abs(offset.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            _isDragging = true;
            e.Handled = true;
            SendRequestToGetDataObject(e, _draggingStartingPoint);
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (_isDragging)
            {
                AssociatedObjectOnDragEnd(e);
            }

            _isMouseDown = false;
        }

        private void OnDataObjectOfDraggedElementFetched(DataObjectOfDraggedElementFetchedMessage message)
        {
            if (AssociatedObject == null || !ReferenceEquals(message.Source, AssociatedObject))
            {
                // Another element is dragged: its drag swallows the mouse-up that would end this behavior's press.
                _isMouseDown = false;
                return;
            }

            _dragAdornerLayer = CreateAdorner(message.Element);
            PreviewAssociatedObjectOnDrag(message.MouseEventArgs);

            var dragScope = DragScope;
            var scopeAllowedDrop = dragScope?.AllowDrop ?? false;
            if (dragScope != null)
            {
                dragScope.AllowDrop = true;
                dragScope.PreviewDragOver += OnDragScopePreviewDragOver;
            }

            try
            {
                DragDrop.DoDragDrop(message.Source, message.DataObject, DragDropEffects.Move | DragDropEffects.Copy);
            }
            finally
            {
                if (dragScope != null)
                {
                    dragScope.PreviewDragOver -= OnDragScopePreviewDragOver;
                    dragScope.AllowDrop = scopeAllowedDrop;
                }

                if (_dragAdornerLayer != null)
                {
                    RemoveAdorner(_dragAdornerLayer);
                    _dragAdornerLayer = null;
                }

                OnDroppedElement();
                AssociatedObjectOnDragEnd(message.MouseEventArgs);
            }
        }

        private void OnDragScopePreviewDragOver(object sender, DragEventArgs e)
        {
            _dragAdornerLayer?.Update();
        }
    }
}
