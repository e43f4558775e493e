/*
 * A fixed-size cell that shows the ValueInverterType it was constructed with. It draws a
 * horizontal line for Normal and a circle for Inverted, both on a white background, and draws
 * nothing for any other value. The index and the parent inverter are stored for callers and are
 * not used here.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Dravevio.NextGenAP.Controls.Abstract.Primitives
{
    public class ValueInverterItem : Control
    {
        public ValueInverter.ValueInverterType ValueType;

        public ValueInverter ParentInverter;
        public int Index;
        public ValueInverterItem(int index, ValueInverter.ValueInverterType type, ValueInverter parentInverter)
        {
            ParentInverter = parentInverter;
            Index = index;
            ValueType = type;
        }

        /// <summary>
        /// Both layout passes return ValueInverter.InverterItemSize, so each item has that size no
        /// matter what space it is offered.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            return ValueInverter.InverterItemSize;
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            return ValueInverter.InverterItemSize;
        }

        protected override void OnRender(DrawingContext dc)
        {
            Brush backgorundColor;
            Pen outlineColorPen;

            // FindResource throws if a key cannot be resolved, so both keys have to be reachable
            // from this control's resources.
            var outlineColor = FindResource("BBlack");
            backgorundColor = FindResource("BWhite") as Brush;

            outlineColorPen = new Pen(outlineColor as Brush, 1);

            // The Normal branch returns early, so at most one of the two shapes is drawn.
            if (ValueType == ValueInverter.ValueInverterType.Normal)
            {
                DrawAsStraightLine(dc, outlineColorPen, backgorundColor);
                return;
            }

            if (ValueType == ValueInverter.ValueInverterType.Inverted)
            {
                DrawAsCircle(dc, outlineColorPen, backgorundColor);
            }
        }

        internal void DrawAsStraightLine(DrawingContext dc, Pen outlineColor, Brush colorBackground)
        {
            dc.DrawRectangle(colorBackground, null, new Rect(0, 0, DesiredSize.Width, DesiredSize.Height));
            // The line runs from edge to edge at half the height, and it is drawn over the
            // background fill.
            dc.DrawLine(outlineColor, new Point(0, DesiredSize.Height / 2), new Point(DesiredSize.Width, DesiredSize.Height / 2));
        }

        internal void DrawAsCircle(DrawingContext dc, Pen outlineColor, Brush colorBackground)
        {
            dc.DrawRectangle(colorBackground, null, new Rect(0, 0, DesiredSize.Width, DesiredSize.Height));
            // Both radii come from the width, so the shape is always a circle. Subtracting 1 keeps
            // the one-unit pen inside the cell; a width of 20 gives a radius of 9 around (10, 10).
            dc.DrawEllipse(colorBackground, outlineColor, new Point(DesiredSize.Width / 2, DesiredSize.Height / 2), DesiredSize.Width / 2 - 1, DesiredSize.Width / 2 - 1);
        }
    }
}
