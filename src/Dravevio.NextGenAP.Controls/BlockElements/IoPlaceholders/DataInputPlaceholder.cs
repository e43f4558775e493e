#region

using System.Windows;
using System.Windows.Controls;
using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.Event.ElementDroppedOnDiagramMessageHandlers;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements;
using Dravevio.NextGenAP.Controls.Messages;
using Dravevio.NextGenAP.Controls.Messages.ElementDroppedMessages;

#endregion

namespace Dravevio.NextGenAP.Controls.BlockElements.IoPlaceholders
{
    // The placeholder for number input elements on the block diagram.
    public class AnalogInputPlaceholder : NumericInputPlaceholder
    {
        // Initializes a new instance of the AnalogInputPlaceholder class.
        public AnalogInputPlaceholder() :
            base(new NumericIoElement(), BlockIoPlaceholderType.Input)
        {
            // Both the connector label and the static value label show the numeric input text, and
            // a static value is required.
            var ioElement = IoElement;
            ioElement.IoLabel.Content = Logic.BlockComponent.Common.Information.NumericInputLabel;
            ioElement.StaticValueLabel.Content = Logic.BlockComponent.Common.Information.NumericInputLabel;
            ioElement.StaticValueHelpText = Logic.BlockComponent.Common.Information.NumericInputHelpText;
            ioElement.IsStaticValueRequired = true;
        }

        // Initializes a new instance of the AnalogInputPlaceholder class whose input is labeled with the given text.
        public AnalogInputPlaceholder(string label) : this()
        {
            // Runs after the default constructor, so only the two labels change; the help text and
            // the required flag stay.
            IoElement.IoLabel.Content = label;
            IoElement.StaticValueLabel.Content = label;
        }
    }

    // The placeholder for time input elements on the block diagram.
    public class TimeInputPlaceholder : BlockIoPlaceholder<NumericIoElement>
    {
        // Initializes a new instance of the TimeInputPlaceholder class.
        public TimeInputPlaceholder() :
            base(new NumericIoElement(), BlockIoPlaceholderType.Input)
        {
            // Same setup as the numeric inputs with the time label and help text. This one also
            // sets a header brush from the AnalogPortColourBrush resource.
            NumericIoElement ioElement = IoElement;
            ioElement.IoLabel.Content = Logic.BlockComponent.Common.Information.TimeInputLabel;
            ioElement.StaticValueLabel.Content = Logic.BlockComponent.Common.Information.TimeInputLabel;
            ioElement.StaticValueHelpText = Logic.BlockComponent.Common.Information.TimeInputHelpText;
            ioElement.IsStaticValueRequired = true;
            ioElement.HeaderBrush = BaseIoElement.GetResource("AnalogPortColourBrush");
        }
    }

    // The placeholder for number input elements on the block diagram.
    public class IncreaseInputPlaceholder : BlockIoPlaceholder<NumericIoElement>
    {
        // Initializes a new instance of the IncreaseInputPlaceholder class.
        public IncreaseInputPlaceholder() :
            base(new NumericIoElement(), BlockIoPlaceholderType.Input)
        {
            // Labels and help text come from the increase entries; a static value is required.
            var ioElement = IoElement;
            ioElement.IoLabel.Content = Logic.BlockComponent.Common.Information.IncreaseInputLabel;
            ioElement.StaticValueLabel.Content = Logic.BlockComponent.Common.Information.IncreaseInputLabel;
            ioElement.StaticValueHelpText = Logic.BlockComponent.Common.Information.IncreaseInputHelpText;
            ioElement.IsStaticValueRequired = true;
        }
    }

    // The placeholder for number input elements on the block diagram.
    public class DecreaseInputPlaceholder : BlockIoPlaceholder<NumericIoElement>
    {
        // Initializes a new instance of the DecreaseInputPlaceholder class.
        public DecreaseInputPlaceholder() :
            base(new NumericIoElement(), BlockIoPlaceholderType.Input)
        {
            // Labels and help text come from the decrease entries; a static value is required.
            var ioElement = IoElement;
            ioElement.IoLabel.Content = Logic.BlockComponent.Common.Information.DecreaseInputLabel;
            ioElement.StaticValueLabel.Content = Logic.BlockComponent.Common.Information.DecreaseInputLabel;
            ioElement.StaticValueHelpText = Logic.BlockComponent.Common.Information.DecreaseInputHelpText;
            ioElement.IsStaticValueRequired = true;
        }
    }

    // The placeholder for number output elements on the block diagram.
    public class NumericOutputPlaceholder : BlockIoPlaceholder<NumericIoElement>
    {
        // Initializes a new instance of the NumericOutputPlaceholder class.
        public NumericOutputPlaceholder() :
            base(new NumericIoElement(), BlockIoPlaceholderType.Output)
        {
            // The io element is removed from its own diagram output placeholder's parameters. Then
            // that placeholder and this one both take the io element as parent.
            IoElement.DiagramOutputPlaceholder.RemoveParameter(IoElement);
            IoElement.DiagramOutputPlaceholder.ParentIoElement = IoElement;
            ParentIoElement = IoElement;
        }
    }
}
