using Dravevio.NextGenAP.Controls.BlockElements.IoPlaceholders;
using Dravevio.NextGenAP.Controls.IOElements.DiagramOutputs;

namespace Dravevio.NextGenAP.Controls.IOElements.BlockIoElements
{
    public partial class BooleanIoElement
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BooleanIoElement"/> class with a name.
        /// </summary>
        public BooleanIoElement(string name)
            : this()
        {
            DisplayName = name;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BooleanIoElement"/> class with a name and a short name.
        /// </summary>
        public BooleanIoElement(string name, string shortName)
            : this(name)
        {
            ShortName = shortName;
        }

        /// <summary>
        /// Gets or sets whether the value can't be changed on the diagram.
        /// </summary>
        public bool IsReadOnlyInDiagram { get; set; }

        /// <summary>
        /// Creates the view of the element's parameter anew, e.g. after the configuration of the drive has changed.
        /// </summary>
        public void CreateParameterTreeView()
        {
            InitializeAddressViewer();
            UpdateAddressViewer();
            InvalidateMeasure();
        }

        /// <summary>
        /// Gives the element the placeholder a diagram output is attached to; the element the static constructor of
        /// <see cref="BooleanDiagramOutput"/> measures gets none.
        /// </summary>
        private void CreateDiagramOutputPlaceholder()
        {
            if (!BooleanDiagramOutput.IsMeasured)
            {
                return;
            }

            DiagramOutputPlaceholder = new BooleanDiagramOutputPlaceholder { ParentIoElement = this };
        }
    }
}
