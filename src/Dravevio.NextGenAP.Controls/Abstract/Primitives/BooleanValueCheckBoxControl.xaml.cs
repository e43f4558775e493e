namespace Dravevio.NextGenAP.Controls.Abstract.Primitives
{
	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// Interaction logic for BooleanValueCheckBoxControl.xaml
	/// </summary>
	public partial class BooleanValueCheckBoxControl : UserControl
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="BooleanValueCheckBoxControl"/> class.
		/// </summary>
		public BooleanValueCheckBoxControl()
		{
			// Builds the XAML content. Named elements stay null until this runs, so keep it first.
			this.InitializeComponent();
		}
	}
}
