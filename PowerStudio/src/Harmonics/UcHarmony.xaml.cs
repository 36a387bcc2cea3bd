using System.Windows;
using System.Windows.Controls;

namespace PowerStudio.Harmonics
{
    /// <summary>
    /// Логика взаимодействия для UcHarmony.xaml
    /// </summary>
    public partial class UcHarmony : UserControl
    {
        /// <summary>
        /// The defaults, odd and even sequence with absolute scale, are set in the XAML.
        /// </summary>
        public UcHarmony()
        {
            InitializeComponent();
        }
    }


}
