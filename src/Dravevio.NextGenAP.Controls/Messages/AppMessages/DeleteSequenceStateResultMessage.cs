/*
 * Carries the result of deleting a sequence state: the state that was selected and a flag saying
 * whether the deletion succeeded.
 */
using Dravevio.NextGenAP.Controls.SequenceElements;

namespace Dravevio.NextGenAP.Controls.Messages.AppMessages
{
    public class DeleteSequenceStateResultMessage
    {
        public SequenceStateElement SelectedSequenceState { get; set; }
        public bool Result { get; set; }

        public DeleteSequenceStateResultMessage(SequenceStateElement selectedState, bool result)
        {
            Result = result;
            SelectedSequenceState = selectedState;
        }
    }
}
