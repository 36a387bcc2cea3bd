using System.Windows;
using System.Windows.Controls;

namespace PowerStudio.Util
{
    /// <summary>
    /// A drop-down that hosts one content child, such as a contact or product form, in a popup
    /// under a toggle button. IsOpen opens and closes the popup; the hosting view sets it false
    /// when the form raises CloseDropDown. Its template is the CcDropDown style in App.xaml.
    /// </summary>
    public class CcDropDown : ContentControl
    {
        #region Dependency Properties
        /// <summary>
        /// Bound two-way by the template to both the toggle button and the popup, so a click
        /// outside the popup also clears it.
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register("IsOpen", typeof(bool), typeof(CcDropDown),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }
        #endregion
    }
}
