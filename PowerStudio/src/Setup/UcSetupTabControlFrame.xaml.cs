using System.Windows;
using System.Windows.Controls;

namespace PowerStudio.Setup
{
    /// <summary>
    /// UserControl for the "Setup" tab control. Contains a tab control with 
    /// multiple user controls for each type of instrument
    /// </summary>
    public partial class UcSetupTabControlFrame : UserControl
    {

        /// <summary>
        /// Class constructor
        /// </summary>
        public UcSetupTabControlFrame()
        {
            InitializeComponent();
        }

    }
}
