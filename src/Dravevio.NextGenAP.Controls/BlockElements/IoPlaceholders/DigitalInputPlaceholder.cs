#region

using System.Windows;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.Event.ElementDroppedOnDiagramMessageHandlers;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements;
using Dravevio.NextGenAP.Controls.Messages;
using Dravevio.NextGenAP.Controls.Messages.ElementDroppedMessages;
using Application = System.Windows.Application;

#endregion

namespace Dravevio.NextGenAP.Controls.BlockElements.IoPlaceholders
{
    // The baseclass for placeholders connected to boolean block i/o elements on the block diagram.
    public abstract class BooleanInputPlaceholder :
        BlockIoPlaceholder<BooleanIoElement>
    {
        // Initializes a new instance of the BooleanInputPlaceholder class.
        protected BooleanInputPlaceholder(BooleanIoElement ioElement, BlockIoPlaceholderType type)
            : base(ioElement, type)
        {
            // empty
        }

        #region Implementation of IDeviceConfigurationChangedHandler

        // Handles the DeviceConfigurationChanged message
        public override void Handle(DeviceConfigurationChangedMessage message)
        {
            // Base handling runs first; the parameter tree view is then rebuilt from the new
            // configuration. A placeholder without an element skips the rebuild.
            base.Handle(message);
            IoElement?.CreateParameterTreeView();
        }

        #endregion
    }

    // The placeholder for digital input elements on the block diagram.
    public class DigitalInputPlaceholder : BooleanInputPlaceholder
    {
        // Initializes a new instance of the DigitalInputPlaceholder class.
        public DigitalInputPlaceholder() :
            base(new BooleanIoElement(), BlockIoPlaceholderType.Input)
        {
            BooleanIoElement ioElement = IoElement;
            // The input label and the static value label both get the same default text.
            ioElement.IoLabel.Content = Logic.BlockComponent.Common.Information.DigitalInputLabel;
            ioElement.StaticValueLabel.Content = Logic.BlockComponent.Common.Information.DigitalInputLabel;
            ioElement.StaticValueHelpText = Logic.BlockComponent.Common.Information.DigitalInputHelpText;
            // A digital input always asks for a static value.
            ioElement.IsStaticValueRequired = true;
        }

        // Initializes a new instance of the DigitalInputPlaceholder class whose input is labeled with the given text.
        public DigitalInputPlaceholder(string label) : this()
        {
            // This runs after the parameterless constructor, so the given text replaces the
            // default on both labels. The help text stays the default.
            IoElement.IoLabel.Content = label;
            IoElement.StaticValueLabel.Content = label;
        }
    }

    // The placeholder for boolean output elements on the block diagram.
    public class BooleanOutputPlaceholder : BlockIoPlaceholder<BooleanIoElement>
    {
        // Initializes a new instance of the BooleanOutputPlaceholder class.
        public BooleanOutputPlaceholder()
            : base(new BooleanIoElement(), BlockIoPlaceholderType.Output)
        {
            // The element's own diagram output placeholder is detached from its parameters and
            // made to point back at the element. This placeholder points at the element as well.
            IoElement.DiagramOutputPlaceholder.RemoveParameter(IoElement);
            IoElement.DiagramOutputPlaceholder.ParentIoElement = IoElement;
            ParentIoElement = IoElement;
        }
    }
}
