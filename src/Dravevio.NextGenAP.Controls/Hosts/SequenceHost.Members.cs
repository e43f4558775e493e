using System.Linq;
using System.Windows.Interactivity;
using Dravevio.NextGenAP.Controls.Behaviors.DragAndDrop;
using Dravevio.NextGenAP.Controls.Models.ConnectionFactory;
using Dravevio.NextGenAP.Controls.SequenceElements;
using Dravevio.NextGenAP.Core.Models;

namespace Dravevio.NextGenAP.Controls.Hosts
{
    public partial class SequenceHost
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SequenceHost"/> class and makes it the current sequence host.
        /// </summary>
        public SequenceHost()
        {
            InitializeComponent();

            ConnectionFactory = new SequenceHostConnectionFactory(this);
            Resources.MergedDictionaries.Add(ResourceDictionaries.ColorsAndBrushes);
            RegisterSelectionDelegate<SequenceStateElement>(SelectSequenceState);
            Interaction.GetBehaviors(this).Add(new SequenceStateElementDropBehavior());

            SequenceHostHelper.Resolve().SetHost(this);
        }

        /// <summary>
        /// Gets or sets whether the maximized state of the diagrams is being changed.
        /// </summary>
        public bool IsChangingMaximizedState { get; set; }

        /// <summary>
        /// Gets or sets whether the sequence chart has been closed.
        /// </summary>
        public bool IsClosed { get; set; }

        /// <summary>
        /// Gets the sequence state whose diagram is maximized, or null.
        /// </summary>
        public SequenceStateElement MaximizedSequenceState => GetSequenceStates().FirstOrDefault(s => s.DiagramHost?.IsMaximized == true);
    }
}
