namespace Dravevio.NextGenAP.Controls.Abstract.Primitives
{
	/// <summary>
	/// Interaction logic for LabelEditControl.xaml
	/// </summary>
	public partial class LabelEditControl
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="LabelEditControl" /> class.
		/// </summary>
		public LabelEditControl()
		{
			// Builds the XAML content. Any setup using named elements must come after it.
			this.InitializeComponent();
		}
	}
}
