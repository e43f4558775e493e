/*
 * Draws a fixed 30 by 30 icon by filling and stroking two path geometries parsed from path markup
 * on every render. Measure and arrange both ignore what the layout offers, and the drawing is
 * scaled and shifted by a pair of pushed transforms that are popped again before OnRender returns.
 */
using System.Windows;
using System.Windows.Media;
using Dravevio.NextGenAP.Core.BaseClasses;


namespace Dravevio.NextGenAP.Controls.Abstract.Primitives
{
    public class DeleteButton : BaseElement, INonSelectable
    {
        public DeleteButton()
        {
        }

        /// <summary>
        /// The constraint is not consulted, so the button claims 30 by 30 even when less room is
        /// offered.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            // general size of e.g. add button
            return new Size(30, 30);
        }

        /// <summary>
        /// This returns the same fixed size as MeasureOverride, so the final rendered size stays 30
        /// by 30 whatever bounds the parent arranges.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            return new Size(30, 30);
        }

        /// <summary>
        /// Internal rendering method
        /// </summary>
        /// <param name="drawingContext">Context to draw rendering into</param>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // Get colors from resource dictionary
            Brush oddColor = FindResource("BWhite") as Brush;
            // FindResource throws if a key is missing, and the as-cast leaves the variable null if
            // the resource is not a Brush.
            Brush evenColor = FindResource("BGrey1") as Brush;
            // This brush fills the first geometry, while evenColor only strokes that geometry's
            // edge at one unit wide.
            Brush trashCanColor = FindResource("BGrey2") as Brush;


            // The geometries are reparsed on every render call; the coordinates are in the path's
            // own space and only reach the control's space through the transforms pushed below.
            Geometry trashCanGeometry = Geometry.Parse("M900-490.4H922.8V-469.9H900V-183.5C900-170.9 889.9-160.6 877.4-160.6H434.6C422.1-160.6 412-170.9 412-183.5V-469.9H389.2V-490.4C389.2-501.7 398.4-510.9 409.7-510.9H453.5V-530.2C453.5-543 463.8-553.3 476.4-553.3H835.6C848.3-553.3 858.5-543 858.5-530.2V-510.9H902.3C913.6-510.9 922.8-501.7 922.8-490.4ZM863.7-430.3C863.7-437.6 857.8-443.4 850.5-443.4H461.6C454.4-443.4 448.5-437.6 448.5-430.3V-284.2C448.5-276.9 454.4-271.1 461.6-271.1H850.5C857.8-271.1 863.7-276.9 863.7-284.2ZM809.9-508.9H503.1V-524.2C503.1-529.7 507.7-534.3 513.3-534.3H799.7C805.2-534.3 809.9-529.7 809.9-524.2Z");
            Geometry outlineGeometry = Geometry.Parse("M624.5-100.1C714.7-100.1 787.9-173.3 787.9-263.5C787.9-353.8 714.7-427 624.5-427C534.3-427 461-353.8 461-263.5C461-237.8 466.9-213.4 477.5-191.8L420.8-164.3C406.8-193.2 399-225.7 399-260.1C399-381.1 497.5-479.5 618.6-479.5C739.6-479.5 838-381.1 838-260.1C838-139 739.6-40.7 618.6-40.7C558.3-40.7 503.6-64.7 463.3-103.4L303.9-49.3C277.7-40.3 258.8-54.8 251.1-77.2C248.9-83.6 247.8-90.3 247.8-97C247.8-113.9 254.3-129.7 266-141.6L515.9-396.6C489.7-419.1 473.1-452.6 473.1-489C473.1-520.4 485.2-548.9 505.5-571.3L340.7-621C313.5-629.1 295.3-646.4 285.4-667.9C279.8-680.1 276.9-693.8 276.9-708.1C276.9-724.9 281.4-741.2 289.9-755.1L293.2-760.3L303.9-773.2C324.2-790.2 350.3-799.8 377.6-799.8C388-799.8 398.1-798.5 408-795.8L695.8-709.4C715.1-703.7 731.2-690.6 740.7-672.8C753.5-648.6 755.1-620.1 745.4-594.3L900.3-591C941-608.2 985.4-618.6 1031-618.6L1031-619.2C1212.2-619.2 1359-472.4 1359-291.1C1359-109.8 1212.2 37 1031 37C989.9 37 950.6 29.4 914.4 15.6L791.6 69.4L746.5-65.9L892.1-129.7C925.8-103.8 967.8-88.4 1013.5-88.4C1121.5-88.4 1209.2-180.6 1209.2-288.7C1209.2-396.7 1121.5-485 1013.5-485C993.3-485 973.8-482.2 955.3-477C952-475.9 948.2-475.3 944.3-475.3C931.4-475.3 919.9-481.5 912.5-491L740.6-527.2C756.2-500.5 764.6-470.2 764.6-438.3C764.6-341.6 686-263.1 589.3-263.1Z");
            Geometry detailGeometry = Geometry.Parse("M0,0");

            // The transform pushed later applies to the content first, so each point is scaled by
            // 0.8 and then shifted. For example, (900, -490.4) becomes (720, -392.32) and then
            // (230.4, -431.52).
            drawingContext.PushTransform(new TranslateTransform(-489.6, -39.2));
            drawingContext.PushTransform(new ScaleTransform(0.8, 0.8));

            // The first geometry is drawn before the outline, so where the two overlap the outline
            // paints on top.
            drawingContext.DrawGeometry(trashCanColor, new Pen(evenColor, 1), trashCanGeometry);
            drawingContext.DrawGeometry(oddColor, new Pen(oddColor, 1), outlineGeometry);
            drawingContext.DrawGeometry(oddColor, new Pen(oddColor, 1), detailGeometry);

            // There is one Pop for each push, in reverse order, so the scale and offset do not
            // leak into anything drawn after this control.
            drawingContext.Pop();
            drawingContext.Pop();
        }
    }
}
