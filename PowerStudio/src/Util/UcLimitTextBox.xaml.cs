/*
 * Hosts a text box for a number kept between LowerLimit and UpperLimit. Typing is filtered to
 * digits and the decimal point. On losing focus, the text is parsed, clamped into range and
 * written back through Value, whose setter reformats the box. Text that cannot be parsed falls
 * back to the current Value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PowerStudio.Util
{
    /// <summary>
    /// Interaction logic for UcLimitTextBox.xaml
    /// </summary>
    public partial class UcLimitTextBox : UserControl
    {

        public UcLimitTextBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The default range runs from 0.0001 to 100000. Callers can change both bounds, and
        /// neither setter checks the bounds against each other or against the current Value.
        /// </summary>
        private double _UpperLimit = 100000d;
        public double UpperLimit
        {
            get
            {
                return _UpperLimit;
            }
            set
            {
                _UpperLimit = value;
            }
        }
        private double _LowerLimit = 0.0001d;
        public double LowerLimit
        {
            get
            {
                return _LowerLimit;
            }
            set
            {
                _LowerLimit = value;
            }
        }

        private double _Value = 1d;
        private bool IsChecking = false;
        public double Value
        {
            set
            {
                _Value = value;
                // The format shows up to seven decimals with no trailing zeros, so 2.5 shows as
                // "2.5" and 1 shows as "1".
                this.textBox.Text = _Value.ToString("0.#######");
            }
            get
            {
                return _Value;
            }
        }
        private int _MaxChars = 1;
        public int MaxChars
        {
            set
            {
                _MaxChars = value;
                // The field default of 1 reaches the text box's MaxLength only when this setter is
                // called.
                textBox.MaxLength = _MaxChars;
            }
            get
            {
                return _MaxChars;
            }
        }

        #region Events

        private void textBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if(!ValidateString(e.Text))
            {
                e.Handled = true;
            }

        }

        /// <summary>
        /// Accepts "." or any text that int.TryParse reads as a whole number. So "7" passes, while
        /// "a" and "-" are rejected, which means a minus sign cannot be typed.
        /// </summary>
        private bool ValidateString(string s)
        {
            bool bRet = true;
            int i = 0;
            if(s != "." && int.TryParse(s,out i) == false)
            {
                bRet = false;
            }
            return bRet;
        }

        private void textBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Stores the clamped or fallback result; the Value setter then rewrites the box in the
            // fixed decimal format.
            Value = CheckValue();
        }

        public double CheckValue()
        {
            double d = 0d;
            // IsChecking blocks re-entry. A nested call skips all checks and returns 0 without
            // touching the text.
            if (!IsChecking)
            {
                IsChecking = true;
                if (double.TryParse(textBox.Text, out d))
                {
                    // The upper bound is applied first. For example, "250000" becomes 100000 and
                    // "0" becomes 0.0001. If LowerLimit exceeds UpperLimit, the result ends up as
                    // LowerLimit.
                    if (d > UpperLimit)
                    {
                        d = UpperLimit;
                    }
                    if (d < LowerLimit)
                    {
                        d = LowerLimit;
                    }
                    textBox.Text = Value.ToString();
                }
                else
                {
                    //return original value
                    d = Value;
                    textBox.Text = Value.ToString();
                }
                IsChecking = false;
            }
            return d;
        }

        #endregion

    }
}
