/*
 * Sets up the THD controls user control and puts "2" into the minValue text box of its minMax
 * child.
 */
using System.Windows;
using System.Windows.Controls;
using PowerStudio.ProgramData;
using PowerStudio.Error;

namespace PowerStudio.Harmonics
{
	/// <summary>
	/// Interaction logic for UcThdControls.xaml
	/// </summary>
	public partial class UcThdControls : UserControl
	{
		public UcThdControls()
		{
			this.InitializeComponent();

			minMax.minValue.Text = "2";
		}
	}
}
