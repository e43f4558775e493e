/*
 * Carries a FlowDocument together with the id of the sequence host that is current when the
 * message is built.
 */
using Dravevio.NextGenAP.Controls.Hosts;
using System.Windows.Documents;

namespace Dravevio.NextGenAP.Controls.Messages.AppMessages
{
    public class SelectedElementDocumentChangedMessage
    {
        public string ContextSequenceHostId { get; private set; }

        public FlowDocument Document;

        public SelectedElementDocumentChangedMessage(FlowDocument document)
        {
            // The host id is read once, here, so it names the host resolved at construction rather
            // than the host current at delivery.
            ContextSequenceHostId = SequenceHostHelper.Resolve().GetHost().Id.ToString();
            Document = document;
        }
    }
}
