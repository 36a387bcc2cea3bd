using System.Windows;
using System.Windows.Controls;

namespace PowerStudio.Harmonics
{
	/// <summary>
	/// Interaction logic for UcDfControls.xaml
	/// </summary>
	public partial class UcDfControls : UserControl
	{
		/// <summary>
		/// No logic here. UcDF drives these check boxes and this panel's visibility.
		/// </summary>
		public UcDfControls()
		{
			this.InitializeComponent();
		}
	}
}
