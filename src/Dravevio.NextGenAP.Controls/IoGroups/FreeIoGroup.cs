/*
 * An io group whose figure rendering draws nothing and never sets TextPosition, so it stays (0,0).
 */
using System.Windows;
using System.Windows.Media;

namespace Dravevio.NextGenAP.Controls.IoGroups
{
    public class FreeIoGroup : BaseIoGroup
    {
        public override void RenderIoGroupFigure(DrawingContext drawingContext, Point point, bool blockIsSelected)
        {
        }
    }
}
