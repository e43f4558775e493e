/*
 * Draws a rubber-band selection rectangle over a host element and selects the elements inside it
 * when the mouse is released. A press records the start point, moves extend the end point and
 * repaint, and release clears the drag and passes the rectangle to the host. The mouse-down flag,
 * shared by the handlers, decides whether OnRender draws anything. Attach places at most one such
 * adorner on an element's adorner layer.
 */
namespace Dravevio.NextGenAP.Controls.Hosts.CustomAdorners
{
    using Dravevio.NextGenAP.Controls.Hosts;
    using Dravevio.NextGenAP.Controls.Resources;
    using Dravevio.NextGenAP.Core.Models;
    using System.Linq;
    using System.Windows;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;

    internal partial class SelectionRectangleAdorner : Adorner
    {
        private void OnHostMouseMove(object sender, MouseEventArgs e)
        {
            if (_isMouseDown && e.LeftButton != MouseButtonState.Pressed)
            {
                // A drag swallowed the mouse-up that ends the rectangle: remove it.
                _isMouseDown = false;
                InvalidateVisual();
            }

            if (!_isMouseDown)
            {
                return;
            }

            _endPoint = e.GetPosition(_host);
            // Moves under 5 units from the start skip the repaint but still store _endPoint; start
            // (10,10) and end (13,14) are exactly 5 apart, so that move repaints.
            if (_startPoint.DistanceTo(_endPoint) < 5d)
            {
                return;
            }

            InvalidateVisual();
        }

        private void OnHostMouseUp(object sender, MouseButtonEventArgs e)
        {
            _isMouseDown = false;
            InvalidateVisual();
            // The same 5-unit threshold means a plain click selects nothing.
            if (_startPoint.DistanceTo(_endPoint) >= 5d)
            {
                _host.SelectElementsInRect(new Rect(_startPoint, _endPoint));
            }

            // Both points collapse to the release position, so their distance reads zero until the
            // next press.
            _startPoint = e.GetPosition(_host);
            _endPoint = e.GetPosition(_host);
        }

        private void OnHostMouseDown(object sender, MouseButtonEventArgs e)
        {
            _isMouseDown = true;
            _startPoint = e.GetPosition(_host);
            _endPoint = e.GetPosition(_host);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            if (!_isMouseDown)
            {
                return;
            }

            Brush fill = FindResource(StringTable.GetString(9096)) as Brush;
            // The brushes come from resources whose keys are looked up in the string table; the
            // border is 0.6 units wide.
            Pen border = new Pen(FindResource(StringTable.GetString(9144)) as Brush, 0.6);
            drawingContext.DrawRectangle(fill, border, new Rect(_startPoint, _endPoint));
        }

        public static void Attach(object element)
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer((Visual)element);
            // Without an adorner layer above the element, nothing is attached.
            if (layer == null)
            {
                return;
            }

            // Checking existing adorners stops repeated Attach calls from stacking a second
            // rectangle on the same element.
            Adorner[] adorners = layer.GetAdorners((UIElement)element);
            if (adorners == null || !adorners.OfType<SelectionRectangleAdorner>().Any())
            {
                layer.Add(new SelectionRectangleAdorner((UIElement)element));
            }
        }
    }
}
