using System.Windows;
using System.Windows.Controls;

namespace PowerStudio.Harmonics
{
    /// <summary>
    /// Interaction logic for UcPhase.xaml
    /// </summary>
    public partial class UcPhase : UserControl
    {
        /// <summary>
        /// Only loads the XAML; neither radio button is checked at start.
        /// </summary>
        public UcPhase()
        {
            this.InitializeComponent();
        }
    }
}
