using System.Windows;
using System.Windows.Controls;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Core.Messages;

namespace Dravevio.NextGenAP.Controls.Messages.AppMessages
{
    // A message that is published when a diagram output is dropped on the list of diagram outputs (the shelf).
    public class FetchDiagramOutputFromShelfMessage : BaseDriveConnectionMessage
    {
        public FetchDiagramOutputFromShelfMessage(int channel, int driveNode, ItemsControl list, BaseIoElement element, Point mousePosition)
            : base(channel, driveNode)
        {
            List = list;
            Element = element;
            MousePosition = mousePosition;
        }

        public ItemsControl List { get; private set; }
        public BaseIoElement Element { get; private set; }
        public Point MousePosition { get; private set; }
    }
}
