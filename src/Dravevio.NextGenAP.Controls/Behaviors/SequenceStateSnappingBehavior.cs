/*
 * Gives a sequence state element its reaction to two broadcast drop messages. When a newly dropped
 * element is this behavior's own element, it numbers and names it from the sequence state count in
 * the parent host, moves it to the first last-available position, and publishes change
 * notifications. When the element is dropped onto the shelf, it publishes a delete request
 * instead. Handlers are subscribed in OnAttached and removed in OnDetaching.
 */
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;
using Dravevio.NextGenAP.Controls.SequenceElements;
using Dravevio.NextGenAP.Controls.Hosts;
using Dravevio.NextGenAP.Controls.Messages.AppMessages;
using Dravevio.NextGenAP.Controls.Messages.ElementDroppedMessages;
using Dravevio.NextGenAP.Core.Models;
using Dravevio.Tools.Common.Messaging;
using Core.Lib.BaseClass;

namespace Dravevio.NextGenAP.Controls.Behaviors
{
    public class SequenceStateSnappingBehavior : Behavior<SequenceStateElement>
    {
        /// <summary>
        /// Set from AssociatedObject on attach; both handlers compare incoming elements against it.
        /// </summary>
        private SequenceStateElement _sequenceState;

        protected override void OnAttached()
        {
            Messager.Instance.Subscribe<NewSequenceStateDroppedMessage>(OnNewSequenceStateDroppedMessage);

            _sequenceState = AssociatedObject;
                
            Messager.Instance.Subscribe<ExistingSequenceStateDroppedToShelfMessage>(AssociatedObjectOnAssociatedObjectDroppedToShelfHandler);
        }

        protected override void OnDetaching()
        {
            Messager.Instance.Unsubscribe<NewSequenceStateDroppedMessage>(OnNewSequenceStateDroppedMessage);
            Messager.Instance.Unsubscribe<ExistingSequenceStateDroppedToShelfMessage>(AssociatedObjectOnAssociatedObjectDroppedToShelfHandler);
        }

        public SequenceStateSnappingBehavior()
        {
            // Runs at construction, before OnAttached has set an associated object.
            AssociatedObjectPropertyPersistenceBehavior.CreateAndApplyToBehavior(this);
        }

        private void OnNewSequenceStateDroppedMessage(NewSequenceStateDroppedMessage message)
        {
            SequenceStateElement sequenceState = message.Element as SequenceStateElement;

            if (sequenceState == null)
                return;

            Point newSequenceStatePosition = message.MousePosition;

            // Every attached behavior receives each drop message, so only the one whose element
            // matches acts on it.
            if (sequenceState.Equals(_sequenceState))
            {
                Add(sequenceState, newSequenceStatePosition);
            }
        }

        private void Add(SequenceStateElement newSequenceState, Point newSequenceStatePosition)
        {
            SequenceHost sequenceHost = AssociatedObject.GetParent<SequenceHost>();

            if (sequenceHost == null)
            {
                Logger.Instance.Error("'SequenceHost' don't found");
                return;
            }

            // For example, a host holding three sequence states gives Order 3 and the name
            // SequenceState3.
            int sequenceStateCount =
                sequenceHost.Items.OfType<SequenceStateElement>().Count();

            newSequenceState.Order = sequenceStateCount;

            // DisplayName=SequenceState{order}
            newSequenceState.DisplayName = string.Concat("SequenceState", sequenceStateCount);

            // Point is a struct, so an empty list makes FirstOrDefault yield (0,0).
            Point lastAvailablePosition = SequenceHostHelper.Resolve().LastAvailableSequenceStatePositions
                .FirstOrDefault();

            newSequenceState.X = lastAvailablePosition.X;
            newSequenceState.Y = lastAvailablePosition.Y;

            // The host's state list is read here, after Order, name and position are set, so the
            // message carries the updated values.
            Messager.Instance.Publish(new SequenceStatesChangedMessage(sequenceHost.Channel, sequenceHost.DriveNode,
                sequenceHost.GetSequenceStates().ToList()));

            Messager.Instance.Publish(new DiagramOutputListChangedMessage());

            // Asks for new layout and rendering so the changed X and Y take effect.
            newSequenceState.InvalidateMeasure();
            newSequenceState.InvalidateArrange();
            newSequenceState.InvalidateVisual();
        }

        private void AssociatedObjectOnAssociatedObjectDroppedToShelfHandler(ExistingSequenceStateDroppedToShelfMessage message)
        {
            SequenceStateElement sequenceState = message.Element as SequenceStateElement;

            if (sequenceState == null)
                return;

            if (!sequenceState.Equals(_sequenceState))
                return;

            // The delete request needs the host's channel and drive node, so without a host
            // nothing is sent.
            if (sequenceState.SequenceHost == null)
            {
                return;
            }

            Messager.Instance.Publish(new DeleteSequenceStateRequestMessage(sequenceState.SequenceHost.Channel,
                sequenceState.SequenceHost.DriveNode, sequenceState));
        }
    }
}
