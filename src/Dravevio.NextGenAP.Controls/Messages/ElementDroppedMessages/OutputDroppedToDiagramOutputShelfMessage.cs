/*
 * Drop message that adds an optional target BaseDiagramOutputElement to the dropped element and
 * mouse position.
 */
using Dravevio.NextGenAP.Controls.Abstract;
using System.Windows;

namespace Dravevio.NextGenAP.Controls.Messages.ElementDroppedMessages
{
    public class BlockOutputDroppedToDiagramOutputShelfMessage : BaseElementDroppedMessage
    {
        public BaseDiagramOutputElement TargetDiagramOutput { get; private set; }

        /// <summary>
        /// If callers omit targetDiagramOutput, it defaults to null and the message has no target.
        /// </summary>
        public BlockOutputDroppedToDiagramOutputShelfMessage(FrameworkElement element, Point mousePosition, BaseDiagramOutputElement targetDiagramOutput = null) : base(element, mousePosition)
        {
            TargetDiagramOutput = targetDiagramOutput;
        }
    }
}
