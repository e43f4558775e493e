#region

using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements;

#endregion

namespace Dravevio.NextGenAP.Controls.Messages
{
    // A message that is published when a block input or output has been selected and needs to be mapped to a sequence element.
    public class ParameterSelectedMessage
    {
        // Initializes a new instance of the ParameterSelectedMessage class
        public ParameterSelectedMessage(BaseIoElement sender, int group, int index, string name, int? bit, int type)
        {
            // All properties have public setters, so any holder can change the values after the
            // message is created.
            Sender = sender;
            Group = group;
            Index = index;
            Name = name;
            // Null when the selection names no single bit; test HasValue before reading it.
            Bit = bit;
            Type = type;
        }

        // Gets the FrameworkElement sending the message
        public BaseIoElement Sender { get; set; }

        // Gets the selected parameter group
        public int Group { get; set; }

        // Gets the selected parameter index
        public int Index { get; set; }

        // Gets the selected parameter name
        public string Name { get; set; }

        // Gets the selected parameter bit
        public int? Bit { get; set; }

        // The parameter type (DINT, REAL, BOOL, etc...)
        public int Type { get; set; }
    }

    // Represents a message sent to notify subscribers that a parameter bit is requested.
    public class ParameterSelectionRequestMessage
    {
        // Initializes a new instance of the ParameterSelectionRequestMessage class.
        public ParameterSelectionRequestMessage(BaseIoElement sender, string formattedParameterAddress)
        {
            Sender = sender;
            FormattedParameterAddress = formattedParameterAddress;
        }

        // Gets the FrameworkElement sending the request
        public BaseIoElement Sender { get; set; }
        /// <summary>
        /// The address arrives as one formatted string, with no separate group, index or bit
        /// fields.
        /// </summary>
        public string FormattedParameterAddress { get; set; }
    }
}
