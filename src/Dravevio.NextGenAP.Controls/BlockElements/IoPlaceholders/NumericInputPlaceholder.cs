using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.IOElements.BlockIoElements;

namespace Dravevio.NextGenAP.Controls.BlockElements.IoPlaceholders
{
    // The baseclass for placeholders connected to numeric block i/o elements on the block diagram.
    public abstract class NumericInputPlaceholder : BlockIoPlaceholder<NumericIoElement>
    {
        // Initializes a new instance of the NumericInputPlaceholder class.
        protected NumericInputPlaceholder(NumericIoElement ioElement, BlockIoPlaceholderType type)
            : base(ioElement, type)
        {
            // empty
        }
    }
}
