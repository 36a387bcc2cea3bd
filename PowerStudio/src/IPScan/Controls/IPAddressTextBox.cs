using System.Windows.Controls;
using System.Windows.Input;

namespace IPScan.Controls
{
    /// <summary>
    /// WPF text box for an IPv4 address in dotted form, e.g. 192.168.0.10. Typing is limited to
    /// digits and dots, at most 15 characters. ClassChanged is raised when the address class given
    /// by the first number changes. ToString gives the dotted address.
    /// </summary>
    public class IPAddressTextBox : TextBox
    {
        #region Members
        private IPClass _Class = IPClass.Undefined;

        public event ClassChangedEventHandler ClassChanged;
        #endregion

        #region Constructors
        public IPAddressTextBox()
        {
            MaxLength = 15;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Class A for a first number up to 127, B up to 191, C up to 223, otherwise Undefined.
        /// </summary>
        public IPClass Class
        {
            get { return _Class; }
        }
        #endregion

        #region Events
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            foreach (char c in e.Text)
            {
                if (!char.IsDigit(c) && (c != '.'))
                {
                    e.Handled = true;
                    return;
                }
            }
            base.OnPreviewTextInput(e);
        }

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);

            IPClass newClass = ClassOf(Text);
            if (newClass != _Class)
            {
                _Class = newClass;
                if (ClassChanged != null)
                    ClassChanged(this, newClass);
            }
        }
        #endregion

        #region Functions
        private static IPClass ClassOf(string address)
        {
            int dot = address.IndexOf('.');
            string first = (dot < 0) ? address : address.Substring(0, dot);
            int value;
            if (!int.TryParse(first, out value))
                return IPClass.Undefined;
            if (value <= 127)
                return IPClass.ClassA;
            if (value <= 191)
                return IPClass.ClassB;
            if (value <= 223)
                return IPClass.ClassC;
            return IPClass.Undefined;
        }

        /// <summary>
        /// The address as typed, without surrounding blanks.
        /// </summary>
        public override string ToString()
        {
            return Text.Trim();
        }
        #endregion
    }
}
