using System.Windows.Controls;

namespace PowerStudio.Chart2D
{
    /// <summary>
    /// Interaction logic for UcChartRibbon.xaml
    /// </summary>
    public partial class UcChartRibbon : UserControl
    {

        /// <summary>
        /// Plain field, not a dependency property, so setting it raises no change notification and
        /// drives no binding.
        /// </summary>
        public ClsGlobal.ChartTypeEnum ChartType;
        /// <summary>
        /// 
        /// Constructor
        /// 
        /// </summary>
        public UcChartRibbon()
        {
            InitializeComponent();
        }

    }
}
