/*
 * An integer spinner control: up/down buttons, typed text and the mouse wheel all go through the
 * Value setter, which clamps to MinValue..MaxValue and writes the result back to the text box.
 * Limits default to 1..10 with a start value of 1.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PowerStudio.Util
{
    /// <summary>
    /// Interaction logic for UcSpinner.xaml
    /// </summary>
    public partial class UcSpinner : UserControl
    {
        /// <summary>
        /// Clamped so it never exceeds MaxValue; the current Value is not re-clamped when a limit
        /// changes.
        /// </summary>
        public int MinValue { get { return _MinValue; } 
                              set { if (value > MaxValue) {value = MaxValue;} 
                                    _MinValue = value; 
                              } 
                            }
         
        private int _MinValue = 1;

        /// <summary>
        /// Clamped so it never drops below MinValue; with the defaults, setting 0 leaves it at 1.
        /// </summary>
        public int MaxValue { get { return _MaxValue; } 
                              set { if (value < MinValue) {value = MinValue;} 
                                    _MaxValue = value; 
                            } 
                            }
        private int _MaxValue = 10;

        public int Value { get { return _Value; } 
                           // Example with 1..10: 12 becomes 10 and -3 becomes 1, and the text box
                           // always shows the clamped number.
                           set { if (value > MaxValue) {value = MaxValue;} 
                                 if (value < MinValue) {value = MinValue;} 
                                 _Value = value;
                                 valueTextBox.Text = _Value.ToString();
                            } 
                            }
        private int _Value = 1;

        public UcSpinner()
        {
            InitializeComponent();
            valueTextBox.Text = Value.ToString();
        }

        private void upButton_Click(object sender, RoutedEventArgs e)
        {
            // At the maximum, the increment is absorbed by the clamp, so 10 stays 10.
            Value++;
        }

        private void downButton_Click(object sender, RoutedEventArgs e)
        {
            Value--;
        }

        private void valueTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            int oldValue = Value;
            int newValue = Value;
            // Unparseable text reverts to the previous value, and that assignment also rewrites
            // the text box.
            if (Int32.TryParse(valueTextBox.Text, out newValue))
            {
                Value = newValue;
            }
            else
            {
                Value = oldValue;
            }
        }


        private void valueTextBox_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Reacts only while the control holds keyboard focus; pending typed text is committed
            // first, so the wheel steps from what the user typed.
            if (IsKeyboardFocusWithin && !e.Handled)
            {
                int oldValue = Value;
                int newValue = Value;
                if (Int32.TryParse(valueTextBox.Text, out newValue))
                {
                    Value = newValue;
                }
                else
                {
                    Value = oldValue;
                }
                if (e.Delta > 0)
                {
                    Value++;
                }
                else if (e.Delta < 0)
                {
                    Value--;
                }
                // Marked handled so the wheel does not also scroll a parent.
                e.Handled = true;
            }
        }
    }

}
