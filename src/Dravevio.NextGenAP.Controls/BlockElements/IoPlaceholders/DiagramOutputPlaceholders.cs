using Dravevio.NextGenAP.Controls.Abstract;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs;

namespace Dravevio.NextGenAP.Controls.BlockElements.IoPlaceholders
{
    // The placeholder a boolean diagram output is attached to, beside a boolean block i/o element.
    public class BooleanDiagramOutputPlaceholder : BlockIoPlaceholder<BooleanDiagramOutput>
    {
        // Initializes a new instance of the BooleanDiagramOutputPlaceholder class, holding no diagram output yet.
        public BooleanDiagramOutputPlaceholder()
            : base(null, BlockIoPlaceholderType.Output)
        {
            // empty
        }
    }

    // The placeholder a numeric diagram output is attached to, beside a numeric block i/o element.
    public class NumericDiagramOutputPlaceholder : BlockIoPlaceholder<NumericDiagramOutput>
    {
        // Initializes a new instance of the NumericDiagramOutputPlaceholder class, holding no diagram output yet.
        public NumericDiagramOutputPlaceholder()
            : base(null, BlockIoPlaceholderType.Output)
        {
            // empty
        }
    }
}
