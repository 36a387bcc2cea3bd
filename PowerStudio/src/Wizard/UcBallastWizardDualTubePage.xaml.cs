/*
 * Shows a schematic image on a wizard page: when the page becomes visible it builds an image path
 * from the name the wizard returns, and when hidden it calls UpdateWizard.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace PowerStudio.Wizard
{
    /// <summary>
    /// Interaction logic for UcBallastWizardDualTubePage.xaml
    /// </summary>
    public partial class UcBallastWizardDualTubePage : UserControl
    {
        ClsBallastWizard myWizard;

        public UcBallastWizardDualTubePage(ClsBallastWizard myW)
        {
            InitializeComponent();
            myWizard = myW;
        }

        /// <summary>
        /// Reloading on every show lets the image follow the wizard's current selection.
        /// </summary>
        private void DualTubePage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DualTubePage.IsVisible)
            {
                UpdatePage();
            }
            else
            {
                UpdateWizard();
            }
        }

        private void UpdatePage()
        {
            string imageFile = "/Images/Wizard/" + myWizard.SchematicName();
            // The path has a leading slash and no scheme, so it is parsed as a relative URI.
            DualTubePageImage.Source = new BitmapImage(new Uri(imageFile, UriKind.RelativeOrAbsolute));
        }

        private void UpdateWizard()
        {
        }
    }
}
