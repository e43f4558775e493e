namespace Dravevio.NextGenAP.Controls.Abstract.Primitives
{
	using System.Windows;
	using System.Windows.Controls;

	/// <summary>
	/// Control presenting a label.
	/// </summary>
	public abstract class LabelControl : UserControl
	{
		/// <summary>
		/// Dependency property for <see cref="LabelHeader"/>.
		/// </summary>
		public static DependencyProperty LabelHeaderProperty;

		/// <summary>
		/// Dependency property for <see cref="LabelContent"/>.
		/// </summary>
		public static DependencyProperty LabelContentProperty;

		/// <summary>
		/// Dependency property for <see cref="LabelDisplayName"/>.
		/// </summary>
		public static DependencyProperty DisplayNameProperty;

		/// <summary>
		/// Dependency property for <see cref="LabelShortName"/>.
		/// </summary>
		public static DependencyProperty ShortNameProperty;

		/// <summary>
		/// Initializes a new instance of the <see cref="LabelControl"/> class.
		/// </summary>
		protected LabelControl()
		{
		}

		/// <summary>
		/// Each property is registered once per type. The default is string.Empty, so the getters
		/// return an empty string rather than null until a value is set.
		/// </summary>
		static LabelControl()
		{
			LabelHeaderProperty = DependencyProperty.Register("LabelHeader", typeof(string), typeof(LabelControl), new PropertyMetadata(string.Empty));
			LabelContentProperty = DependencyProperty.Register("LabelContent", typeof(string), typeof(LabelControl), new PropertyMetadata(string.Empty));
			// The registered names are LabelDisplayName and LabelShortName, not the field names.
			// XAML and bindings use the registered name, which must stay equal to the property
			// name.
			DisplayNameProperty = DependencyProperty.Register("LabelDisplayName", typeof(string), typeof(LabelControl), new PropertyMetadata(string.Empty));
			ShortNameProperty = DependencyProperty.Register("LabelShortName", typeof(string), typeof(LabelControl), new PropertyMetadata(string.Empty));
		}

		// LabelHeader
		/// <summary>
		/// Gets or sets the label.
		/// </summary>
		/// <value>
		/// The variable.
		/// </value>
		public string LabelHeader
		{
			// Bindings and XAML set the value without going through these wrappers, so logic added
			// to a getter or setter would be skipped.
			get { return (string)this.GetValue(LabelHeaderProperty); }
			set { this.SetValue(LabelHeaderProperty, value); }
		}

		// LabelContent
		/// <summary>
		/// Gets or sets the label.
		/// </summary>
		/// <value>
		/// The variable.
		/// </value>
		public string LabelContent
		{
			get { return (string)this.GetValue(LabelContentProperty); }
			set { this.SetValue(LabelContentProperty, value); }
		}

		// LabelDisplayName
		/// <summary>
		/// Gets or sets the label.
		/// </summary>
		/// <value>
		/// The variable.
		/// </value>
		public string LabelDisplayName
		{
			get { return (string)this.GetValue(DisplayNameProperty); }
			set { this.SetValue(DisplayNameProperty, value); }
		}

		// LabelShortName
		/// <summary>
		/// Gets or sets the label.
		/// </summary>
		/// <value>
		/// The label.
		/// </value>
		public string LabelShortName
		{
			get { return (string)this.GetValue(ShortNameProperty); }
			set { this.SetValue(ShortNameProperty, value); }
		}
	}
}
