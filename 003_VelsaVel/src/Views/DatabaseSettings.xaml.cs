namespace VelsaVel.Views
{
	using System.CodeDom.Compiler;
	using System.Windows.Controls;

	/// <summary>
	/// Interaction logic for DatabaseSettings.xaml.
	/// </summary>
	public partial class DatabaseSettings : UserControl
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DatabaseSettings"/> class.
		/// </summary>
		public DatabaseSettings() => this.InitializeComponent();
	}
}
