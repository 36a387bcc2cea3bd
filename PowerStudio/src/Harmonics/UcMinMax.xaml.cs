/*
 * Code-behind for a user control whose maxSpinner starts with an upper bound of 50 and a value of
 * 7; SetMinMax later replaces both bounds.
 */
using System.Windows;
using System.Windows.Controls;

namespace PowerStudio.Harmonics
{
    /// <summary>
    /// Логика взаимодействия для UcMinMax.xaml
    /// </summary>
    public partial class UcMinMax : UserControl
    {
        public UcMinMax()
        {
            InitializeComponent();
            maxSpinner.MaxValue = 50;
            maxSpinner.Value = 7;
            
            
 
        }
        public void SetMinMax(int Min, int Max)
        {
            maxSpinner.MaxValue = Max;
            maxSpinner.MinValue = Min;
        }

    }
}
