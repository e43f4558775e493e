/*
 * Draws a 36-by-36 maximize or restore button near the right edge of the visible part of the
 * host's enclosing ScrollViewer, and toggles the host's IsMaximized flag when a press on it is
 * released. OnRender picks the button from IsMaximized and stores where it drew it in
 * _buttonPosition, and the mouse-up hit test reads that value, so clicks are tested against the
 * last drawn spot. The mouse handlers share _isButtonPressed with rendering to switch brushes, and
 * each change calls InvalidateVisual to repaint. Static Initialize attaches one adorner per host
 * and Refresh repaints it.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Dravevio.NextGenAP.Core.Models;
using Dravevio.NextGenAP.Core.BaseClasses;
using Dravevio.NextGenAP.Controls.Resources;

namespace Dravevio.NextGenAP.Controls.Hosts.CustomAdorners
{
    public partial class CanvasButtonsAdorner : Adorner
    {
        /// <summary>
        /// Every release clears the pressed look, but IsMaximized is toggled only when the release
        /// point, in host coordinates, lies inside the rectangle recorded at the last render.
        /// </summary>
        private void HandleMouseUp(object sender, MouseButtonEventArgs e)
        {
            Point position = e.GetPosition(_host);
            _isButtonPressed = false;
            if (!position.IsInsideRect(new Rect(_buttonPosition, new Size(36d, 36d)), 0d))
            {
                InvalidateVisual();
                return;
            }

            // OnRender reads IsMaximized, so after this flip the repaint draws the other button.
            BaseHost host = (BaseHost)_host;
            host.IsMaximized = !host.IsMaximized;
            InvalidateVisual();
        }

        /// <summary>
        /// Any mouse-down reaching this handler sets the pressed state; it only changes the
        /// brushes, and the release decides whether anything toggles.
        /// </summary>
        private void HandleMouseDown(object sender, MouseButtonEventArgs e)
        {
            _isButtonPressed = true;
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            BaseHost host = (BaseHost)_host;
            // Outside the Edit and Simulation work modes nothing is drawn, and _buttonPosition
            // keeps its previous value.
            if (host.WorkMode != ApWorkMode.Edit && host.WorkMode != ApWorkMode.Simulation)
            {
                return;
            }

            if (host.IsMaximized)
            {
                DrawRestoreButton(drawingContext);
            }
            else
            {
                DrawMaximizeButton(drawingContext);
            }
        }

        private void DrawMaximizeButton(DrawingContext drawingContext)
        {
            // When pressed, icon and border use one shared brush resource; otherwise each has its
            // own.
            Brush iconBrush = FindResource(GetText(_isButtonPressed ? 8398 : 8338)) as Brush;
            Brush borderBrush = FindResource(GetText(_isButtonPressed ? 8398 : 8466)) as Brush;
            Brush backgroundBrush = FindResource(GetText(8528)) as Brush;
            Geometry background = Geometry.Parse(GetText(8598));
            Geometry firstIcon = Geometry.Parse(GetText(8672));
            Geometry secondIcon = Geometry.Parse(GetText(8722));

            FrameworkElement hostElement = (FrameworkElement)_host;
            ScrollViewer scrollViewer = hostElement.GetParent<ScrollViewer>();
            // Without a ScrollViewer ancestor the button is neither placed nor drawn, so
            // _buttonPosition keeps its older value for hit testing.
            if (scrollViewer == null)
            {
                return;
            }

            // With HorizontalOffset 100 and ViewportWidth 800, X = 100 + 800 - 36 - 18 = 846, so
            // the button sits 18 units inside the viewport's right edge. With host and adorner
            // both 600 high and VerticalOffset 50, Y = 600 - (600 - 50) + 10 = 60, 10 below the
            // viewport top.
            _buttonPosition = new Point(
                scrollViewer.HorizontalOffset + scrollViewer.ViewportWidth - 36d - 18d,
                hostElement.ActualHeight - (ActualHeight - scrollViewer.VerticalOffset) + 10d);

            // The geometries are in button-local coordinates. The translate moves them to
            // _buttonPosition, and Pop must follow so that later drawing is not shifted.
            drawingContext.PushTransform(new TranslateTransform(_buttonPosition.X, _buttonPosition.Y));
            drawingContext.DrawGeometry(backgroundBrush, new Pen(borderBrush, 1d), background);
            drawingContext.DrawGeometry(iconBrush, new Pen(iconBrush, 1d), firstIcon);
            drawingContext.DrawGeometry(iconBrush, new Pen(iconBrush, 1d), secondIcon);
            drawingContext.Pop();
        }

        /// <summary>
        /// This matches DrawMaximizeButton except for the two icon geometries, so the position and
        /// hit rectangle are the same.
        /// </summary>
        private void DrawRestoreButton(DrawingContext drawingContext)
        {
            Brush iconBrush = FindResource(GetText(_isButtonPressed ? 8398 : 8338)) as Brush;
            Brush borderBrush = FindResource(GetText(_isButtonPressed ? 8398 : 8466)) as Brush;
            Brush backgroundBrush = FindResource(GetText(8528)) as Brush;
            Geometry background = Geometry.Parse(GetText(8598));
            Geometry firstIcon = Geometry.Parse(GetText(8776));
            Geometry secondIcon = Geometry.Parse(GetText(8854));

            FrameworkElement hostElement = (FrameworkElement)_host;
            ScrollViewer scrollViewer = hostElement.GetParent<ScrollViewer>();
            if (scrollViewer == null)
            {
                return;
            }

            _buttonPosition = new Point(
                scrollViewer.HorizontalOffset + scrollViewer.ViewportWidth - 36d - 18d,
                hostElement.ActualHeight - (ActualHeight - scrollViewer.VerticalOffset) + 10d);

            drawingContext.PushTransform(new TranslateTransform(_buttonPosition.X, _buttonPosition.Y));
            drawingContext.DrawGeometry(backgroundBrush, new Pen(borderBrush, 1d), background);
            drawingContext.DrawGeometry(iconBrush, new Pen(iconBrush, 1d), firstIcon);
            drawingContext.DrawGeometry(iconBrush, new Pen(iconBrush, 1d), secondIcon);
            drawingContext.Pop();
        }

        #region initialize

        public static void Initialize(DiagramHost associatedObject)
        {
            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(associatedObject);
            if (adornerLayer == null)
            {
                return;
            }

            Adorner[] adorners = adornerLayer.GetAdorners(associatedObject);
            // Checking for an existing instance keeps repeated calls from stacking several buttons
            // on one host.
            if (adorners == null || !adorners.OfType<CanvasButtonsAdorner>().Any())
            {
                adornerLayer.Add(new CanvasButtonsAdorner(associatedObject));
            }
        }

        #endregion

        /// <summary>
        /// This only repaints an adorner that already exists and never creates one, so Initialize
        /// must have attached it first.
        /// </summary>
        public static void Refresh(DiagramHost associatedObject)
        {
            if (associatedObject == null)
            {
                return;
            }

            AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(associatedObject);
            if (adornerLayer == null)
            {
                return;
            }

            Adorner[] adorners = adornerLayer.GetAdorners(associatedObject);
            if (adorners == null)
            {
                return;
            }

            CanvasButtonsAdorner adorner = adorners.OfType<CanvasButtonsAdorner>().FirstOrDefault();
            if (adorner != null)
            {
                adorner.InvalidateVisual();
            }
        }

        /// <summary>
        /// Brush resource keys and path data are looked up in StringTable by numeric id.
        /// </summary>
        private static string GetText(int id)
        {
            return StringTable.GetString(id);
        }
    }
}
