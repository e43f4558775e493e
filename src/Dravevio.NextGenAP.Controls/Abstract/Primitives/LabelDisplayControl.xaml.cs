namespace Dravevio.NextGenAP.Controls.Abstract.Primitives
{
	/// <summary>
	/// Interaction logic for LabelDisplayControl.xaml
	/// </summary>
	public partial class LabelDisplayControl
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="LabelDisplayControl"/> class.
		/// </summary>
		public LabelDisplayControl()
		{
			// Loads the XAML content. Code touching named elements must follow this call.
			this.InitializeComponent();
		}
	}
}
