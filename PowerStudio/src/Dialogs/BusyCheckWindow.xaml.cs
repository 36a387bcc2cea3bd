/*
 * Dialog that only reports the user's choice: OK sets DialogResult to true and Cancel sets it to
 * false, which closes the window when it was opened with ShowDialog.
 */
using System.Windows;
using System.Windows.Controls;

namespace PowerStudio.Dialogs {
  public partial class BusyCheckWindow {
	public BusyCheckWindow() {
					  this.InitializeComponent();
	}

	private void okButton_Click(object sender, System.Windows.RoutedEventArgs e) {
	  this.DialogResult = true;
	}

	private void cancelButton_Click(object sender, System.Windows.RoutedEventArgs e) {
	  this.DialogResult = false;
	}
  }
}
