using System.Collections.Generic;
using System.Windows.Controls;
using PowerLink;

namespace PowerStudio.Chart2D
{
    /// <summary>
    /// Interaction logic for UcRadioButtonPanel.xaml
    /// The chart ribbon's channel selector. UcChart2D fills horiGrid with one radio button (row 0)
    /// and one number label (row 1) per channel, in columns 0 to 5, and keys them here by channel
    /// number. The buttons share horiGrid as parent, so checking one unchecks the others.
    /// </summary>
    public partial class UcRadioButtonPanel : UserControl
    {
        #region Members
        /// <summary>
        /// The channel's radio button, keyed by channel number.
        /// </summary>
        public Dictionary<InstChNum, RadioButton> RadioButtonDict = new Dictionary<InstChNum, RadioButton>();

        /// <summary>
        /// The label under each radio button, keyed by the 1-based channel number.
        /// </summary>
        public Dictionary<int, Label> LabelDict = new Dictionary<int, Label>();
        #endregion

        #region Constructors
        public UcRadioButtonPanel()
        {
            InitializeComponent();
        }
        #endregion
    }
}
