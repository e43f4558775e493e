using System.Windows.Media;
using Dravevio.NextGenAP.Controls.BlockElements.IoPlaceholders;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs;

namespace Dravevio.NextGenAP.Controls.IOElements.BlockIoElements
{
    public partial class NumericIoElement
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NumericIoElement"/> class with a name.
        /// </summary>
        public NumericIoElement(string name)
            : this()
        {
            DisplayName = name;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NumericIoElement"/> class with a name and a short name.
        /// </summary>
        public NumericIoElement(string name, string shortName)
            : this(name)
        {
            ShortName = shortName;
        }

        /// <summary>
        /// Gets or sets the brush the outline of the element is drawn with instead of the default ones, or null.
        /// </summary>
        public Brush HeaderBrush { get; set; }

        /// <summary>
        /// Gives the element the placeholder a diagram output is attached to; the element the static constructor of
        /// <see cref="NumericDiagramOutput"/> measures gets none.
        /// </summary>
        private void CreateDiagramOutputPlaceholder()
        {
            if (!NumericDiagramOutput.IsMeasured)
            {
                return;
            }

            DiagramOutputPlaceholder = new NumericDiagramOutputPlaceholder { ParentIoElement = this };
        }
    }
}
