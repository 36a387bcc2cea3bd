/*
 * Turns a boolean into a red or black brush for pass/fail display; a binding parameter inverts
 * which value shows red.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;

namespace PowerStudio.Converters
{
    [ValueConversion(typeof(bool), typeof(Brush))]
    public class ClsPassFailBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // With no parameter, true is red; with any non-null parameter, false is red. A null or
            // non-bool value makes the cast throw.
            if (parameter == null)
            {
                return (bool)value == true ? Brushes.Red : Brushes.Black;
            }

            return (bool)value == false ? Brushes.Red : Brushes.Black;


        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only: binding back to the source throws.
            throw new NotSupportedException();
        }
    }
}
