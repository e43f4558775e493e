using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.BlockElements;
using Dravevio.NextGenAP.Controls.Hosts.CustomAdorners.Abstract;
using Dravevio.NextGenAP.Core.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Dravevio.NextGenAP.Controls.Hosts.CustomAdorners
{
    /// <summary>
    ///     Provides an adorner that shows a preview area for a block element that is being dragged by the user.
    /// </summary>
    public partial class BlockPositionsAdorner : AccessableAdorner
    {
        private Point closestBlockPosition;

        private bool drawAdornerAreas;

        private BlockElement draggedBlockCopy;

        private PathFigure placeholderFigure;

        /// <summary>
        ///     Gets or sets the currently dragged block element.
        /// </summary>
        public BlockElement DraggedBlockElement { get; set; }

        /// <summary>
        ///     Gets the space between blocks
        /// </summary>
        public static double TopBlockSpaceGap => 60.0;

        /// <summary>
        ///     Gets the LeftBlockSpaceGap
        /// </summary>
        public static double LeftBlockSpaceGap => 210.0;

        /// <summary>
        ///     Removes the drag handlers from the adorned element when the adorner is unloaded.
        /// </summary>
        /// <param name="sender">The object that triggered the event.</param>
        /// <param name="e">The event arguments.</param>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // The cast gives the delegate type the handler was registered with, so RemoveHandler
            // can find it.
            this.AdornedElement.RemoveHandler(DropEvent, (DragEventHandler)this.AdornedElement_Drop);
            this.AdornedElement.RemoveHandler(DragOverEvent, (DragEventHandler)this.AdornedElement_DragOver);
        }

        /// <summary>
        ///     Handles the <see cref="UIElement.DragOver" /> event of the adorned element.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void AdornedElement_DragOver(object sender, DragEventArgs e)
        {
            Point position = e.GetPosition((UIElement)sender);
            // Treats the pointer as the centre of the dragged block, so the nearest slot is
            // measured from its top-left corner.
            var leftTopCorner = new Point(position.X - this.DraggedBlockElement.ActualWidth / 2.0, position.Y - this.DraggedBlockElement.ActualHeight / 2.0);
            List<Point> lastAvailableBlockPositions = DiagramHostHelper.Resolve().LastAvailableBlockPositions;
            // If the list is empty, FirstOrDefault stores Point (0,0).
            this.closestBlockPosition = lastAvailableBlockPositions.OrderBy(r => r.DistanceTo(leftTopCorner)).FirstOrDefault();
            this.drawAdornerAreas = true;
            this.InvalidateVisual();
        }

        /// <summary>
        ///     Handles the <see cref="UIElement.Drop" /> event of the adorned element.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void AdornedElement_Drop(object sender, DragEventArgs e) => this.ClearAdorner();

        /// <summary>
        ///     Override to customize the rendering of the child visuals.
        /// </summary>
        /// <param name="finalSize">The final size that is applied to the child visuals.</param>
        /// <returns>The size of the content of the items.</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            DiagramHostHelper.Resolve().LastAvailableBlockPositions.Clear();
            var diagramHost = (DiagramHost)this.AdornedElement;
            var list = new List<Rect>();
            list.AddRange(diagramHost.GetBlockAreasWithDiagramOutputs());
            list.AddRange(diagramHost.GetStandAloneIoElementTotalAreas());
            // Each occupied area is grown by 60 above and 60 below, so a candidate must keep that
            // gap from every block. Example: Y=100, Height=80 becomes Y=40, Height=200.
            var allBlockAreas = list.Select(x => new Rect(new Point(x.X, x.Y - 60.0), new Size(x.Width, x.Height + 120.0))).ToList();
            // Taken before the scan; a block already on the diagram gets its current location
            // added after the scan.
            bool isOnDiagram = this.DraggedBlockElement.GetParent<DiagramHost>() != null;

            for (double nextBlockX = LeftBlockSpaceGap; nextBlockX < _host.ActualWidth; nextBlockX += 270.0)
            {
                bool isLookingForPosition = true;
                double lastBlockY = TopBlockSpaceGap;
                // Rows run 600 past the host height, so free slots below the visible area are
                // offered too.
                for (double nextBlockY = TopBlockSpaceGap; nextBlockY < _host.ActualHeight + 600.0; nextBlockY += 60.0)
                {
                    if (isLookingForPosition)
                    {
                        lastBlockY = nextBlockY;
                        Point point = new Point(nextBlockX, nextBlockY);
                        var blockArea = diagramHost.GetBlockAreaWithDiagramOutputs(this.DraggedBlockElement);
                        var newBlockArea = new Rect(point, new Size(blockArea.Width, blockArea.Height));
                        // Candidates are tested only against existing blocks, not against each
                        // other; the pause above keeps slots in one column apart.
                        if (!allBlockAreas.Any(area => area.IntersectsWith(newBlockArea)))
                        {
                            DiagramHostHelper.Resolve().LastAvailableBlockPositions.Add(point);
                            isLookingForPosition = false;
                        }
                    }

                    // Once a slot is found at lastBlockY, the search pauses until the rows have
                    // passed the dragged block's height. Example: slot at 120, height 100: rows
                    // 180 and 240 are skipped, and 300 is the next row tried.
                    if (nextBlockY + 60.0 > lastBlockY + this.DraggedBlockElement.ActualHeight + 60.0)
                    {
                        isLookingForPosition = true;
                    }
                }
            }

            if (isOnDiagram)
            {
                DiagramHostHelper.Resolve().LastAvailableBlockPositions.Add(this.DraggedBlockElement.Bounds.Location);
            }

            return base.ArrangeOverride(this.DesiredSize);
        }

        /// <summary>
        ///     Draws a placeholder at each available block position and highlights the one closest to the dragged block.
        /// </summary>
        /// <param name="drawingContext">The drawing instructions for the adorner.</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            if (!this.drawAdornerAreas)
                return;
            Brush closestPositionBrush = this.FindResource(ColorStyles.PlaceholderDropLocationIndicatorBrushKey) as Brush;
            var pen = new Pen(this.FindResource(ColorStyles.PlaceholderSecondaryDropLocationIndicatorBrushKey) as Brush, 0.6);
            // The copy and figure are built once per drag and reused for every slot; ClearAdorner
            // resets them for the next drag.
            if (this.draggedBlockCopy == null)
            {
                this.draggedBlockCopy = (BlockElement)this.DraggedBlockElement.ShallowCopy();
                this.placeholderFigure = this.draggedBlockCopy.CreateParentRect(out _);
            }
            foreach (Point lastAvailableBlockPosition in DiagramHostHelper.Resolve().LastAvailableBlockPositions)
            {
                // Exact Point equality works because closestBlockPosition was taken from this same
                // list.
                Brush fillBrush = this.closestBlockPosition != lastAvailableBlockPosition ? null : closestPositionBrush;
                // Every Push must be matched by the Pop below, or later slots would be offset by
                // the earlier ones.
                drawingContext.PushTransform(new TranslateTransform(lastAvailableBlockPosition.X, lastAvailableBlockPosition.Y));
                drawingContext.DrawGeometry(fillBrush, pen, new PathGeometry(new List<PathFigure>()
                {
                    this.placeholderFigure
                }));
                drawingContext.Pop();
            }
        }

        /// <summary>
        ///     Clears the adorner from the layer of the given associated object.
        /// </summary>
        /// <param name="associatedObject">The associated object.</param>
        public static void ClearAdorner(BaseConnectionHost associatedObject)
        {
            if (associatedObject == null)
                return;
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(associatedObject);
            if (adornerLayer == null)
                return;
            var adorners = adornerLayer.GetAdorners(associatedObject);
            if (adorners == null)
                return;
            // Only the first adorner of this type is cleared.
            BlockPositionsAdorner blockPositionsAdorner = adorners.OfType<BlockPositionsAdorner>().FirstOrDefault();
            if (blockPositionsAdorner == null)
                return;
            blockPositionsAdorner.ClearAdorner();
        }

        /// <summary>
        ///     Clears the adorner from the layer of its associated object.
        /// </summary>
        public void ClearAdorner()
        {
            // With this flag false, OnRender draws nothing until the next DragOver.
            this.drawAdornerAreas = false;
            this.draggedBlockCopy = null;
            this.placeholderFigure = null;
            this.InvalidateVisual();
        }
    }
}
