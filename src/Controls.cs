namespace d3qv2yT6FHex920gYR
{
    using Dravevio.NextGenAP.Controls.Hosts;
    using Dravevio.NextGenAP.Core.Models;
    using System.Linq;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;

    internal partial class ClpLTsatqxLs1BpQhG : Adorner
    {
        private void OnHostMouseMove(object sender, MouseEventArgs e)
        {
            if (baoBJMhDRf && e.LeftButton != MouseButtonState.Pressed)
            {
                // A drag swallowed the mouse-up that ends the rectangle: remove it.
                baoBJMhDRf = false;
                InvalidateVisual();
            }

            if (!baoBJMhDRf)
            {
                return;
            }

            YYeB92cIHY = e.GetPosition(tFEB88OL79);
            if (PqpBlaXgn5.DistanceTo(YYeB92cIHY) < 5d)
            {
                return;
            }

            InvalidateVisual();
        }

        private void OnHostMouseUp(object sender, MouseButtonEventArgs e)
        {
            baoBJMhDRf = false;
            InvalidateVisual();
            if (PqpBlaXgn5.DistanceTo(YYeB92cIHY) >= 5d)
            {
                tFEB88OL79.SelectElementsInRect(new Rect(PqpBlaXgn5, YYeB92cIHY));
            }

            PqpBlaXgn5 = e.GetPosition(tFEB88OL79);
            YYeB92cIHY = e.GetPosition(tFEB88OL79);
        }

        private void OnHostMouseDown(object sender, MouseButtonEventArgs e)
        {
            baoBJMhDRf = true;
            PqpBlaXgn5 = e.GetPosition(tFEB88OL79);
            YYeB92cIHY = e.GetPosition(tFEB88OL79);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (!baoBJMhDRf)
            {
                return;
            }

            Brush fill = FindResource(F5JNuy8UJKXE0Aj6hg.AhOjbrA3UpmWnrx8xQ.bKYk88yTsD(9096)) as Brush;
            Pen border = new Pen(FindResource(F5JNuy8UJKXE0Aj6hg.AhOjbrA3UpmWnrx8xQ.bKYk88yTsD(9144)) as Brush, 0.6);
            drawingContext.DrawRectangle(fill, border, new Rect(PqpBlaXgn5, YYeB92cIHY));
        }

        public static void Attach(object element)
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer((Visual)element);
            if (layer == null)
            {
                return;
            }

            Adorner[] adorners = layer.GetAdorners((UIElement)element);
            if (adorners == null || !adorners.OfType<ClpLTsatqxLs1BpQhG>().Any())
            {
                layer.Add(new ClpLTsatqxLs1BpQhG((UIElement)element));
            }
        }
    }
}
