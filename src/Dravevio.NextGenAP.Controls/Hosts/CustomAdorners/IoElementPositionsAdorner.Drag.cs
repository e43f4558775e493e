namespace Dravevio.NextGenAP.Controls.Hosts.CustomAdorners
{
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Windows;
    using Dravevio.NextGenAP.Controls.Abstract;
    using Dravevio.NextGenAP.Controls.BlockElements;
    using Dravevio.NextGenAP.Controls.Hosts.CustomAdorners.Abstract;
    using Dravevio.NextGenAP.Controls.Hosts.CustomAdorners.Abstract.Automation;
    using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements;
    using Dravevio.NextGenAP.Controls.Models;
    using Dravevio.NextGenAP.Controls.Models.DropInfos;
    using Dravevio.NextGenAP.Core.BaseClasses;
    using Dravevio.NextGenAP.Core.Models;
    using System.Windows.Automation.Peers;
    using System.Windows.Documents;
    using System.Windows.Media;

    /// <summary>
    /// Represents a box which shows the possible I/O element input positions. 
    /// </summary>
    public partial class IoElementPositionsAdorner : AccessableAdorner
    {
        /// <summary>
        /// Gets the available positions count.
        /// </summary>
        /// <value>
        /// The available positions count.
        /// </value>
        public int AvailablePositionsCount
        {
            get
            {
                // Counts the placeholder list ArrangeOverride refills; it is read from the
                // resolved host helper, not from this adorner.
                return DiagramHostHelper.Resolve().LastAvailableIoElementPositions.Count();
            }
        }

        /// <summary>
        /// Handles the PreviewDragOver event of the AssociatedObject control.
        /// Paints all available IO element positions.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.DragEventArgs"/> instance containing the event data.</param>
        private void OnAssociatedObjectPreviewDragOver(object sender, DragEventArgs e)
        {
            // With nothing dragged there is no position to search.
            if (CurrentDraggedElement == null)
            {
                return;
            }
            
            // The mouse position is relative to the sender, while the host comes from
            // DiagramHostHelper.
            var mousePosition = e.GetPosition((UIElement)sender);
            var host = DiagramHostHelper.Resolve().GetHost();

            this.FindClosestAvailablePlace(mousePosition, host);
        }

        /// <summary>
        /// Finds the closest available place for the current dragged Io-Element at the mouse position.
        /// (UNIT TEST BACKDOOR !!!)
        /// </summary>
        /// <param name="mousePosition">The mouse position.</param>
        /// <param name="diagramHost">The diagram host.</param>
        /// <param name="draggedElement">The dragged element.</param>
        public void FindClosestAvailablePlace_ONLY_UNIT_TESTS(Point mousePosition, DiagramHost diagramHost, BaseBlockIoElement draggedElement)
        {
            // Sets the dragged element directly, since no drag event runs in a test.
            this.CurrentDraggedElement = draggedElement;
            this.FindClosestAvailablePlace(mousePosition, diagramHost);
        }

        /// <summary>
        /// Finds the closest available place for the current dragged Io-Element at the mouse position.
        /// </summary>
        /// <param name="mousePosition">The mouse position.</param>
        /// <param name="diagramHost">The diagram host.</param>
        private void FindClosestAvailablePlace(Point mousePosition, DiagramHost diagramHost)
        {
            if (diagramHost == null || CurrentDraggedElement == null)
            {
                return;
            }

            // This search runs before the try, so its exceptions are not caught here.
            BlockIoPlaceholder closestInputPlaceholder = diagramHost.FindClosestAvailableInputPlaceholder(mousePosition, CurrentDraggedElement, CurrentDraggedElement.Placeholder);
            Point potentialClosestPositionInputBlock = new Point(0, 0);
            Point potentialClosestPositionStandAloneElement = new Point(0, 0);
            try
            {
                double currentX = CurrentDraggedElement.X;
                double currentY = CurrentDraggedElement.Y;

                // An element attached to a block has block-relative coordinates. They are
                // converted to host coordinates before the standalone search.
                if (CurrentDraggedElement.Placeholder != null &&
                    CurrentDraggedElement.Placeholder.ParentBlock != null)
                {
                    potentialClosestPositionInputBlock = diagramHost.ConvertBlockPointToHostPoint(CurrentDraggedElement.Placeholder.ParentBlock, new Point(CurrentDraggedElement.X, CurrentDraggedElement.Y));
                    currentX = potentialClosestPositionInputBlock.X;
                    currentY = potentialClosestPositionInputBlock.Y;
                }

                potentialClosestPositionStandAloneElement = diagramHost.FindClosestAvailablePlaceForStandAloneInput(mousePosition, CurrentDraggedElement, new Point(currentX, currentY));
            }
            catch (System.Exception)
            {
                // Without a closest input placeholder there is nothing left to show.
                if (closestInputPlaceholder == null)
                {
                    this.ClearClosestAvailablePositions();
                    return;
                }
            }
            
            // A failed standalone search leaves (0,0), which the X > 0 and Y > 0 checks treat as
            // no standalone position.
            if (closestInputPlaceholder != null)
            {
                // The exact type is compared, so subclasses of BooleanIoElement or
                // NumericIoElement take the standalone branch.
                if (CurrentDraggedElement.GetType() == typeof(BooleanIoElement) ||
                    CurrentDraggedElement.GetType() == typeof(NumericIoElement))
                {
                    this.SetClosestAvailableIoElementPosition(closestInputPlaceholder);
                }
                else
                {
                    Point closestPosition = diagramHost.ConvertBlockPointToHostPoint(closestInputPlaceholder.ParentBlock, new Point(closestInputPlaceholder.X, closestInputPlaceholder.Y));

                    // The standalone position wins only when strictly closer to the mouse than the
                    // placeholder; a tie goes to the placeholder.
                    if (PointExtensions.DistanceTo(potentialClosestPositionStandAloneElement, mousePosition) < PointExtensions.DistanceTo(closestPosition, mousePosition) &&
                        potentialClosestPositionStandAloneElement.X > 0 &&
                        potentialClosestPositionStandAloneElement.Y > 0)
                    {
                        this.SetClosestAvailableStandAlonePosition(potentialClosestPositionStandAloneElement);
                    }
                    else
                    {
                        this.SetClosestAvailableIoElementPosition(closestInputPlaceholder);
                    }
                }
            }
            else if (CurrentDraggedElement.GetType() == typeof(BooleanIoElement) ||
                     CurrentDraggedElement.GetType() == typeof(NumericIoElement))
            {
                this.ClearClosestAvailablePositions();
            }
            else if (potentialClosestPositionStandAloneElement.X > 0 && potentialClosestPositionStandAloneElement.Y > 0)
            {
                this.SetClosestAvailableStandAlonePosition(potentialClosestPositionStandAloneElement);
            }
            else
            {
                this.ClearClosestAvailablePositions();
            }

            // Redrawn in every case so the highlight follows the new result.
            this.InvalidateVisual();
        }

        /// <summary>
        /// Sets the closest available I/O element position to the specified input placeholder.
        /// </summary>
        /// <param name="closestInputPlaceholder">The previously determined closest input placeholder.</param>
        private void SetClosestAvailableIoElementPosition(BlockIoPlaceholder closestInputPlaceholder)
        {
            // Only one of placeholder or standalone position is kept at a time. The adorner and
            // the host helper are updated together.
            LastClosestAvailableStandAlonePosition = default(Rect);
            LastClosestAvailableIoElementPosition = closestInputPlaceholder;
            DiagramHostHelper.Resolve().LastClosestAvailableIoElementPosition = LastClosestAvailableIoElementPosition;
            DiagramHostHelper.Resolve().LastClosestAvailableStandAlonePosition = new Rect(-1, -1, 0, 0);
        }

        /// <summary>
        /// Sets the closest available standalone position to the specified point.
        /// </summary>
        /// <param name="mousePoint">The closest standalone position.</param>
        private void SetClosestAvailableStandAlonePosition(Point mousePoint)
        {
            // OnRender highlights a standalone rect only when it equals this one exactly, in
            // position and size.
            LastClosestAvailableStandAlonePosition = new Rect(mousePoint.X, mousePoint.Y, CurrentDraggedElement.ActualWidth, CurrentDraggedElement.ActualHeight);
            LastClosestAvailableIoElementPosition = null;
            DiagramHostHelper.Resolve().LastClosestAvailableIoElementPosition = null;
            DiagramHostHelper.Resolve().LastClosestAvailableStandAlonePosition = LastClosestAvailableStandAlonePosition;
        }

        /// <summary>
        /// Clears the closest available I/O element and standalone positions.
        /// </summary>
        private void ClearClosestAvailablePositions()
        {
            LastClosestAvailableStandAlonePosition = default(Rect);
            LastClosestAvailableIoElementPosition = null;
            DiagramHostHelper.Resolve().LastClosestAvailableIoElementPosition = null;
            DiagramHostHelper.Resolve().LastClosestAvailableStandAlonePosition = new Rect(-1, -1, 0, 0);
        }

        /// <summary>
        /// Arranges the content of a <see cref="T:System.Windows.Controls.Primitives.Popup" /> element.
        /// </summary>
        /// <param name="finalSize">The final area within the parent that this object should use to arrange itself and its children.</param>
        /// <returns>
        /// The actual size that is used after the element is arranged in layout.
        /// </returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            if (CurrentDraggedElement == null)
            {
                return base.ArrangeOverride(finalSize);
            }

            List<BlockIoPlaceholder> availableIoElementPositions = DiagramHostHelper.Resolve().LastAvailableIoElementPositions;
            // The shared list is cleared and refilled in place, so other holders of it see the new
            // positions.
            availableIoElementPositions.Clear();

            // An additional output of its own block offers no other positions.
            if (CurrentDraggedElement.Placeholder != null &&
                CurrentDraggedElement.Placeholder.ParentBlock != null &&
                CurrentDraggedElement.Placeholder.ParentBlock.GetAdditionalOutputs().Select(placeholder => placeholder.IoElement).Any(this.IsAvailableIoElement))
            {
                // With no placeholder positions, the standalone positions are cleared too.
                DiagramHostHelper.Resolve().LastAvailableStandAlonePositions.Clear();
                return base.ArrangeOverride(finalSize);
            }

            var blocks = ((DiagramHost)this.AdornedElement).GetBlockElements();
            // Only visible inputs are offered whose element type is the dragged type or one of its
            // bases.
            availableIoElementPositions.AddRange(blocks.SelectMany(block => block.VisibleInputPlaceholders).Where(this.CanConnect));

            if (CurrentDraggedElement.Placeholder != null &&
                CurrentDraggedElement.Placeholder.ParentBlock != null)
            {
                // An element attached to a block may always go back to its own placeholder.
                availableIoElementPositions.Add(CurrentDraggedElement.Placeholder);
            }

            // Boolean and numeric elements get no standalone positions.
            if (CurrentDraggedElement.GetType() == typeof(BooleanIoElement) ||
                CurrentDraggedElement.GetType() == typeof(NumericIoElement))
            {
                DiagramHostHelper.Resolve().LastAvailableStandAlonePositions.Clear();
                return base.ArrangeOverride(finalSize);
            }

            // Get all spots where we can drop the current I/O element.
            var availableInputPoints = ((DiagramHost)this.AdornedElement).GetAvailableStandAloneInputPoints(CurrentDraggedElement);
            List<Rect> availableStandAlonePositions = new List<Rect>();
            foreach (Point availableInputPoint in availableInputPoints)
            {
                // Rect is a struct, so bounds is a copy; only its position is moved, keeping the
                // element's size.
                Rect bounds = CurrentDraggedElement.Bounds;
                bounds.X = availableInputPoint.X;
                bounds.Y = availableInputPoint.Y;
                availableStandAlonePositions.Add(bounds);
            }

            // A standalone element may also stay where it is.
            if (CurrentDraggedElement.Placeholder == null ||
                CurrentDraggedElement.Placeholder.ParentBlock == null)
            {
                availableStandAlonePositions.Add(new Rect(CurrentDraggedElement.X,
                    CurrentDraggedElement.Y,
                    CurrentDraggedElement.ActualWidth,
                    CurrentDraggedElement.ActualHeight));
            }

            // Unlike the placeholder list, this list is replaced, not refilled.
            DiagramHostHelper.Resolve().LastAvailableStandAlonePositions = availableStandAlonePositions;

            return base.ArrangeOverride(finalSize);
        }

        /// <summary>
        /// Handles the Drag event of an I/O element.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DragEventArgs"/> instance containing the event data.</param>
        private void OnIoElementDrag(object sender, DragEventArgs e)
        {
            IDataObject dataObject = e.Data;
            IoElementDropInfo dropInfo = dataObject.GetData(typeof(BaseElementDropInfo)) as IoElementDropInfo;
            BaseBlockIoElement element = null;

            // Data without an IoElementDropInfo ends the display. A drop info whose element is not
            // a block i/o element leaves the state unchanged.
            if (dropInfo == null)
            {
                this.CurrentDraggedElement = null;
                this.ButtonIsDown = false;
                return;
            }

            element = dropInfo.Element as BaseBlockIoElement;

            if (element == null)
            {
                return;
            }

            this.CurrentDraggedElement = element;
            this.ButtonIsDown = true;
        }

        /// <summary>
        /// Handles the Leave event of an I/O element.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DragEventArgs"/> instance containing the event data.</param>
        private void OnIoElementLeave(object sender, DragEventArgs e)
        {
            this.ClearAdorner();
        }

        /// <summary>
        /// Initializes and attaches a <see cref="IoElementPositionsAdorner"/> to the specified <see cref="DiagramHost"/>.
        /// This enables this IoElementPositionsAdorner to dynamically draw on its instance.
        /// </summary>
        /// <param name="associatedObject">The associated object.</param>
        public static void Initialize(DiagramHost associatedObject)
        {
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(associatedObject);
            if (adornerLayer == null)
            {
                return;
            }

            Adorner[] adorners = adornerLayer.GetAdorners(associatedObject);

            // At most one such adorner is added per host.
            if ((adorners == null) || (adorners.OfType<IoElementPositionsAdorner>().Any() == false))
            {
                adornerLayer.Add(new IoElementPositionsAdorner(associatedObject));
            }
        }

        /// <summary>
        /// Gets an Adorner of the specified <see cref="DiagramHost"/> .
        /// </summary>
        /// <param name="associatedObject">The associated object.</param>
        /// <returns>The attached adorner or <c>null</c>.</returns>
        public static IoElementPositionsAdorner GetAdorner(DiagramHost associatedObject)
        {
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(associatedObject);
            if (adornerLayer == null)
            {
                return null;
            }

            Adorner[] adorners = adornerLayer.GetAdorners(associatedObject);

            if (adorners == null)
            {
                return null;
            }

            IoElementPositionsAdorner adorner = adorners.OfType<IoElementPositionsAdorner>().FirstOrDefault();
            if (adorner == null)
            {
                return null;
            }

            return adorner;
        }

        /// <summary>
        /// When overridden in a derived class, participates in rendering operations that are directed by the layout system. The rendering instructions for this element are not used directly when this method is invoked, and are instead preserved for later asynchronous use by layout and drawing.
        /// </summary>
        /// <param name="drawingContext">The drawing instructions for a specific element. This context is provided to the layout system.</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // Nothing is drawn unless a drag is under way.
            if (!this.ButtonIsDown)
            {
                return;
            }

            Brush positionsActiveBrush = this.FindResource(ColorsAndBrushes.PositionsActiveAdornerBrushKey) as Brush;
            Brush positionsCorrectible = this.FindResource(ColorsAndBrushes.PositionsCorrectibleAdornerBrushKey) as Brush;

            System.Windows.Media.PathFigure pathFigure = null;
            if (CurrentDraggedElement != null)
            {
                // Every position is drawn with the outline of the dragged element.
                pathFigure = new PathFigure();
                CurrentDraggedElement.DrawBlockIoElement(ref pathFigure);
            }

            foreach (BlockIoPlaceholder availableIoElementPosition in DiagramHostHelper.Resolve().LastAvailableIoElementPositions)
            {
                Point position = DiagramHostHelper.Resolve().ConvertBlockPointToHostPoint(availableIoElementPosition.ParentBlock, new Point(
                                                                                            availableIoElementPosition.X,
                                                                                            availableIoElementPosition.Y));
                drawingContext.PushTransform(new TranslateTransform(position.X, position.Y));
                // Only the closest placeholder, matched by reference, is filled; the rest get only
                // the outline.
                var brushToDraw = LastClosestAvailableIoElementPosition == availableIoElementPosition ? positionsActiveBrush : null;
                drawingContext.DrawGeometry(brushToDraw, new Pen(positionsCorrectible, .6), new PathGeometry(new List<PathFigure> { pathFigure }));
                drawingContext.Pop();
            }

            // Also paint the available (stand alone) Io-Elements.
            foreach (Rect availableStandAlonePosition in DiagramHostHelper.Resolve().LastAvailableStandAlonePositions)
            {
                drawingContext.PushTransform(new TranslateTransform(availableStandAlonePosition.X
                    , availableStandAlonePosition.Y));
                // Rect compares by value, so the closest rect is matched by position and size.
                Brush brushToDraw = LastClosestAvailableStandAlonePosition == availableStandAlonePosition ? positionsActiveBrush : null;
                drawingContext.DrawGeometry(brushToDraw, new Pen(positionsCorrectible, .6), new PathGeometry(new List<PathFigure> { pathFigure }));
                drawingContext.Pop();
            }
        }

        /// <summary>
        /// Clears this <see cref="IoElementPositionsAdorner"/> of the specified AssociatedObject.
        /// </summary>
        /// <param name="associatedObject">The associated object.</param>
        public static void ClearAdorner(BaseConnectionHost associatedObject)
        {
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(associatedObject);
            Adorner[] adorners;
            if (adornerLayer == null)
            {
                return;
            }

            adorners = adornerLayer.GetAdorners(associatedObject);

            if (adorners == null)
            {
                return;
            }

            // A missing layer or adorner is ignored.
            IoElementPositionsAdorner adorner = adorners.OfType<IoElementPositionsAdorner>().FirstOrDefault();
            if (adorner == null)
            {
                return;
            }

            if (adorner != null)
            {
                adorner.ClearAdorner();
            }
        }

        /// <summary>
        /// Clears the previously painted available IO element positions.
        /// </summary>
        public void ClearAdorner()
        {
            // Hiding only drops the flag and redraws. The gathered positions stay until the next
            // arrange.
            this.ButtonIsDown = false;
            this.InvalidateVisual();
        }

        /// <summary>
        /// Returns class-specific <see cref="T:System.Windows.Automation.Peers.AutomationPeer" /> subclass to be used by the
        /// Automation infrastructure.
        /// </summary>
        /// <returns>The class-specific subclass of <see cref="T:System.Windows.Automation.Peers.AutomationPeer" />.</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new BlockIoElementPositionsAdornerAutomationPeer(this);
        }

        /// <summary>
        /// Determines whether the specified element is the currently dragged I/O element.
        /// </summary>
        /// <param name="io">The I/O element to check.</param>
        /// <returns>
        ///   <c>true</c> if the specified element is the currently dragged I/O element; otherwise, <c>false</c>.
        /// </returns>
        private bool IsAvailableIoElement(BaseIoElement io)
        {
            // Used to tell whether the dragged element is one of its block's additional outputs.
            return io == this.CurrentDraggedElement;
        }

        /// <summary>
        /// Determines whether the I/O element of the specified input placeholder could be connected to the currently connecting I/O element.
        /// </summary>
        /// <param name="inputPlaceholder">The track point.</param>
        /// <returns>
        ///   <c>true</c> if the specified track point could be connected; otherwise, <c>false</c>.
        /// </returns>
        private bool CanConnect(BlockIoPlaceholder inputPlaceholder)
        {
            // CurrentDraggedElement must not be null here; ArrangeOverride checks it before
            // calling this.
            return inputPlaceholder.IoElementType == this.CurrentDraggedElement.GetType() ||
                   this.CurrentDraggedElement.GetType().IsSubclassOf(inputPlaceholder.IoElementType);
        }

    }
}
