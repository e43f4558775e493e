using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Dravevio.NextGenAP.Core.Models;
using Dravevio.NextGenAP.Core.BaseClasses;

namespace Dravevio.NextGenAP.Controls.Hosts.CustomAdorners
{
    public partial class CanvasButtonsAdorner : Adorner
    {
        private void HandleMouseUp(object sender, MouseButtonEventArgs e)
        {
            Point position = e.GetPosition((IInputElement)xmbBuwtRnF);
            PCbBTwMAkw = false;
            if (!position.IsInsideRect(new Rect(Bt7BaA2nGY, new Size(36d, 36d)), 0d))
            {
                InvalidateVisual();
                return;
            }

            BaseHost host = (BaseHost)xmbBuwtRnF;
            host.IsMaximized = !host.IsMaximized;
            InvalidateVisual();
        }

        private void HandleMouseDown(object sender, MouseButtonEventArgs e)
        {
            PCbBTwMAkw = true;
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            BaseHost host = (BaseHost)xmbBuwtRnF;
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
            Brush iconBrush = FindResource(GetText(PCbBTwMAkw ? 8398 : 8338)) as Brush;
            Brush borderBrush = FindResource(GetText(PCbBTwMAkw ? 8398 : 8466)) as Brush;
            Brush backgroundBrush = FindResource(GetText(8528)) as Brush;
            Geometry background = Geometry.Parse(GetText(8598));
            Geometry firstIcon = Geometry.Parse(GetText(8672));
            Geometry secondIcon = Geometry.Parse(GetText(8722));

            FrameworkElement hostElement = (FrameworkElement)xmbBuwtRnF;
            ScrollViewer scrollViewer = hostElement.GetParent<ScrollViewer>();
            if (scrollViewer == null)
            {
                return;
            }

            Bt7BaA2nGY = new Point(
                scrollViewer.HorizontalOffset + scrollViewer.ViewportWidth - 36d - 18d,
                hostElement.ActualHeight - (ActualHeight - scrollViewer.VerticalOffset) + 10d);

            drawingContext.PushTransform(new TranslateTransform(Bt7BaA2nGY.X, Bt7BaA2nGY.Y));
            drawingContext.DrawGeometry(backgroundBrush, new Pen(borderBrush, 1d), background);
            drawingContext.DrawGeometry(iconBrush, new Pen(iconBrush, 1d), firstIcon);
            drawingContext.DrawGeometry(iconBrush, new Pen(iconBrush, 1d), secondIcon);
            drawingContext.Pop();
        }

        private void DrawRestoreButton(DrawingContext drawingContext)
        {
            Brush iconBrush = FindResource(GetText(PCbBTwMAkw ? 8398 : 8338)) as Brush;
            Brush borderBrush = FindResource(GetText(PCbBTwMAkw ? 8398 : 8466)) as Brush;
            Brush backgroundBrush = FindResource(GetText(8528)) as Brush;
            Geometry background = Geometry.Parse(GetText(8598));
            Geometry firstIcon = Geometry.Parse(GetText(8776));
            Geometry secondIcon = Geometry.Parse(GetText(8854));

            FrameworkElement hostElement = (FrameworkElement)xmbBuwtRnF;
            ScrollViewer scrollViewer = hostElement.GetParent<ScrollViewer>();
            if (scrollViewer == null)
            {
                return;
            }

            Bt7BaA2nGY = new Point(
                scrollViewer.HorizontalOffset + scrollViewer.ViewportWidth - 36d - 18d,
                hostElement.ActualHeight - (ActualHeight - scrollViewer.VerticalOffset) + 10d);

            drawingContext.PushTransform(new TranslateTransform(Bt7BaA2nGY.X, Bt7BaA2nGY.Y));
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
            if (adorners == null || !adorners.OfType<CanvasButtonsAdorner>().Any())
            {
                adornerLayer.Add(new CanvasButtonsAdorner(associatedObject));
            }
        }

        #endregion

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

        private static string GetText(int id)
        {
            return (string)F5JNuy8UJKXE0Aj6hg.AhOjbrA3UpmWnrx8xQ.bKYk88yTsD(id);
        }
    }
}
