/*
 * Carries a list of sequence state elements for one channel and drive node, which go to the
 * BaseDriveConnectionMessage constructor.
 */
using Dravevio.NextGenAP.Controls.SequenceElements;
using Dravevio.NextGenAP.Core.Messages;
using System.Collections.Generic;

namespace Dravevio.NextGenAP.Controls.Messages.AppMessages
{
    public class SequenceStatesChangedMessage : BaseDriveConnectionMessage
    {
        public List<SequenceStateElement> States { get; set; }

        public SequenceStatesChangedMessage(int channel, int driveNode, List<SequenceStateElement> states) : base(channel, driveNode)
        {
            // The caller's list is stored by reference, so later changes to it are visible through
            // States.
            States = states;
        }
    }
}
