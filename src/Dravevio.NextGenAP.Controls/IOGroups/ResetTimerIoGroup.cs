/*
 * Defines an IO group whose figure rendering is empty, so it draws nothing whether or not
 * selected.
 */
using System.Windows;
using System.Windows.Media;
using Dravevio.NextGenAP.Controls.IoGroups;

namespace Dravevio.NextGenAP.Controls.IOGroups
{
    public class ResetTimerIoGroup : BaseIoGroup
    {
        public override void RenderIoGroupFigure(DrawingContext drawingContext, Point point, bool blockIsSelected)
        {
        }
    }
}
